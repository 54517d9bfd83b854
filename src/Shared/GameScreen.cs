/*
 * Base class for the game's screens. It holds the static spriteBatch, screenManager and font that
 * every screen shares, the 480x800 layout size, and the last touch gesture. It also provides
 * virtual lifecycle hooks that do nothing unless a screen overrides them, plus helpers for
 * building vectors, rectangles and colours, loading content, and drawing digit strings from the
 * atlas.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Penguin_Rescue;
using Toy_Blast;

namespace Shared
{
    /// <summary>
    /// Base of every screen: the steps ScreenManager calls and the helpers the screens share.
    /// </summary>
    internal class GameScreen
    {
        /// <summary>
        /// Static fields shared by all screens; each must be assigned before any screen draws or
        /// loads content.
        /// </summary>
        public static ScreenManager screenManager;
        public static SpriteBatch spriteBatch;
        public static SpriteFont gameFont;
        /// <summary>
        /// The layout size in pixels that screens use for positions and full-screen rectangles.
        /// </summary>
        public int Device_Width = 480, Device_Height = 800;
        public GestureType myGestureType = GestureType.Tap;
        /// <summary>
        /// The gesture most recently read by a subclass's Update loop.
        /// </summary>
        public GestureSample gesture;
        public bool isTopAddAvailable, isBottomAddAvailable, isServerAddAvailable;

        public virtual void Initialize() { }
        public virtual void ReInitialize() { }
        public virtual void LoadContent() { }
        public virtual void UpdateConfiguration() { }
        public virtual void Update(GameTime gameTime) { }
        public virtual void Draw(GameTime gameTime) { }

        public Vector2 Vector2(float x, float y)
        {
            return new Vector2(x, y);
        }

        public Rectangle Rectangle(int x, int y, int width, int height)
        {
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Loads through the shared screen manager's content manager.
        /// </summary>
        public T LoadAsset<T>(string name)
        {
            return screenManager.Content.Load<T>(name);
        }

        public Color ColorUpdate(int r, int g, int b, int a)
        {
            return new Color(r, g, b, a);
        }

        /// <summary>
        /// Draws each character as the sprite prefix + character from the numbers atlas, gap
        /// pixels apart.
        /// </summary>
        public void DrawNumber(string str, string prefix, Vector2 position, float scale, float gap)
        {
            for (int i = 0; i < str.Length; i++)
            {
                // Each character selects its own sprite. For example, "12" with the prefix "n"
                // draws "n1" and then "n2".
                SpriteReader.SpriteFrame frame = GamePlay._sprites[prefix + str[i]];
                // Characters advance by i*gap pixels along X only, and each is drawn about its
                // frame centre.
                spriteBatch.Draw(LevelPage.Instance._textures[13], position + new Vector2(i * gap, 0), frame._source, Color.White, frame.angle, frame.center, scale, SpriteEffects.None, 0f);
            }
        }

        public void DrawNumberWithPlus(string str, string prefix, Vector2 position, float scale, float gap)
        {
            // The "+" is drawn at the position and the digits shift right by one gap, so the
            // sprite prefix plus "+" must exist.
            DrawNumber("+" + str, prefix, position, scale, gap);
        }
    }
}
