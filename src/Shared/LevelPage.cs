/*
 * Drives the level-select screen. A single shared GameScreen shows the next playable level, with
 * arrows to step back through unlocked ones, plus a star meter that fills toward a star chest, a
 * bunny chest, a free-coins video button and a pre-level popup where boosters can be picked.
 * ReInitialize works out the episode and the level to show from MainPage.LevelNumber, and
 * InitializeStar flies stars earned in the last level into the meter. Update polls those
 * animations, reads gestures in updateLevel and then resolves a deferred tap in checkTapping.
 * Chest rewards are drawn at random, shown as an overlay and, when claimed, added to the MainPage
 * or local counters and written to the database. Call_Play_Screen prepares GamePlay for a level
 * and slides the popup in, and the popup's play button switches to GamePlay.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Penguin_Rescue;
using SpriteReader;
using System;
using System.Collections.Generic;
using Toy_Blast;
using Toy_Blast.Code_Files;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using MonoGame.Extended;
using Penguin_Rescue.Code_Files.Effects;
using System.IO;
using TweenEngine;
using TweenAccesors;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Shared
{
    /// <summary>
    /// Screen object reached through Instance. Its state persists between visits, so ReInitialize
    /// must reset everything a new visit depends on.
    /// </summary>
    internal sealed class LevelPage : GameScreen
    {
        /// <summary>
        /// Texture slots are filled outside this class and read here by fixed index (for example 0
        /// for the popup, 3 for the level badge, 4 for a chest reward card and 15 for the reward
        /// overlay), so the indices must stay in step with whatever loads them.
        /// </summary>
        public Texture2D[] _textures = new Texture2D[27];
        
        private Vector2 tappingPosition;
        private bool isTap;
        private int tempLevelNumber;
        private SpineAnimation _video_ad;
        private int episode_number;
        private static LevelPage levelPage;
        public Texture2D textCoin;
        int TotalStars;
        private Texture2D textIcon;
        private int bossDelay;
        private float rotation;
        public bool isPlayScreen;
        public int calculateLevel;
        private int animateIndex;
        private Vector2 iconFinal;
        private Xml_Animation _current_level_anim;
        int clicked_reward;
        string str;
        private SuperNova_Particle_Effect test_effect;
        private TweenObject _tweenObject;
        private bool up;
        private float _scale_button;
        private bool is_first_time;
        public float fb_scale;
        /// <summary>
        /// The three pre-level boosters share one index across these arrays: 0 Rocket, 1 Bomb and 2
        /// Disco Ball, as AddPowersToArray credits them. _power_count holds how many the player
        /// owns, selected_power holds the picks in the open popup, and is_active_power marks which
        /// slots are unlocked.
        /// </summary>
        public int[] _power_count = new int[3];
        public bool[] selected_power = new bool[3];
        public bool[] is_active_power = new bool[3];
        int play_button_y;
        Point _close_button_position;
        /// <summary>
        /// Set when a level is launched from this screen's play button.
        /// </summary>
        internal static bool camefromLevelPage = false;
        int button_height = 35, button_width = 35;
        float icon_transparency;
        private Texture2D _backGround;
        int current_episode; 
        int initialNumber_of_page;
        private int Max_Level = 210;
        /// <summary>
        /// Open flags for the two chests. They are static and are also persisted through
        /// UpdatePowerInfo, slot 0 for the star chest and slot 1 for the bunny chest, with "1"
        /// meaning open and "0" meaning claimed.
        /// </summary>
        public static bool isStarChestOpen, isToonChestOpen;
        int Total_Levels_Currently_Available = 0;
        int current_level_number;
        /// <summary>
        /// Three tweened positions for the reward cards in the chest overlay. Index 0 is always the
        /// coin card.
        /// </summary>
        private TweenObject[] _chest_reward = new TweenObject[3];
        /// <summary>
        /// Stars in the current meter round, kept between 0 and 19. Update wraps it to 0 when it
        /// reaches 20 and opens the star chest at that moment.
        /// </summary>
        public static int collected_star;
        bool isChestRewardShow;
        /// <summary>
        /// Parallel arrays describing the three chest rewards by index: display name, sprite index
        /// for the "power" sprite key, and amount.
        /// </summary>
        string[] text_reward = new string[3];
        int[] _source_number = new int[3];
        int[] _reward_count = new int[3];
        /// <summary>
        /// Particle bursts spawned where each flying star lands. Update removes each one once its
        /// Update call returns true.
        /// </summary>
        private List<MonoParticleEffect> box_effect = new List<MonoParticleEffect>();
        
        /// <summary>
        /// The three stars that fly into the meter after a level. Their tweens move them, and
        /// Update watches their positions.
        /// </summary>
        private TweenTexture2D[] _stars = new TweenTexture2D[3];
       /// <summary>
       /// Cleared while the star flight plays so taps cannot open menus mid-animation. It is set
       /// again when the flight ends or when no stars were earned.
       /// </summary>
       bool can_detect_touch;
       /// <summary>
       /// Suffix of the next star sound. ReInitialize resets it to 1, so the three landings play
       /// "achieve_star1" to "achieve_star3".
       /// </summary>
       int _soundNumber;
       /// <summary>
       /// Callback handed to the star timeline. Update polls its is_finished flag and clears it
       /// before acting on it.
       /// </summary>
       OnComlpete star_complete = new OnComlpete();
       public string button_text;
       public float y_gap_fb;
       Color _bak_goal = new Color(54, 23, 15);

        Texture2D rate_button;
        /// <summary>
        /// Levels per episode. There are 57 entries of 20, so Initialize totals 1140 playable
        /// levels, and every episode and clamping calculation in this class is derived from this
        /// table.
        /// </summary>
        int[] _level_per_episode = new int[] {

            20, 20, 20, 20, 20,20,20, 20, 20, 20,
            20, 20, 20, 20, 20,20,20, 20, 20, 20,
            20, 20, 20, 20, 20,20,20, 20, 20, 20,
            20, 20, 20, 20, 20,20,20, 20, 20, 20,
            20, 20, 20, 20, 20,20,20, 20, 20, 20,
            20, 20, 20, 20, 20 ,20,20
        };

        /// <summary>
        /// Label under the closed bunny chest. ReInitialize rebuilds it from the player's progress.
        /// </summary>
        String toon_chest_text = "Level 20";
        /// <summary>
        /// Private, so the single shared instance comes only from Instance. It switches off the
        /// three ad flags of the base screen.
        /// </summary>
        private LevelPage()
        {
            isTopAddAvailable = false;
            isBottomAddAvailable = false;
            isServerAddAvailable = false;
        }

        /// <summary>
        /// Creates the screen on first access and returns that same object on every later access.
        /// </summary>
        public static LevelPage Instance
        {
            get
            {
                if (levelPage == null)
                {
                    levelPage = new LevelPage();
                }
                return levelPage;
            }
        }

        /// <summary>
        /// One-time setup: popup tween target, layout values, level total, the animations, and the
        /// three flying stars at their launch points.
        /// </summary>
        public override void Initialize()
        {
            _tweenObject = new TweenObject();
            UpdateConfiguration();

            // Sums the episode table, for example 57 × 20 = 1140. ReInitializeNew clamps both
            // level counters to this total.
            Total_Levels_Currently_Available = 0;
            for (int i = 0; i < _level_per_episode.Length; i++)
            {
                Total_Levels_Currently_Available += _level_per_episode[i];
            }
            _video_ad = new SpineAnimation(Vector2(0f, 0f), "lihe", 0, 0, true);
            _current_level_anim = new Xml_Animation(5, 4, "currentLevelMarker_0", true, false);

            // These read the static star[0], so LoadContent has to have filled star before
            // Initialize runs.
            _stars[0] = new TweenTexture2D(LevelPage.star[0], Vector2(100f, 580f), Vector2(0, 0), 0f, Color.White);
            _stars[1] = new TweenTexture2D(LevelPage.star[0], Vector2(240f, 600f), Vector2(0, 0), 0f, Color.White);
            _stars[2] = new TweenTexture2D(LevelPage.star[0], Vector2(400f, 620f), Vector2(0, 0), 0f, Color.White);
            test_effect = new SuperNova_Particle_Effect("rectangle", Vector2(Device_Width / 2, Device_Height / 2));
            base.Initialize();
        }

        /// <summary>
        /// Runs on each entry to the screen. It resets the gesture types, effects, chest tweens,
        /// booster picks and touch state, then finds the player's episode and fills the on-screen
        /// level and star counters.
        /// </summary>
        public override void ReInitialize()
        {
            myGestureType = GestureType.DoubleTap | GestureType.Tap;
            box_effect.Clear();
            screenManager.tweenManager.killTarget(_chest_reward[0]);
            screenManager.tweenManager.killTarget(_chest_reward[1]);
            screenManager.tweenManager.killTarget(_chest_reward[2]);

            // actualLevel briefly holds the absolute level here, which EnablePowers needs for its
            // level-7 check. ReInitializeNew later reduces it to a position within the episode, so
            // EnablePowers must stay before ReInitializeNew.
            actualLevel = MainPage.LevelNumber;
            icon_transparency = 1f;
            ScreenManager.can_load_reward_video = true;
            EnablePowers();
           
            for (int i = 0; i < selected_power.Length; i++)
            {
                selected_power[i] = false;
            }

            _soundNumber = 1;
            int levels_so_far = 0;
            current_episode = 0;
            bool isLoopBreak = false;
            can_detect_touch = true;
            // Adds episode sizes until the running total reaches the level. For level 45 the
            // totals are 20, 40 and 60, so the loop stops at i = 3 and current_episode is 3,
            // counted from 1.
            for (int i = 1; i <= _level_per_episode.Length; i++)
            {
                levels_so_far += _level_per_episode[i - 1];
                if (actualLevel <= levels_so_far)
                {
                    current_episode = i;
                    isLoopBreak = true;
                    break;
                }
            }

            // A level beyond every episode falls into the last episode, so current_episode never
            // stays 0 and ReInitializeNew's index current_episode - 1 stays valid.
            if (isLoopBreak == false)
            {
                current_episode = _level_per_episode.Length;
            }
            ReInitializeNew();
            isTap = false;
            TotalStars = 0;
            clicked_reward = -1;
            int temp_starChestCount = 0;

            // Names the next multiple of 20. For level 27, 27 / 20 = 1 and (1 + 1) × 20 gives
            // "Level 40". Exactly level 40 gives "Level 60".
            temp_starChestCount = MainPage.LevelNumber / 20;
            toon_chest_text = "Level " + ((temp_starChestCount + 1) * (20));

            // Adds the stars of every level before the current one. adventure_starList_ is indexed
            // from 0, so level i is read at i - 1. Level 1 gives 0.
            for (int i = 1; i < MainPage.LevelNumber; i++)
            {
                TotalStars += MainPage.Instance.adventure_starList_[i - 1];
            }
            base.ReInitialize();
        }

        /// <summary>
        /// Builds the chest overlay for a chest: 0 is the star chest and 1 is the bunny chest, and
        /// clicked_reward keeps this number for the claim. The pool contains unlocked boosters from
        /// this page and unlocked board powers from GamePlay. Card 0 is always coins, and cards 1
        /// and 2 are two different entries drawn from the pool.
        /// </summary>
        void InitializeChestReward(int reward)
        {
            List<String> list_of_power = new List<string>();
            if (is_active_power[0])
            {
                list_of_power.Add("Rocket");
            }
            if (is_active_power[1])
            {
                list_of_power.Add("Bomb");
            }
            if (is_active_power[2])
            {
                list_of_power.Add("Disco Ball");
            }
            if (GamePlay.Instance.is_power_active[0])
            {
                list_of_power.Add("Hammer");
            }
            if (GamePlay.Instance.is_power_active[1])
            {
                list_of_power.Add("Row Cleaner");
            }
            if (GamePlay.Instance.is_power_active[2])
            {
                list_of_power.Add("Col Cleaner");
            }
            if (GamePlay.Instance.is_power_active[3])
            {
                list_of_power.Add("Crystal");
            }
            if (GamePlay.Instance.is_power_active[4])
            {
                list_of_power.Add("Cube Changer");
            }
            clicked_reward = reward;
            isChestRewardShow = true;
            // Fresh tween objects start at the screen centre. The sequence below then moves them
            // one after another, half a second each, to x 90, 240 and 390 on the row at y 150.
            _chest_reward[0] = new TweenObject();
            _chest_reward[1] = new TweenObject();
            _chest_reward[2] = new TweenObject();
            _chest_reward[0].Location = Vector2(Device_Width / 2, Device_Height / 2);
            _chest_reward[1].Location = Vector2(Device_Width / 2, Device_Height / 2);
            _chest_reward[2].Location = Vector2(Device_Width / 2, Device_Height / 2);
            Timeline.createSequence().beginSequence()
                .push(Tween.to(_chest_reward[0], TweenObjectAccessor.XY, 0.5f).target(90, 150).ease(TweenEquations.easeNone))
                .push(Tween.to(_chest_reward[1], TweenObjectAccessor.XY, 0.5f).target(240, 150).ease(TweenEquations.easeNone))
                .push(Tween.to(_chest_reward[2], TweenObjectAccessor.XY, 0.5f).target(390, 150).ease(TweenEquations.easeNone)).end().start(screenManager.tweenManager);



            // The first pick is removed before the second draw, so the two power cards always
            // differ. Both draws index the list, so at least two powers must be active when a
            // chest is opened.
            int rand = MainPage.ran.Next(new Range<int>(0, list_of_power.Count));
            text_reward[0] = "Coin";
            text_reward[1] = list_of_power[rand];
            list_of_power.RemoveAt(rand);
            rand = MainPage.ran.Next(new Range<int>(0, list_of_power.Count));
            text_reward[2] = list_of_power[rand];

            _source_number[0] = 8;
            _source_number[1] = AssignPowerSource(text_reward[1]);
            _source_number[2] = AssignPowerSource(text_reward[2]);

            // Coins are a multiple of five picked at random. Each power card is a single item.
            _reward_count[0] = 5 * MainPage.ran.Next(new Range<int>(1, 4));
            _reward_count[1] = 1;
            _reward_count[2] = 1;
        }

        /// <summary>
        /// Behaves like InitializeChestReward except that the reward cards settle on the row at y
        /// 250 instead of y 150.
        /// </summary>
        void InitializeChestReward1(int reward)
        {
            List<String> list_of_power = new List<string>();
            if (is_active_power[0])
            {
                list_of_power.Add("Rocket");
            }
            if (is_active_power[1])
            {
                list_of_power.Add("Bomb");
            }
            if (is_active_power[2])
            {
                list_of_power.Add("Disco Ball");
            }
            if (GamePlay.Instance.is_power_active[0])
            {
                list_of_power.Add("Hammer");
            }
            if (GamePlay.Instance.is_power_active[1])
            {
                list_of_power.Add("Row Cleaner");
            }
            if (GamePlay.Instance.is_power_active[2])
            {
                list_of_power.Add("Col Cleaner");
            }
            if (GamePlay.Instance.is_power_active[3])
            {
                list_of_power.Add("Crystal");
            }
            if (GamePlay.Instance.is_power_active[4])
            {
                list_of_power.Add("Cube Changer");
            }
            clicked_reward = reward;
            isChestRewardShow = true;
            _chest_reward[0] = new TweenObject();
            _chest_reward[1] = new TweenObject();
            _chest_reward[2] = new TweenObject();
            _chest_reward[0].Location = Vector2(Device_Width / 2, Device_Height / 2);
            _chest_reward[1].Location = Vector2(Device_Width / 2, Device_Height / 2);
            _chest_reward[2].Location = Vector2(Device_Width / 2, Device_Height / 2);
            Timeline.createSequence().beginSequence()
                .push(Tween.to(_chest_reward[0], TweenObjectAccessor.XY, 0.5f).target(90, 250).ease(TweenEquations.easeNone))
                .push(Tween.to(_chest_reward[1], TweenObjectAccessor.XY, 0.5f).target(240, 250).ease(TweenEquations.easeNone))
                .push(Tween.to(_chest_reward[2], TweenObjectAccessor.XY, 0.5f).target(390, 250).ease(TweenEquations.easeNone)).end().start(screenManager.tweenManager);
           
            int rand = MainPage.ran.Next(new Range<int>(0, list_of_power.Count));
            text_reward[0] = "Coin";
            text_reward[1] = list_of_power[rand];
            list_of_power.RemoveAt(rand);
            rand = MainPage.ran.Next(new Range<int>(0, list_of_power.Count));
            text_reward[2] = list_of_power[rand];

            _source_number[0] = 8;
            _source_number[1] = AssignPowerSource(text_reward[1]);
            _source_number[2] = AssignPowerSource(text_reward[2]);

            _reward_count[0] = 5 * MainPage.ran.Next(new Range<int>(1, 4));
            _reward_count[1] = 1;
            _reward_count[2] = 1;
        }

        /// <summary>
        /// Maps a reward name to the index used in the "power" + n sprite key. Board powers map to
        /// 0 to 4 and boosters to 5 to 7. The booster indices 5 + i match the value the popup
        /// passes to PowerAddScreen. Unknown names fall back to 0.
        /// </summary>
        int AssignPowerSource(String text_reward)
        {
            switch (text_reward)
            {
                case "Hammer":
                    return 0;
                case "Row Cleaner":
                    return 1;
                case "Col Cleaner":
                    return 2;
                case "Crystal":
                    return 3;
                case "Cube Changer":
                    return 4;
                case "Rocket":
                return 5;
                case "Bomb":
                    return 6;
                case "Disco Ball":
                    return 7;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Overlay drawn above the whole screen while a chest reward is shown. Each card has a
        /// panel, the reward name 60 px above its centre, the power sprite 15 px below it and the
        /// amount further down.
        /// </summary>
        void DrawChestReward()
        {
            if (isChestRewardShow)
            {
                spriteBatch.Draw(_textures[15], Rectangle(0, 0, Device_Width, Device_Height), Color.White );
                // Runs from the last card to the first, so while the sequence is still spreading
                // them, earlier cards are drawn on top of later ones that still overlap them.
                for (int i = _chest_reward.Length - 1; i >= 0; i--)
                {
                    spriteBatch.Draw(_textures[4], _chest_reward[i].Location, null, Color.White, 0f,
                      Vector2(_textures[4].Width / 2, _textures[4].Height / 2), 0.7f, SpriteEffects.None, 0f);

                   

                    // The origin is half the measured string, so the name is centred on the card
                    // at any length.
                    spriteBatch.DrawString(gameFont, text_reward[i], _chest_reward[i].Location + Vector2(0, -60), ColorUpdate(79, 47, 43, 255),
                        0f, Vector2(gameFont.MeasureString(text_reward[i]).X / 2, gameFont.MeasureString(text_reward[i]).Y / 2), 0.45f, SpriteEffects.None, 0f);


                    // The sprite key is "power" plus the index stored in _source_number, so every
                    // index used there needs a matching entry in GamePlay._sprites.
                    spriteBatch.Draw(_textures[13], _chest_reward[i].Location + Vector2(0, 15), GamePlay._sprites["power" + _source_number[i]]._source, Color.White,
                     GamePlay._sprites["power" + _source_number[i]].angle, GamePlay._sprites["power" + _source_number[i]].center, 0.75f, SpriteEffects.None, 0f);
                    // Moves the amount 9 px left per digit: one digit starts at x + 21 and two
                    // digits at x + 12.
                    str = "" + _reward_count[i];
                    DrawNumberWithPlus(str, "reward_", _chest_reward[i].Location + Vector2(30 - str.Length * 9, 50), 0.45f, 18);
                }
            }
        }

        /// <summary>
        /// Grants one of each booster and unlocks all three the first time the player is at level
        /// 7, then persists the change. If slot 0 is already active, nothing happens, so the grant
        /// is given once.
        /// </summary>
        private void EnablePowers()
        {
            int enabled_index = -1;
            if (actualLevel == 7)
            {
                enabled_index = 0;
            }
            if (enabled_index != -1)
            {
                if (is_active_power[enabled_index] == false)
                {
                    _power_count[0] = 1;
                    _power_count[1] = 1;
                    _power_count[2] = 1;
                    is_active_power[0] = true;
                    is_active_power[1] = true;
                    is_active_power[2] = true;

                    // Records the unlock in the database so it survives a restart.
                    DBHelper.DatabaseHelperClass dbHelper = new DBHelper.DatabaseHelperClass();
                    dbHelper.EnableLevelPagePowers();
                }
            }
        }

        /// <summary>
        /// Loads the two star textures shared by this screen's drawing code and by Initialize's
        /// flying stars. textIcon takes whatever _textures[15] holds at this point.
        /// </summary>
        public override void LoadContent()
        {
            star[0] = this.LoadAsset<Texture2D>("gamePage\\star");
            star[1] = this.LoadAsset<Texture2D>("gamePage\\star1");
            
            textIcon = _textures[15];
            Texture2D pixel = new Texture2D(screenManager.GraphicsDevice, 1, 1);
            pixel.SetData(new Color[] { Color.White });
           ParticleInit(new MonoGame.Extended.TextureAtlases.TextureRegion2D(star[0]));
            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds GamePlay._sprites from four frame-list files. Each file's "frames" dictionary
        /// gives a name, a frame rectangle string and a rotated flag, which become one SpriteFrame
        /// per entry. Clearing first empties the sprite table of every other user until this
        /// finishes.
        /// </summary>
        public void Load_Files_Per_Mode()
        {
            GamePlay._sprites.Clear();
            PList framesDictionary = new PList();

            string[] allFiles = { "_images.xml", "animation.xml", "numbers.xml", "num.xml" };
            for (int j = 0; j < allFiles.Length; j++)
            {
                PList dic = new PList();
                dic.Load(allFiles[j]);
                framesDictionary = (PList)dic["frames"];
                foreach (KeyValuePair<string, object> keyValues in framesDictionary)
                {
                    // Keys are stored without ".png", which is how the drawing code looks them up,
                    // for example "power5" or "Rotor".
                    string strKeyFrame = keyValues.Key.Replace(".png", "");
                    PList Values = (PList)framesDictionary[keyValues.Key];
                    string strFrame = (string)Values["frame"];
                    bool rotated = (bool)Values["rotated"];
                    if (allFiles[j] == "bubble_animation.xml")
                    {
                        GamePlay._sprites.Add(strKeyFrame, new SpriteFrame(strFrame, rotated, false, true));
                    }
                    else
                    {
                        GamePlay._sprites.Add(strKeyFrame, new SpriteFrame(strFrame, rotated, false, false));
                    }

                }
            }
        }

        /// <summary>
        /// Appends frames from another sheet that uses the "textureRect" and "textureRotated" keys
        /// instead of "frame" and "rotated". It does not clear _sprites first.
        /// </summary>
        void LoadNewPlist()
        {
            PList framesDictionary = new PList();

            string[] allFiles = { "480X320_3.xml" };
            for (int j = 0; j < allFiles.Length; j++)
            {
                PList dic = new PList();
                dic.Load(allFiles[j]);
                framesDictionary = (PList)dic["frames"];
                foreach (KeyValuePair<string, object> keyValues in framesDictionary)
                {
                    string strKeyFrame = keyValues.Key.Replace(".png", "");
                    PList Values = (PList)framesDictionary[keyValues.Key];
                    string strFrame = (string)Values["textureRect"];
                    bool rotated = (bool)Values["textureRotated"];
                    GamePlay._sprites.Add(strKeyFrame, new SpriteFrame(strFrame, rotated, false, false));

                }
            }
        }

        /// <summary>
        /// Fixed layout values: the vertical centre of the play button, used in its hit test, and
        /// the top-left corner of the popup's close button.
        /// </summary>
        public override void UpdateConfiguration()
        {
            play_button_y = 600;
            _close_button_position = new Point(375, 170);
            base.UpdateConfiguration();
        }

        /// <summary>
        /// Draws from back to front: background, level badge, the two chests, star effects and
        /// flying stars, the free-coins panel, the popup, the top bar, and finally the chest
        /// overlay so it covers everything.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(_backGround, Rectangle(0, 0, Device_Width, Device_Height), Color.White);
            DrawLevel();

            // An open bunny chest shows its claim button in the same 118, 155, 100 × 31 rectangle
            // that updateLevel tests. A closed one shows "Reach" and the target level instead.
            if (isToonChestOpen)
            {
                spriteBatch.Draw(_textures[1], Vector2(140f, 160f), null, Color.White, 0f,
               Vector2(_textures[1].Width / 2, _textures[1].Height / 2), 0.5f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_textures[19], Vector2(40, 140), Color.White);
                // Each label is drawn twice: first in 70% black and then 1 px right and 1 px up in
                // colour, which gives it a drop shadow.
                spriteBatch.DrawString(gameFont, "Bunny Chest", Vector2(114, 1 + 129), Color.Black*0.7f, 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, "Bunny Chest", Vector2(114 + 1, 1 + 128), ColorUpdate(191, 0, 187, 255), 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_textures[20], Rectangle(118, 155, 100, 31), Color.White);
            }
            else
            {
                spriteBatch.Draw(_textures[1], Vector2(140f, 160f), null, Color.White, 0f,
                Vector2(_textures[1].Width / 2, _textures[1].Height / 2), 0.5f, SpriteEffects.None, 0f);
                spriteBatch.Draw(_textures[19], Vector2(40, 140), Color.White);
                spriteBatch.DrawString(gameFont, "Bunny Chest", Vector2(114, 1 + 129), Color.Black * 0.7f, 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, "Bunny Chest", Vector2(114 + 1, 1 + 128), ColorUpdate(191, 0, 187, 255), 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, "Reach", Vector2(147, 1 + 151), ColorUpdate(79, 30, 14, 255), 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(gameFont, toon_chest_text, Vector2(132, 1 + 169), ColorUpdate(79, 30, 14, 255), 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
             
            }

            // The meter is shown until the star chest opens. It is then replaced by the chest
            // image, whose size also sets the tap area for claiming it.
            if (isStarChestOpen == false)
            {
                spriteBatch.Draw(_textures[17], Vector2(360f, 100f), Color.White);
                // The fill is clipped to collected_star × 4.1 px of the bar texture, for example
                // 10 stars give a 41 px wide source rectangle.
                spriteBatch.Draw(_textures[6], Vector2(375f, 181f), Rectangle(0, 0, (int)(collected_star * (41.0f / 10.0f)), _textures[6].Height), Color.White);
                // The label's measured width is multiplied by the 0.4 draw scale so the "n/20"
                // text is centred on the bar.
                spriteBatch.DrawString(gameFont, collected_star + "/20", Vector2(375 + (_textures[6].Width - 0.4f * gameFont.MeasureString(collected_star + "/20").X) / 2, 183),
                  Color.White, 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);

                spriteBatch.Draw(star[0], Vector2(375f, 195f), null, Color.White, 0f,
               Vector2(star[0].Width / 2, star[0].Height / 2), 0.25f, SpriteEffects.None, 0f);

            }
            else
            {
                spriteBatch.Draw(_textures[7], Vector2(360f, 100f), Color.White);
            }

            // Effects are drawn after the meter so the bursts appear on top of it where stars
            // land.
            for (int i = 0; i < box_effect.Count; i++)
            {
                box_effect[i].Draw(spriteBatch);
            }

            DrawStarAboveButton();
            for (int i = 0; i < _stars.Length; i++)
            {
                _stars[i].DrawWithoutSource(spriteBatch);
            }
            // The free-coins panel. Its button rectangle 125, 265, 80 × 32 is the area updateLevel
            // tests for a rewarded video.
            spriteBatch.Draw(_textures[1], Vector2(140f, 270f), null, Color.White, 0f,
                Vector2(_textures[1].Width / 2, _textures[1].Height / 2), 0.5f, SpriteEffects.None, 0f);
            _video_ad.Draw(gameTime, spriteBatch, screenManager, Vector2(65, 290f));
            

            spriteBatch.DrawString(gameFont, "Free Coins", Vector2(119, 1+242), Color.Black*0.7f, 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(gameFont, "Free Coins", Vector2(120, 1+241), ColorUpdate(79, 30, 14, 255), 0f, Vector2(0, 0), 0.4f, SpriteEffects.None, 0f);

            spriteBatch.Draw(_textures[18], Rectangle(125, 265, 80, 32), Color.White);
       
            // The popup is drawn over the level view but under the top bar and the chest overlay.
            if (isPlayScreen == true)
            {
                Target_Screen_Draw();
            }
            spriteBatch.Draw(_textures[5], Vector2(Device_Width / 2, 40), null, Color.White, 0f,
            Vector2(_textures[5].Width / 2, _textures[5].Height / 2), 0.666666666666667f, SpriteEffects.None, 0f);
            // The exit, settings and help icons sit at x 5, 85 and 165, each 65 px square, the
            // same rectangles updateLevel tests. The second and third icons are chosen by
            // MainPage.settingArray.
            spriteBatch.Draw(MainPage.Instance._texture[4], Rectangle(5, 5, 65, 65), Color.White);
            spriteBatch.Draw(MainPage.Instance._texture[MainPage.settingArray[0]], Rectangle(85, 5, 65, 65), Color.White);
            spriteBatch.Draw(MainPage.Instance._texture[2 + MainPage.settingArray[1]], Rectangle(165, 5, 65, 65), Color.White);
            // While coin-reward pieces are still listed, the counter shows the reward's running
            // coinCount. Otherwise it shows MainPage.TotalCoins.
            if (screenManager._coin_reward._coins.Count > 0)
            {
                spriteBatch.DrawString(gameFont, "" + screenManager._coin_reward.coinCount, Vector2(320, 20), ColorUpdate(79, 47, 43, 255), 0f, Vector2(0, 0), 0.6f, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.DrawString(gameFont, "" + MainPage.TotalCoins, Vector2(320, 20), ColorUpdate(79, 47, 43, 255), 0f, Vector2(0, 0), 0.6f, SpriteEffects.None, 0f);
            }

            // Drawn last, so nothing covers the reward cards.
            DrawChestReward();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws 1 to 3 small stars stacked up to the right of the level badge for the level shown.
        /// A level with 0 stars draws none. current_level_number must be at least 1 because the
        /// list is indexed from 0.
        /// </summary>
        private void DrawStarAboveButton()
        {
            switch (MainPage.Instance.adventure_starList_[current_level_number - 1])
            {
                case 3:
                    {
                        spriteBatch.Draw(star[0], Vector2(250, 630), null, Color.White, MathHelper.ToRadians(0),
                        Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(star[0], Vector2(265, 615), null, Color.White, MathHelper.ToRadians(0),
                      Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(star[0], Vector2(285, 605), null, Color.White, MathHelper.ToRadians(0),
                    Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);
                        break;
                    }
                case 2:
                    {
                        spriteBatch.Draw(star[0], Vector2(250, 630), null, Color.White, MathHelper.ToRadians(0),
                     Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);
                        spriteBatch.Draw(star[0], Vector2(265, 615), null, Color.White, MathHelper.ToRadians(0),
                        Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);

                        break;
                    }
                case 1:
                    {
                        spriteBatch.Draw(star[0], Vector2(250, 630), null, Color.White, MathHelper.ToRadians(0),
                     Vector2(star[0].Width / 2, star[0].Height / 2), 0.255f, SpriteEffects.None, 0f);

                        break;
                    }
            }
        }

        /// <summary>
        /// Starts the flight of stars earned in the finished level into the meter. With none
        /// earned, touch is re-enabled and nothing animates. Otherwise touch stays blocked until
        /// Update sees star_complete finish.
        /// </summary>
        public void InitializeStar(int starCount , int user_selected_level)
        {
            if (starCount == 0)
            {
                can_detect_touch = true;
                return;
            }
            can_detect_touch = false;
        
            DBHelper.DatabaseHelperClass dbHelper = new DBHelper.DatabaseHelperClass();
            // Writes the meter value the flight will end at before it plays. For example 18 + 3
            // stores "1", the same wrap Update applies when the count reaches 20.
            dbHelper.UpdatePowerInfo(5, 5, (((collected_star + starCount) % 20)) + "");

            // Resets the stars to their launch points at scale 0. This is needed because Update
            // parks stars that have landed at (-300, -300).
            _stars[0].setPosition(Vector2(100f, 580f));
            _stars[1].setPosition(Vector2(240f, 600f));
            _stars[2].setPosition(Vector2(400f, 620f));

            _stars[0].setScale(0f, 0f);
            _stars[1].setScale(0f, 0f);
            _stars[2].setScale(0f, 0f);
            star_complete.is_finished = false;
            // Each case pops the stars to 0.75 one after another, then flies each in turn to the
            // meter star at (375, 195) while it shrinks to 0.25, after a 1 s delay. The landing
            // point must equal the position Update compares against. Only as many stars as were
            // earned are animated.
            switch (starCount)
            {
                case 3:
                        Timeline.createSequence().beginSequence().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                         .push(Tween.to(_stars[1], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                         .push(Tween.to(_stars[2], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                         .beginParallel().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeInBack))
                         .push(Tween.to(_stars[0], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end()
                         .beginParallel().push(Tween.to(_stars[1], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeInBack))
                         .push(Tween.to(_stars[1], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end()
                         .beginParallel().push(Tween.to(_stars[2], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeInBack))
                         .push(Tween.to(_stars[2], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end().end().Delay(1f).start(screenManager.tweenManager).setCallback(star_complete);
                        break;
                  
                
                case 2:
                        Timeline.createSequence().beginSequence().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                       .push(Tween.to(_stars[1], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                       .beginParallel().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeInBack))
                       .push(Tween.to(_stars[0], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end()
                        .beginParallel().push(Tween.to(_stars[1], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeInBack))
                        .push(Tween.to(_stars[1], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end()
                        .end().Delay(1f).start(screenManager.tweenManager).setCallback(star_complete);
                        break;
                case 1:
                        Timeline.createSequence().beginSequence().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.25f).target(0.75f, 0.75f).ease(TweenEquations.easeOutBack))
                      .beginParallel().push(Tween.to(_stars[0], TweenTexture2DAccessor.SCALE, 0.5f).target(0.25f, 0.25f).ease(TweenEquations.easeNone))
                      .push(Tween.to(_stars[0], TweenTexture2DAccessor.POSITION, 0.5f).target(375, 195).ease(TweenEquations.easeInBack)).end().end().Delay(1f).start(screenManager.tweenManager).setCallback(star_complete);
                        break;
            }
        }

        /// <summary>
        /// Draws the level badge with the selected level number and the previous/next arrows.
        /// </summary>
        public void DrawLevel()
        {
            spriteBatch.Draw(_textures[3], Vector2(Device_Width / 2 + 90, 645), null, Color.White, 0f,
                Vector2(_textures[3].Width / 2, _textures[3].Height / 2), 0.45f / 0.952381f, SpriteEffects.None, 0f);
            str = "" + current_level_number;
            DrawNumber(str, "green_", Vector2(355, 649), 0.42249995f, 15.4f);

            // Each arrow is shown only when a step that way is allowed, the same bounds
            // updateLevel applies: forward below MainPage.LevelNumber, back above 1.
            if (current_level_number < MainPage.LevelNumber)
            {
                spriteBatch.Draw(GamePlay.Instance._assets[4], Vector2(425, 627), Color.White);
            }
            if (current_level_number > 1)
            {
                spriteBatch.Draw(GamePlay.Instance._assets[10], Vector2(185, 627), Color.White);
            }
        }

        /// <summary>
        /// Pulses the play button scale between 0.75 and 0.85 in steps of 0.01 per call, turning at
        /// each end. It runs only while the popup is shown, and the button's hit rectangle uses the
        /// same scale.
        /// </summary>
        public void UpdateButton()
        {
            if (up)
            {
                if (_scale_button + 0.01f < 0.85f)
                {
                    _scale_button += 0.01f;
                }
                else
                {
                    _scale_button = 0.85f;
                    up = false;
                }
            }
            else
            {
                if (_scale_button - 0.01f > 0.75)
                {
                    _scale_button -= 0.01f;
                }
                else
                {
                    _scale_button = 0.75f;
                    up = true;
                }
            }
        }

        /// <summary>
        /// Draws the pre-level popup offset by _tweenObject.Location, which Call_Play_Screen tweens
        /// from y -500 to 0, so the contents slide in together. The order is: dimmed screen, panel,
        /// level number, earned stars, level targets and the three booster slots.
        /// </summary>
        void Target_Screen_Draw()
        {
         
            // Target and booster rows use only the vertical offset, plus 30 px further down for
            // that section.
            Vector2 _popup_location = Vector2(0f, _tweenObject.Location.Y);
            float draw_x = _tweenObject.Location.X;
            spriteBatch.Draw(screenManager.blank, Rectangle(0, 0, Device_Width, Device_Height), Color.Black * 0.7f);
            spriteBatch.Draw(_textures[0], Vector2(Device_Width / 2, Device_Height / 2) + _tweenObject.Location, null, Color.White, 0f,
                        Vector2(_textures[0].Width / 2, _textures[0].Height / 2), Vector2(0.6f, 0.6f), SpriteEffects.None, 0f);
            string level_text = calculateLevel + "";
            DrawNumber(level_text, "level_", Vector2(255, 165+ 10) + _tweenObject.Location, 0.55f, 25);

            // Earned stars form a fan tilted by -11.5°, 0° and 11.5°. Three stars are drawn larger
            // (0.775) than one or two (0.58).
            int starCount = MainPage.Instance.adventure_starList_[calculateLevel - 1];
            switch (starCount)
            {
                case 1:
                     spriteBatch.Draw(star[0], Vector2(158, 256 + 15.5f) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(-11.5f),
                        Vector2(star[0].Width / 2, star[0].Height / 2), 0.58f, SpriteEffects.None, 0f);
                    break;
                case 2:

                    spriteBatch.Draw(star[0], Vector2(158, 256 + 15.5f) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(-11.5f),
                        Vector2(star[0].Width / 2, star[0].Height / 2), 0.58f, SpriteEffects.None, 0f);
                    spriteBatch.Draw(star[0], Vector2(237.25f, 239 + 15) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(0),
                    Vector2(star[0].Width / 2, star[0].Height / 2), 0.58f, SpriteEffects.None, 0f);
                    break;
                case 3:
                    spriteBatch.Draw(star[0], Vector2(158, 256 + 15.5f) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(-11.5f),
                        Vector2(star[0].Width / 2, star[0].Height / 2), 0.775f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(star[0], Vector2(237.25f, 240 + 15) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(0),
                    Vector2(star[0].Width / 2, star[0].Height / 2), 0.775f, SpriteEffects.None, 0f);
                    spriteBatch.Draw(star[0], Vector2(315.25f, 256 + 15.5f) + _tweenObject.Location, null, Color.White, MathHelper.ToRadians(11.5f),
                       Vector2(star[0].Width / 2, star[0].Height / 2), 0.775f, SpriteEffects.None, 0f);
                    break;
            }
            
            _popup_location = Vector2(0f, _tweenObject.Location.Y+30);
            // Centres the targets in 75 px cells. For three targets on a 480 px wide screen the
            // row starts about 127 px in.
            float start_draw_x = (Device_Width - GamePlay.Instance._list_of_target.Count * 75) / 2;
            for (int k = 0; k < GamePlay.Instance._list_of_target.Count; k++)
            {
                GamePlay.Instance._list_of_target[k].Draw(spriteBatch, Vector2(start_draw_x + k * 75, 325) + _popup_location, 1.1f);

                str = "" + GamePlay.Instance._list_of_target[k]._level_display_count;
                // The count moves 8 px left for each extra digit so it stays under its icon.
                DrawNumber(str, "level_", Vector2(start_draw_x + k * 75 , 348) + Vector2(38 - (str.Length - 1) * 8, 15) + _popup_location, 0.375f, 17);
            }
            // Sprite names and scales for the three booster icons, indexed like _power_count.
            string[] str_power_name = { "Rotor", "Bomb", "Collect_Color_Blast" };
            float[] power_scale = { 0.55f, 0.385f, 0.25f };
            for (int i = 0; i < 3; i++)
            {
                if (is_active_power[i])
                {
                    spriteBatch.Draw(_textures[2], Vector2(158 + i * 95 - 15, 447+20) + _popup_location, null, Color.White, 0f,
                        Vector2(_textures[2].Width / 2, _textures[2].Height / 2), 0.6f + draw_x, SpriteEffects.None, 0f);

                    spriteBatch.Draw(_textures[13], Vector2(158 + i * 95 - 15, 447 + 20) + _popup_location, GamePlay._sprites[str_power_name[i]]._source, Color.White, GamePlay._sprites[str_power_name[i]].angle, GamePlay._sprites[str_power_name[i]].center, power_scale[i] + draw_x, SpriteEffects.None, 0f);

                    // The badge on an unlocked slot shows a selected mark, the owned count, or a
                    // third asset when none are owned. Tapping an empty slot opens PowerAddScreen
                    // instead of toggling it.
                    if (selected_power[i] == true)
                    {
                        spriteBatch.Draw(GamePlay.Instance._assets[9], Vector2(168 + i * 95, 460+20) + _popup_location, null, Color.White, 0f,
                        Vector2(GamePlay.Instance._assets[9].Width / 2, GamePlay.Instance._assets[9].Height / 2), 0.65f, SpriteEffects.None, 0f);
                    }
                    else if (_power_count[i] > 0)
                    {
                        str = _power_count[i] + "";
                        DrawNumber(str, "level_", Vector2(165 + i * 95 - (str.Length - 1) * 8, 460+20) + _popup_location, 0.425f, 16);
                    }
                    else
                    {
                        spriteBatch.Draw(GamePlay.Instance._assets[7], Vector2(180 + i * 95 - 15, 470+20) + _popup_location, null, Color.White, 0f,
                        Vector2(GamePlay.Instance._assets[7].Width / 2, GamePlay.Instance._assets[7].Height / 2), 0.65f, SpriteEffects.None, 0f);
                    }
                }
                else
                {
                    spriteBatch.Draw(_textures[14], Vector2(158 + i * 95 - 15, 447+20) + _popup_location, null, Color.White, 0f,
                       Vector2(_textures[14].Width / 2, _textures[14].Height / 2), 0.6f + draw_x, SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// Per-frame order: new-version check, effects, star flight bookkeeping, counters, gesture
        /// reading, deferred tap check, button pulse and video animation.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The flag is cleared before the dialog is built, so one flag raise shows one dialog.
            if (ScreenManager.isNewVersionAvailable)
            {
                ScreenManager.isNewVersionAvailable = false;
                NewVersionPopUp();
            }
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            test_effect.ContinuousUpdate(gameTime);

            // The index steps back after a removal so the element shifted into this slot is not
            // skipped.
            for (int i = 0; i < box_effect.Count; i++)
            {
                if (box_effect[i].Update(elapsedSeconds) == true)
                {
                    box_effect.RemoveAt(i);
                    i--;
                }
            }

            // The flight has ended. Tweens on the stars are stopped, touch returns, and the popup
            // opens straight away for the shown level if it is unlocked.
            if (star_complete.is_finished)
            {
                star_complete.is_finished = false;
                screenManager.tweenManager.killTarget(_stars[0]);
                screenManager.tweenManager.killTarget(_stars[1]);
                screenManager.tweenManager.killTarget(_stars[2]);
                can_detect_touch = true;
                calculateLevel = current_level_number;
                if (MainPage.LevelNumber >= calculateLevel)
                {
                    AudioManager.PlaySound("click");
                    Call_Play_Screen(calculateLevel);
                }
            }
            else
            {
                // A star counts as landed when its position equals the tween target exactly. It is
                // then scored once, with a sound, a meter increment and a burst.
                for (int i = 0; i < _stars.Length; i++)
                {
                    if (_stars[i].getPosition() == Vector2(375, 195))
                    {
                        AudioManager.PlaySound("achieve_star" + _soundNumber);
                        _soundNumber++;
                        collected_star++;
                        box_effect.Add(new MonoParticleEffect("rect", Vector2(375, 195), ""));
                        // The 20th star wraps the meter to 0, opens the star chest and stores slot
                        // 0 as open.
                        if (collected_star % 20 == 0)
                        {
                            collected_star %= 20;
                            isStarChestOpen = true;
                            DBHelper.DatabaseHelperClass dbHelper = new DBHelper.DatabaseHelperClass();
                            dbHelper.UpdatePowerInfo(0, 5, "1");
                        }
                        // Moving the landed star away keeps it from matching the target on later
                        // frames and being counted again.
                        _stars[i].setPosition(Vector2(-300, -300));
                    }
                }
            }
            // Cycles through 0 to 23, one step per frame.
            if (animateIndex < 23)
            {
                animateIndex++;
            }
            else
            {
                animateIndex = 0;
            }

            // Advances one degree per frame and wraps at 360.
            rotation += 1;
            rotation = rotation % 360;

            // updateLevel may set isTap for a tap that hit none of the buttons, and checkTapping
            // then consumes it in the same frame. Swapping them would delay the level-badge tap by
            // one frame.
            updateLevel(gameTime);
            checkTapping();

            if (isPlayScreen == true)
            {
                UpdateButton();
            }
            _video_ad.UpdatePosition(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Offers the store page for this package in a dialog that cannot be cancelled, so one of
        /// its two buttons must be used. "May be later" calls Do_full_screen.
        /// </summary>
        private void NewVersionPopUp()
        {
            var alert = new AlertDialog.Builder(Activity1._instance);
            alert.SetTitle("Update Available");
            alert.SetMessage("We recommend you to update the game to the latest version for getting new levels and features.");
            alert.SetPositiveButton("Update Now", (senderAlert, args) =>
            {
                // A market: URI for the app's own package name. The activity starts only when some
                // installed activity can handle it, because StartActivity throws on Android when
                // nothing resolves the intent.
                Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + Activity1._instance.ApplicationContext.PackageName);
                Intent intent = new Intent(Intent.ActionView, uri);
                if (Activity1._instance.PackageManager.QueryIntentActivities(intent, 0).Count > 0)
                {
                    Activity1._instance.StartActivity(intent);
                }
            });
            alert.SetCancelable(false);
            alert.SetNegativeButton("May be later", (senderAlert, args) =>
            {
                screenManager.Do_full_screen();
            });
            // Android dialogs must be shown from the UI thread, and Update runs on the game loop.
            screenManager._activiy.RunOnUiThread(() =>
            {
                alert.Show();
            });
        }

        /// <summary>
        /// Drains every queued gesture. Taps are handled only while can_detect_touch is set, and
        /// the first matching branch wins: the chest overlay's claim button, then the popup once
        /// fully slid in, then the screen buttons when no tap is pending.
        /// </summary>
        public void updateLevel(GameTime gameTime)
        {
            while (TouchPanel.IsGestureAvailable)
            {
                gesture = TouchPanel.ReadGesture();
                switch (gesture.GestureType)
                {
                    case GestureType.Tap:
                        {
                            if (can_detect_touch == true)
                            {
                                // While the overlay is up, only its claim button responds. The
                                // button is 240 × 70 at y 640, centred horizontally.
                                if (isChestRewardShow == true)
                                {
                                    // Claiming credits all three rewards, saves the power counts,
                                    // closes and persists the chest that was opened, and passes
                                    // the coin amount to RewardCoin.
                                    if (screenManager.checkPoints(Rectangle((Device_Width - 240) / 2, 640, 240, 70)))
                                    {
                                        AddPowersToArray();
                                        DBHelper.DatabaseHelperClass db = new DBHelper.DatabaseHelperClass();
                                        db.UpdateAllPower();
                                        if (clicked_reward == 0)
                                        {
                                            isStarChestOpen = false;
                                            db.UpdatePowerInfo(0, 5, "0");
                                        }
                                        else if (clicked_reward == 1)
                                        {
                                            isToonChestOpen = false;
                                            db.UpdatePowerInfo(1, 5, "0");
                                        }
                                        screenManager.RewardCoin(_reward_count[0], 1);
                                        isChestRewardShow = false;
                                        clicked_reward = -1;
                                    }
                                }
                                else if (isPlayScreen == true && _tweenObject.Location.Y == 0f)
                                {
                                    // The play button's tap area is scaled by the current pulse
                                    // scale and centred on play_button_y. Taps are ignored until
                                    // the slide-in tween has reached exactly y 0.
                                    int _play_button_width = (int)(MainPage.Instance.button.Width * _scale_button);
                                    int _play_button_height = (int)(MainPage.Instance.button.Height * _scale_button);
                                    if (screenManager.checkPoints(Rectangle((Device_Width - _play_button_width) / 2, play_button_y - _play_button_height / 2, _play_button_width, _play_button_height)))
                                    {
                                        AudioManager.PlaySound("click");
                                        // Each selected booster is spent here, when the level
                                        // actually starts, and the new count is saved. Closing the
                                        // popup only clears the selections.
                                        for (int i = 0; i < selected_power.Length; i++)
                                        {
                                            if (selected_power[i] == true)
                                            {
                                                _power_count[i]--;
                                                MainPage.UpdateDatabaseInfo(i, _power_count[i], 3, 0);
                                            }
                                        }
                                        isPlayScreen = false;
                                        isTap = false;
                                        camefromLevelPage = true;
                                        GamePlay.Instance.retry_count = 0;
                                        GamePlay.levelNumber = calculateLevel;
                                        screenManager.setCurrentScreen(GamePlay.Instance);
                                    }
                                    else if (screenManager.checkPoints(Rectangle(_close_button_position.X, _close_button_position.Y, _textures[22].Width, _textures[22].Height)))
                                    {
                                        AudioManager.PlaySound("click");
                                        isTap = false;
                                        isPlayScreen = false;
                                        for (int i = 0; i < selected_power.Length; i++)
                                        {
                                            selected_power[i] = false;
                                        }
                                    }
                                    else
                                    {
                                        // Tap areas for the three booster slots are centred on
                                        // each slot's x (158 + i × 95 − 15) and follow the popup's
                                        // vertical offset. At most one slot reacts per tap.
                                        int _powerBackground_widht = (int)(_textures[2].Width * 0.6f);
                                        int _powerBackground_height = (int)(_textures[2].Height * 0.6f);
                                        for (int i = 0; i < 3; i++)
                                        {
                                            if (screenManager.checkPoints(Rectangle(158 + i * 95 - _powerBackground_widht / 2 - 15, 507 - _powerBackground_height / 2 + (int)_tweenObject.Location.Y - 30, _powerBackground_widht, _powerBackground_height+15)))
                                            {
                                                if (_power_count[i] > 0)
                                                {
                                                    selected_power[i] = !selected_power[i];
                                                    break;
                                                }
                                                else
                                                {
                                                    // An unlocked slot with no stock opens the purchase
                                                    // screen with index 5 + i, the same index
                                                    // AssignPowerSource gives the booster.
                                                    if ( is_active_power[i])
                                                    {
                                                        PowerAddScreen.Instance._selected_power = 5 + i;
                                                        screenManager.setCurrentScreen(PowerAddScreen.Instance, true);
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (isTap == false)
                                {
                                    //buycoin button
                                    if (screenManager.checkPoints(Rectangle(410, 10, 60, 60)))
                                    {
                                        screenManager.setCurrentScreen(BuyCoinsScreen.Instance, true);
                                    }
                                    //exit button
                                    else if (screenManager.checkPoints(Rectangle(5, 5, 65,65)))
                                    {
                                        screenManager.ShowExitDialog();
                                    }

                                    // setting button
                                    else if (screenManager.checkPoints(Rectangle(85, 5, 65, 65)))
                                    {
                                        MainPage.Instance.UpdteButtons(5);
                                    }

                                    // help button
                                    else if (screenManager.checkPoints(Rectangle(165, 5, 65, 65)))
                                    {
                                        MainPage.Instance.UpdteButtons(6);
                                    }

                                    // star chest
                                    else if (isStarChestOpen && screenManager.checkPoints(Rectangle(360, 100, _textures[7].Width, _textures[7].Height)))
                                    {
                                        // The star chest can be claimed only while open, through
                                        // the chest image's area at (360, 100).
                                        InitializeChestReward(0);
                                    }
                                    else if (isToonChestOpen && screenManager.checkPoints(Rectangle(118, 155, 100, 31)))
                                    {
                                        InitializeChestReward(1);
                                    }
                                    else if (screenManager.checkPoints(Rectangle(125, 265, 80, 32)))
                                    {
                                        // With no video ad available, the player gets a message
                                        // instead of a reward.
                                        if (screenManager.Is_Any_Vidoe_Ad_Available())
                                        {
                                            ScreenManager.free_coins = true;
                                            screenManager.ShowRewardedVideo();
                                        }
                                        else
                                        {
                                            screenManager.ShowAlertDialog("Free Coins", "There is no free reward available right now, try after some time");
                                        }
                                    }

                                    // button for moving backwards to slect level
                                    else if (screenManager.checkPoints(Rectangle(185, 627, GamePlay.Instance._assets[10].Width, GamePlay.Instance._assets[10].Height)))
                                    {
                                        // The arrows change only which level is shown. They keep
                                        // it between 1 and MainPage.LevelNumber, the same bounds
                                        // DrawLevel uses for showing them.
                                        if (current_level_number > 1)
                                        {
                                            current_level_number--;
                                        }
                                    }

                                    // button for moving forwards to slect level
                                    else if (screenManager.checkPoints(Rectangle(425, 627, GamePlay.Instance._assets[10].Width, GamePlay.Instance._assets[10].Height)))
                                    {
                                        if (current_level_number < MainPage.LevelNumber)
                                        {
                                            current_level_number++;
                                        }
                                    }
                                    else
                                    {
                                        // Any other tap is stored as pending so checkTapping can
                                        // test it against the level badge.
                                        isTap = true;

                                        tappingPosition = gesture.Position;
                                    }
                                }
                            }
                        }
                        break;
                    case GestureType.DoubleTap:
                        break;
                }
            }
        }

        /// <summary>
        /// Credits each claimed reward by name. Coins go to MainPage.TotalCoins, the five board
        /// powers to MainPage._power_count[0..4], and Rocket, Bomb and Disco Ball to this page's
        /// booster counts. Unknown names are ignored.
        /// </summary>
        void AddPowersToArray()
        {
            for (int i = 0; i < text_reward.Length; i++)
            {
                switch (text_reward[i])
                {
                    case "Coin":
                        {
                            MainPage.TotalCoins += _reward_count[i];
                            break;
                        }
                    case "Hammer":
                        {
                            MainPage._power_count[0] += _reward_count[i];
                            break;
                        }
                    case "Row Cleaner":
                        {
                            MainPage._power_count[1] += _reward_count[i];
                            break;
                        }
                    case "Col Cleaner":
                        {
                            MainPage._power_count[2] += _reward_count[i];
                            break;
                        }
                    case "Crystal":
                        {
                            MainPage._power_count[3] += _reward_count[i];
                            break;
                        }
                    case "Cube Changer":
                        {
                            MainPage._power_count[4] += _reward_count[i];
                            break;
                        }
                    case "Rocket":
                     {
                            _power_count[0] += _reward_count[i];
                            break;
                        }
                    case "Bomb":
                        {
                            _power_count[1] += _reward_count[i];
                            break;
                        }
                    case "Disco Ball":
                        {
                            _power_count[2] += _reward_count[i];
                            break;
                        }
                    default:
                        break;
                }
            }
        }

       
        private void ParticleInit(MonoGame.Extended.TextureAtlases.TextureRegion2D textureRegion)
        {
           
        }

        private void ParticleInit1(MonoGame.Extended.TextureAtlases.TextureRegion2D textureRegion)
        {

        }

        /// <summary>
        /// Reduces actualLevel to a position inside its episode, records the level offset of the
        /// episode, loads the background and selects the player's current level for display. It
        /// needs current_episode from ReInitialize.
        /// </summary>
        void ReInitializeNew()
        {
            actualLevel = MainPage.LevelNumber;
            // current_episode is counted from 1, so episode 3 reads entry 2.
            Max_Level = _level_per_episode[current_episode - 1];
            if (actualLevel > Total_Levels_Currently_Available)
            {
                actualLevel = Total_Levels_Currently_Available;
            }

            // Subtracts whole episodes while the level still lies past them. Level 45 becomes 25,
            // then 5, and the third episode stops the loop because 5 − 20 ≤ 0.
            for (int i = 1; i <= _level_per_episode.Length; i++)
            {

                int temp = actualLevel - _level_per_episode[i - 1];
                if (temp <= 0)
                {
                    break;
                }
                actualLevel -= _level_per_episode[i - 1];
            }

            if (actualLevel > Max_Level)
                actualLevel = Max_Level;

            // Levels in earlier episodes, for example 40 for episode 3.
            initialNumber_of_page = 0;
            for (int i = 1; i < current_episode; i++)
            {
                initialNumber_of_page += _level_per_episode[i - 1];
            }

            isTap = false;
            Load_BackGround("Background_0.jpg");

            // The level shown starts at the newest level, clamped to the total in the episode
            // table.
            current_level_number = MainPage.LevelNumber;
            if (current_level_number > Total_Levels_Currently_Available)
            {
                current_level_number = Total_Levels_Currently_Available;
            }

        }

        void Load_BackGround(string path)
        {
            // The background is read from the Android assets folder rather than the content
            // pipeline; the texture of the last visit is released first.
            _backGround?.Dispose();
            // The using block releases the asset stream once the texture has been built from it.
            using (Stream stream = Activity1._instance.Assets.Open(path))
            {
                _backGround = Texture2D.FromStream(screenManager.GraphicsDevice, stream);
            }
        }

        /// <summary>
        /// Handles a pending tap left by updateLevel. A tap on the level badge opens the popup for
        /// the shown level when it is unlocked, and the pending flag is cleared either way.
        /// </summary>
        public void checkTapping()
        {
            if (isTap == true && isPlayScreen == false)
            {
                // The rectangle is the badge's size at its 0.45 / 0.952381 ≈ 0.4725 draw scale,
                // centred at x Device_Width / 2 + 90. A 200 px wide texture gives a 94 px wide
                // area.
                if (screenManager.checkPoints(Rectangle(Convert.ToInt32(Device_Width / 2 + 90 - (_textures[3].Width * (0.45f / 0.952381f)) / 2), Convert.ToInt32(650 - (_textures[3].Height * (0.45f / 0.952381f)) / 2), (int)(_textures[3].Width * (0.45f / 0.952381f)), (int)(_textures[3].Height * (0.45f / 0.952381f)))))
                {
                    calculateLevel = current_level_number;
                    if (MainPage.LevelNumber >= calculateLevel)
                    {
                        AudioManager.PlaySound("click");
                        Call_Play_Screen(calculateLevel);
                    }
                    isTap = false;
                    return;
                }
                isTap = false;
            }
        }

        /// <summary>
        /// Prepares GamePlay for the chosen level: it clears the old targets, reinitialises, and
        /// loads the level stored at valid_levels[calculateLevel − 1]. It then opens the popup and
        /// slides it down from y −500 to 0 over 0.5 s.
        /// </summary>
        void Call_Play_Screen(int calculateLevel)
        {
            GamePlay.Instance._list_of_target.Clear();
            GamePlay.Instance.Initialize();
            GamePlay.Instance.ReinitializeForLevelPage();
            LevelMatrix.Instance.Level(GamePlay.Instance.valid_levels[calculateLevel - 1], GamePlay.Instance.ReadLevel(GamePlay.Instance.valid_levels[calculateLevel - 1]));
            isPlayScreen = true;
            // Stops any slide still running before restarting it from the top.
            screenManager.tweenManager.killTarget(_tweenObject);
            _tweenObject.Location = Vector2(0f, -500f);
            Timeline.createSequence().beginSequence().push(Tween.to(_tweenObject, TweenObjectAccessor.Y, 0.5f).target(0f).ease(TweenEquations.easeNone)).end().start(screenManager.tweenManager);
        }

        /// <summary>
        /// Back first closes the popup if one is open. Otherwise it returns to MainPage.
        /// </summary>
        public void onBackKey()
        {
            if (isPlayScreen)
            {
                isPlayScreen = false;
            }
            else
            {
                screenManager.setCurrentScreen(MainPage.Instance);
            }
        }
     /// <summary>
     /// Shared star textures: index 0 is drawn everywhere on this screen, and both are loaded in
     /// LoadContent.
     /// </summary>
     public static Texture2D[] star = new Texture2D[2];
     /// <summary>
     /// Holds the absolute level until ReInitializeNew turns it into the level's position within
     /// its episode.
     /// </summary>
     public static int actualLevel = 0;
    }
}
