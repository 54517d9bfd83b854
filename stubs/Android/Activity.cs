// Stands in for Android's Android.App.Activity on the desktop: the screen the app runs in, with
// its assets, window, package manager, UI thread and the activities it starts.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        readonly List<Thread> uiThreads = new List<Thread>();

        public AssetManager Assets { get; } = new AssetManager();
        public Window Window { get; } = new Window();

        public List<Intent> StartedIntents { get; } = new List<Intent>();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void SetContentView(View view)
        {
            TouchScreen.Attach();
        }

        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[StartActivity] opens " + intent);
            lock (StartedIntents)
            {
                StartedIntents.Add(intent);
            }
        }

        /// <summary>
        /// Android runs the action on the app's one UI thread (at once if already on it); this stub
        /// starts a new background thread for each call, so actions can run concurrently.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            var thread = new Thread(() => action()) { IsBackground = true, Name = "UI thread" };
            lock (uiThreads)
            {
                uiThreads.Add(thread);
            }
            thread.Start();
        }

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
    }
}
