// Stands in for Android's Android.App.Activity on the desktop: the screen the app runs in, with
// its assets, window, package manager, UI thread and the activities it starts.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;

namespace Android.App
{
    public class Activity : Context
    {
        readonly List<Thread> uiThreads = new List<Thread>();
        internal Game game;

        public AssetManager Assets { get; } = new AssetManager();
        public Window Window { get; } = new Window();
        public View ContentView { get; private set; }
        public bool IsFinishing { get; private set; }

        /// <summary>Every intent passed to StartActivity, in order.</summary>
        public List<Intent> StartedIntents { get; } = new List<Intent>();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>What Android's framework does to create the activity: calls OnCreate.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Shows the view. The game's view is where Android's touches come from, so the game that
        /// exists now (not yet running) gets the touch-screen stand-in.
        /// </summary>
        public void SetContentView(View view)
        {
            ContentView = view;
            game = TouchScreen.Attach();
        }

        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[StartActivity] opens " + intent);
            lock (StartedIntents)
            {
                StartedIntents.Add(intent);
            }
        }

        /// <summary>Runs the action on a new thread of its own, so the game loop keeps running.</summary>
        public void RunOnUiThread(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = true, Name = "UI thread" };
            lock (uiThreads)
            {
                uiThreads.Add(thread);
            }
            thread.Start();
        }

        /// <summary>Waits until every action given to RunOnUiThread so far has ended.</summary>
        public bool WaitForUiThreads(TimeSpan timeout)
        {
            Thread[] threads;
            lock (uiThreads)
            {
                threads = uiThreads.ToArray();
            }
            DateTime end = DateTime.UtcNow + timeout;
            foreach (Thread thread in threads)
            {
                TimeSpan left = end - DateTime.UtcNow;
                if (!thread.Join(left < TimeSpan.Zero ? TimeSpan.Zero : left))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual void Finish()
        {
            IsFinishing = true;
        }
    }
}
