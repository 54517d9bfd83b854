// Stands in for Android's touch screen on the desktop: MonoGame's SDL platform makes no touches
// from the mouse, so this component turns the left mouse button into a finger on TouchPanel,
// and Feed lets a test touch the screen as a finger would.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.Views
{
    public class TouchScreen : GameComponent
    {
        const int FingerId = 1;
        const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Static;

        // internal static void TouchPanel.AddEvent(int id, TouchLocationState state, Vector2 position)
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", Internal, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        // internal static Game Game.Instance
        static readonly PropertyInfo gameInstance = typeof(Game).GetProperty("Instance", Internal);

        // The left button's presses, moves and releases, as SDL reports them.
        static readonly ConcurrentQueue<(TouchLocationState State, Vector2 Position)> mouseEvents =
            new ConcurrentQueue<(TouchLocationState, Vector2)>();
        static EventFilter watch;

        bool wasDown;
        Vector2 last;

        public TouchScreen(Game game) : base(game)
        {
        }

        public static Game Attach()
        {
            var game = (Game)gameInstance.GetValue(null);
            if (game == null)
            {
                return null;
            }
            foreach (IGameComponent component in game.Components)
            {
                if (component is TouchScreen)
                {
                    return game;
                }
            }
            game.Components.Add(new TouchScreen(game));
            return game;
        }

        public static void Feed(TouchLocationState state, Vector2 position)
        {
            addEvent.Invoke(null, BindingFlags.DoNotWrapExceptions, null,
                new object[] { FingerId, state, position }, null);
        }

        public override void Initialize()
        {
            WatchSdlMouse();
            mouseEvents.Clear();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            if (watch != null)
            {
                while (mouseEvents.TryDequeue(out var e))
                {
                    Feed(e.State, e.Position);
                }
            }
            else
            {
                PollMouse();
            }
        }

        // Without SDL's events: the button as it is now, so a click shorter than a frame is lost.
        void PollMouse()
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            var position = new Vector2(mouse.X, mouse.Y);
            Rectangle bounds = Game.Window.ClientBounds;
            if (down && !wasDown && !new Rectangle(0, 0, bounds.Width, bounds.Height).Contains(position))
            {
                return;
            }
            if (down && !wasDown)
            {
                Feed(TouchLocationState.Pressed, position);
            }
            else if (down && position != last)
            {
                Feed(TouchLocationState.Moved, position);
            }
            else if (!down && wasDown)
            {
                Feed(TouchLocationState.Released, position);
            }
            wasDown = down;
            last = position;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int EventFilter(IntPtr userData, IntPtr sdlEvent);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void AddEventWatch(EventFilter filter, IntPtr userData);

        // SDL_AddEventWatch on the SDL library MonoGame loaded (its internal Sdl.NativeLibrary),
        // once per process: every mouse event is seen, even a click shorter than a frame.
        static void WatchSdlMouse()
        {
            if (watch != null)
            {
                return;
            }
            var library = typeof(Game).Assembly.GetType("Sdl")?.GetField("NativeLibrary")?.GetValue(null);
            if (library is not IntPtr handle || handle == IntPtr.Zero
                || !NativeLibrary.TryGetExport(handle, "SDL_AddEventWatch", out IntPtr add))
            {
                return;
            }
            watch = OnSdlEvent;
            Marshal.GetDelegateForFunctionPointer<AddEventWatch>(add)(watch, IntPtr.Zero);
        }

        // SDL_MouseMotionEvent and SDL_MouseButtonEvent: type at 0, which at 12, motion state
        // (button mask) or button at 16, x at 20, y at 24.
        static int OnSdlEvent(IntPtr userData, IntPtr e)
        {
            const int MouseMotion = 0x400, MouseButtonDown = 0x401, MouseButtonUp = 0x402;
            const uint TouchMouseId = uint.MaxValue;
            int type = Marshal.ReadInt32(e, 0);
            if (type < MouseMotion || type > MouseButtonUp || (uint)Marshal.ReadInt32(e, 12) == TouchMouseId)
            {
                return 1;
            }
            var position = new Vector2(Marshal.ReadInt32(e, 20), Marshal.ReadInt32(e, 24));
            bool left = type == MouseMotion ? (Marshal.ReadInt32(e, 16) & 1) != 0 : Marshal.ReadByte(e, 16) == 1;
            if (left)
            {
                mouseEvents.Enqueue((type == MouseButtonDown ? TouchLocationState.Pressed
                    : type == MouseButtonUp ? TouchLocationState.Released : TouchLocationState.Moved, position));
            }
            return 1;
        }
    }
}
