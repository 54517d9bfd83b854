// Stands in for Android's Android.Content.DialogClickEventArgs on the desktop: the event data of
// a dialog button's click.
using System;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
    }
}
