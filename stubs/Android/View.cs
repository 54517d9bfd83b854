// Stands in for Android's Android.Views.View on the desktop: the view an activity shows.
namespace Android.Views
{
    public class View
    {
    }
}
