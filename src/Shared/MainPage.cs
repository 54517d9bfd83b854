using System;
using System.Collections.Generic;
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Shared
{
    /// <summary>
    /// The home screen; its play button opens the level page. Holds the player's progress.
    /// </summary>
    internal sealed class MainPage : GameScreen
    {
        /// <summary>
        /// The newest unlocked level, one-based.
        /// </summary>
        public static int LevelNumber = 1;
        public static int TotalCoins;
        public static int[] _power_count = new int[5];
        /// <summary>
        /// 0: sound, 1: music; 0 is on, 1 is off.
        /// </summary>
        public static int[] settingArray = new int[2];
        public static Random ran = new Random();
        private static MainPage mainPage;
        public Texture2D[] _texture = new Texture2D[6];
        public Texture2D button;
        /// <summary>
        /// Best stars per level, indexed from 0 for level 1.
        /// </summary>
        public int[] adventure_starList_ = new int[210];

        public static MainPage Instance
        {
            get
            {
                if (mainPage == null)
                {
                    mainPage = new MainPage();
                }
                return mainPage;
            }
        }

        public override void LoadContent()
        {
            for (int i = 0; i < _texture.Length; i++)
            {
                _texture[i] = LoadAsset<Texture2D>("mainPage\\" + i);
            }
            button = LoadAsset<Texture2D>("mainPage\\button");
        }

        /// <summary>
        /// Saves one value: index and type pick the row (type 3 holds the level page's boosters).
        /// </summary>
        public static void UpdateDatabaseInfo(int index, int count, int type, int episode)
        {
            new DatabaseHelperClass().UpdatePowerInfo(index, type, count + "");
        }

        /// <summary>
        /// 5 toggles the sound, 6 the music; the setting is saved.
        /// </summary>
        public void UpdteButtons(int index)
        {
            AudioManager.PlaySound("click");
            settingArray[index - 5] = 1 - settingArray[index - 5];
            new DatabaseHelperClass().UpdatePowerInfo(index - 5, 7, settingArray[index - 5] + "");
            AudioManager.UpdateMusic();
        }

        Rectangle PlayButton()
        {
            return Rectangle((Device_Width - button.Width) / 2, 500, button.Width, button.Height);
        }

        public override void Update(GameTime gameTime)
        {
            while (TouchPanel.IsGestureAvailable)
            {
                gesture = TouchPanel.ReadGesture();
                if (gesture.GestureType == GestureType.Tap && screenManager.checkPoints(PlayButton()))
                {
                    AudioManager.PlaySound("click");
                    screenManager.setCurrentScreen(LevelPage.Instance);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(_texture[5], Rectangle(0, 0, Device_Width, Device_Height), Color.White);
            spriteBatch.DrawString(gameFont, "Tap to Blast", Vector2(Device_Width / 2, 250), Color.White, 0f, gameFont.MeasureString("Tap to Blast") / 2, 1.2f, SpriteEffects.None, 0f);
            spriteBatch.Draw(button, PlayButton(), Color.White);
            spriteBatch.DrawString(gameFont, "Play", Vector2(Device_Width / 2, 500 + button.Height / 2), Color.White, 0f, gameFont.MeasureString("Play") / 2, 0.8f, SpriteEffects.None, 0f);
        }
    }

    /// <summary>
    /// Sound effects by name, silent while the sound is off, and the background music, stopped
    /// while the music is off.
    /// </summary>
    internal static class AudioManager
    {
        static Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        static SoundEffectInstance music;

        public static void LoadContent(ContentManager content)
        {
            foreach (string name in new[] { "click", "star_earn", "achieve_star1", "achieve_star2", "achieve_star3", "blast" })
            {
                sounds[name] = content.Load<SoundEffect>("sounds\\" + name);
            }
            music = content.Load<SoundEffect>("sounds\\music").CreateInstance();
            music.IsLooped = true;
        }

        public static void PlaySound(string name)
        {
            if (MainPage.settingArray[0] == 0)
            {
                sounds[name].Play();
            }
        }

        public static void UpdateMusic()
        {
            if (MainPage.settingArray[1] == 0)
            {
                music.Play();
            }
            else
            {
                music.Stop();
            }
        }
    }
}
