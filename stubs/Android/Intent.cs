// Stands in for Android's Android.Content.Intent on the desktop: an action and the data it acts on.
namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }

        public override string ToString()
        {
            return Action + " " + Data;
        }
    }
}
