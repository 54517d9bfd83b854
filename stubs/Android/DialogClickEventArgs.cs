// Stands in for Android's Android.Content.DialogClickEventArgs on the desktop: which dialog
// button was pressed (-1 positive, -2 negative, as Android's DialogButtonType).
using System;

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
