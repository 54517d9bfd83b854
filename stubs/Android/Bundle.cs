// Stands in for Android's Android.OS.Bundle on the desktop: the saved state handed to OnCreate.
namespace Android.OS
{
    public class Bundle
    {
    }
}
