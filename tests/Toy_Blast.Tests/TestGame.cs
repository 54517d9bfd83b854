using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.Views;
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Penguin_Rescue;
using Shared;
using SpriteReader;
using Toy_Blast.Code_Files;
using TweenEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Toy_Blast.Tests
{
    /// <summary>
    /// The one real game of the test run, created as Activity1 creates it, run frame by frame on
    /// a thread of its own (its GL context belongs to that thread).
    /// </summary>
    static class TestGame
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static Activity1 activity;
        public static ScreenManager game;

        static TestGame()
        {
            BlockingCollection<Action> queue = work;
            new Thread(() => { foreach (Action action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            DatabaseHelperClass.db_path = NewDatabase();
            Activity1 created = new Activity1();
            ScreenManager started = null;
            Run(() =>
            {
                Activity1._instance = created;
                started = new ScreenManager(created);
                created.SetContentView(null);
                started.RunOneFrame();
            });
            activity = created;
            game = started;
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
                done.Wait();
            }
            if (error != null) throw new Exception("on the game thread", error);
        }

        public static void Frames(int count)
        {
            Run(() => { for (int i = 0; i < count; i++) game.RunOneFrame(); });
        }

        /// <summary>Runs frames until the condition holds (at most ten seconds of them).</summary>
        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++) Frames(1);
            Assert.True(condition());
        }

        /// <summary>Runs frames until the board is still.</summary>
        public static void Settle()
        {
            Until(() => GamePlay.Instance.canGoFurther);
        }

        /// <summary>A finger's tap, fed as the touch screen stand-in feeds one.</summary>
        public static void Tap(float x, float y)
        {
            Frames(20);
            TouchScreen.Feed(TouchLocationState.Pressed, new Vector2(x, y));
            Frames(1);
            TouchScreen.Feed(TouchLocationState.Released, new Vector2(x, y));
            Frames(2);
        }

        public static string NewDatabase()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3");
        }

        /// <summary>A new player on a new database, loaded as at start, on the given screen.</summary>
        public static void NewPlayer(GameScreen screen)
        {
            Run(() =>
            {
                DatabaseHelperClass.db_path = NewDatabase();
                new DatabaseHelperClass().LoadDatabaseInfo();
                game.tweenManager = new TweenManager();
                game._coin_reward._coins.Clear();
                MainPage.ran = new Random(7);
                LevelPage.Instance.isPlayScreen = false;
                Set(LevelPage.Instance, "isChestRewardShow", false);
                game.setCurrentScreen(screen);
            });
            Frames(1);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// Opens a board of level-file cell codes on the playing screen, as the level page's Play
        /// does, and waits until the goal alert is gone and the board is still.
        /// </summary>
        public static GamePlay Play(int moves, string[] board, params object[] targets)
        {
            GamePlay play = Open(moves, board, targets);
            Until(() => !play.is_goal_alert && play.canGoFurther);
            return play;
        }

        public static GamePlay Open(int moves, string[] board, params object[] targets)
        {
            PList data = new PList { ["moves"] = moves, ["timer_moves"] = 3, ["board"] = new List<object>(board) };
            List<object> goals = new List<object>();
            for (int k = 0; k < targets.Length; k += 2)
            {
                goals.Add(new PList { ["name"] = targets[k], ["count"] = targets[k + 1] });
            }
            data["targets"] = goals;
            GamePlay play = GamePlay.Instance;
            Run(() =>
            {
                play._list_of_target.Clear();
                play.Initialize();
                play.ReinitializeForLevelPage();
                LevelMatrix.Instance.Level(1, data);
                GamePlay.levelNumber = 1;
                game.setCurrentScreen(play);
            });
            return play;
        }

        /// <summary>The centre of a board cell on the screen.</summary>
        public static Vector2 Cell(int row, int col)
        {
            GamePlay play = GamePlay.Instance;
            return new Vector2(play.leftGap + col * 48 + 24, play.upperGap + row * 48 + 24);
        }

        public static void TapCell(int row, int col)
        {
            Vector2 centre = Cell(row, col);
            Tap(centre.X, centre.Y);
        }

        public static string Row(int row)
        {
            GamePlay play = GamePlay.Instance;
            string[] cells = new string[play.cols];
            for (int j = 0; j < play.cols; j++) cells[j] = play._matrix[row, j];
            return string.Join(",", cells);
        }
    }
}
