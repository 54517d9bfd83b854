/*
 * Runs the game on MonoGame inside an Android activity. The constructor sets a 480x800 back buffer
 * and stores itself in GameScreen.screenManager. LoadContent builds the shared sprite batch, font
 * and textures, reads audio and saved data, then loads and initializes five screens and shows
 * MainPage. Each frame, Update handles the back key, starts any requested rewarded-video load, and
 * advances the tweens, the current screen and the flying coins; Draw paints a popup's underlying
 * screen, the current screen, then the coins. CoinReward only animates coins that callers have
 * already added to MainPage.TotalCoins.
 */
using System;
using System.Collections.Generic;
using Android.App;
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Shared;
using Toy_Blast;
using Toy_Blast.Code_Files;
using TweenAccesors;
using TweenEngine;
using RewardedVideo = Services.RewardedVideo;
using Store = Services.Store;

namespace Penguin_Rescue
{
    /// <summary>
    /// The game: loads the content and the saved progress, runs the current screen (and a popup
    /// over it), the tweens and the coins flying to the counter.
    /// </summary>
    internal class ScreenManager : Game
    {
        /// <summary>
        /// Static flags shared with other code: Update clears can_load_reward_video as it starts
        /// one load, and a finished rewarded video pays coins only while free_coins is set,
        /// clearing it.
        /// </summary>
        public static bool can_load_reward_video, isNewVersionAvailable, free_coins;
        public Activity _activiy;
        public TweenManager tweenManager = new TweenManager();
        public Texture2D blank;
        public CoinReward _coin_reward = new CoinReward();
        public GameScreen current_screen, previous_screen;
        GraphicsDeviceManager graphics;
        bool was_back_down;

        public ScreenManager(Activity activity)
        {
            _activiy = activity;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            GameScreen.screenManager = this;
        }

        protected override void LoadContent()
        {
            GameScreen.spriteBatch = new SpriteBatch(GraphicsDevice);
            GameScreen.gameFont = Content.Load<SpriteFont>("fonts\\gameFont");
            blank = new Texture2D(GraphicsDevice, 1, 1);
            blank.SetData(new[] { Color.White });
            TweenAccessors.Register();
            // Textures load by index as "levelPage\\0", "levelPage\\1" and so on, as many as
            // LevelPage's array holds; FixedItem and Color_Blast draw from index 13.
            for (int i = 0; i < LevelPage.Instance._textures.Length; i++)
            {
                LevelPage.Instance._textures[i] = Content.Load<Texture2D>("levelPage\\" + i);
            }
            LevelPage.Instance.textCoin = Content.Load<Texture2D>("gamePage\\coin");
            LevelPage.Instance.Load_Files_Per_Mode();
            AudioManager.LoadContent(Content);
            new DatabaseHelperClass().LoadDatabaseInfo();
            GameScreen[] screens = { MainPage.Instance, LevelPage.Instance, GamePlay.Instance, PowerAddScreen.Instance, BuyCoinsScreen.Instance };
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
                screen.Initialize();
            }
            CheckNewVersion();
            AudioManager.UpdateMusic();
            setCurrentScreen(MainPage.Instance);
        }

        /// <summary>
        /// Asks the store for the newest version of the app.
        /// </summary>
        public void CheckNewVersion()
        {
            Version own = GetType().Assembly.GetName().Version;
            isNewVersionAvailable = new Version(Store.LatestVersion(_activiy.ApplicationContext.PackageName, own.ToString())) > own;
        }

        public void setCurrentScreen(GameScreen screen, bool isPopUp = false)
        {
            // Only a popup keeps the screen under it; any other switch clears previous_screen, so
            // Draw stops painting it and the back key stops closing anything. A popup opened over
            // a popup puts the first popup underneath and drops the screen below.
            previous_screen = isPopUp ? current_screen : null;
            current_screen = screen;
            // Every screen shown here is re-initialized, popups included, each time it is shown.
            screen.ReInitialize();
            TouchPanel.EnabledGestures = screen.myGestureType;
        }

        /// <summary>
        /// Closes a popup and returns to the screen under it without re-initializing it.
        /// </summary>
        public void closePopUp()
        {
            // Needs an open popup: with previous_screen null, current_screen becomes null and the
            // next line throws NullReferenceException.
            current_screen = previous_screen;
            previous_screen = null;
            TouchPanel.EnabledGestures = current_screen.myGestureType;
        }

        public bool checkPoints(Rectangle rectangle)
        {
            return rectangle.Contains(current_screen.gesture.Position);
        }

        /// <summary>
        /// The back key (Back on Android, Escape here).
        /// </summary>
        public void onBackKey()
        {
            // The popup is checked first, so back over the level page closes the popup instead of
            // reaching LevelPage; other screens without a popup ignore the key.
            if (previous_screen != null)
            {
                closePopUp();
            }
            else if (current_screen == LevelPage.Instance)
            {
                LevelPage.Instance.onBackKey();
            }
            else if (current_screen == MainPage.Instance)
            {
                ShowExitDialog();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            bool back_down = Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            // Acts only on the frame the key goes down; holding it does not repeat until it is
            // released.
            if (back_down && !was_back_down)
            {
                onBackKey();
            }
            was_back_down = back_down;
            if (can_load_reward_video)
            {
                can_load_reward_video = false;
                RewardedVideo.Load();
            }
            tweenManager.update((float)gameTime.ElapsedGameTime.TotalSeconds);
            current_screen.Update(gameTime);
            _coin_reward.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            GameScreen.spriteBatch.Begin();
            // The screen under a popup is drawn but, since Update only runs current_screen, stays
            // frozen behind it.
            if (previous_screen != null)
            {
                previous_screen.Draw(gameTime);
            }
            current_screen.Draw(gameTime);
            _coin_reward.Draw(GameScreen.spriteBatch, LevelPage.Instance.textCoin);
            GameScreen.spriteBatch.End();
            base.Draw(gameTime);
        }

        public void ShowAlertDialog(string title, string message)
        {
            var alert = new AlertDialog.Builder(_activiy);
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetPositiveButton("OK", (senderAlert, args) => { });
            // Android views must be touched on the UI thread, so Show is posted there; this method
            // returns without waiting for a button.
            _activiy.RunOnUiThread(() => { alert.Show(); });
        }

        public void ShowExitDialog()
        {
            var alert = new AlertDialog.Builder(_activiy);
            alert.SetTitle("Exit");
            alert.SetMessage("Do you want to exit the game?");
            alert.SetPositiveButton("Yes", (senderAlert, args) => { Exit(); });
            alert.SetNegativeButton("No", (senderAlert, args) => { });
            _activiy.RunOnUiThread(() => { alert.Show(); });
        }

        public void Do_full_screen()
        {
            _activiy.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
        }

        public bool Is_Any_Vidoe_Ad_Available()
        {
            return RewardedVideo.IsLoaded;
        }

        /// <summary>
        /// Plays the rewarded video; a free-coins reward adds ten coins, saves them and flies
        /// them in.
        /// </summary>
        public void ShowRewardedVideo()
        {
            // Coins are added and saved before RewardCoin because CoinReward.Start counts its
            // display up from TotalCoins minus the reward.
            RewardedVideo.Show(() =>
            {
                if (free_coins)
                {
                    free_coins = false;
                    MainPage.TotalCoins += 10;
                    new DatabaseHelperClass().UpdatePowerInfo(0, 0, MainPage.TotalCoins + "");
                    RewardCoin(10, 0);
                }
            });
        }

        /// <summary>
        /// Only the fly-in: the coins are already added. kind 1 starts them at the screen centre
        /// (a chest), any other kind at the free-coins button.
        /// </summary>
        public void RewardCoin(int count, int kind)
        {
            _coin_reward.Start(count, kind == 1 ? new Vector2(240, 400) : new Vector2(165, 281), tweenManager);
        }
    }

    /// <summary>
    /// Coins flying from where they were won to the coin counter; coinCount is the total shown
    /// while they fly.
    /// </summary>
    internal class CoinReward
    {
        public List<TweenObject> _coins = new List<TweenObject>();
        public int coinCount;
        int per_coin;
        Vector2 counter = new Vector2(330, 30);

        public void Start(int count, Vector2 from, TweenManager tweenManager)
        {
            // At most five coins fly. With count 10: five coins, per_coin 2. With count 7: five
            // coins, per_coin 1. A count of 0 makes number 0, and the division throws
            // DivideByZeroException.
            int number = Math.Min(count, 5);
            per_coin = count / number;
            // The display starts at the total before this reward. Coins still flying from an
            // earlier reward stay in the list.
            coinCount = MainPage.TotalCoins - count;
            for (int i = 0; i < number; i++)
            {
                TweenObject coin = new TweenObject();
                coin.Location = from;
                _coins.Add(coin);
                // Coin i starts 0.15 s after coin 0 and flies for 0.6 s, so five coins land from
                // 0.6 s to 1.2 s. easeInBack pulls each coin slightly back before it speeds to the
                // counter.
                Timeline.createSequence().beginSequence().push(Tween.to(coin, TweenObjectAccessor.XY, 0.6f).target(counter.X, counter.Y).ease(TweenEquations.easeInBack)).end().Delay(0.15f * i).start(tweenManager);
            }
        }

        public void Update()
        {
            for (int i = 0; i < _coins.Count; i++)
            {
                if (_coins[i].Location == counter)
                {
                    // i-- makes the loop recheck the index the next coin just moved into.
                    _coins.RemoveAt(i--);
                    // The last landing snaps the display to the real total, absorbing the division
                    // remainder. With count 7, four landings add 1 each and the last adds the
                    // remaining 3.
                    coinCount = _coins.Count == 0 ? MainPage.TotalCoins : coinCount + per_coin;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D coin)
        {
            foreach (TweenObject c in _coins)
            {
                spriteBatch.Draw(coin, c.Location, null, Color.White, 0f, new Vector2(coin.Width / 2, coin.Height / 2), 1f, SpriteEffects.None, 0f);
            }
        }
    }
}
