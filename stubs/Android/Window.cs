// Stands in for Android's Android.Views.Window and WindowManagerFlags on the desktop: the
// activity's window only records the flags added to it.
using System;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }
    }
}
