/*
 * Popup shop for one power, picked by _selected_power before it opens. Update drains gestures and
 * acts only on taps. The close box closes the popup; the Buy button checks the coins, subtracts
 * the price, adds one to the matching count, saves all powers and closes. Indexes below 5 go to
 * MainPage's board powers and 5 to 7 to the level page boosters. Draw shows the power's sprite,
 * name, price, any message and the Buy button, at the rectangles Update tests.
 */
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Shared;

namespace Toy_Blast.Code_Files
{
    /// <summary>
    /// Popup shop of one power: _selected_power 0..4 is a board power of MainPage, 5..7 a level
    /// page booster. Buying costs coins and adds one, saved.
    /// </summary>
    internal sealed class PowerAddScreen : GameScreen
    {
        private static PowerAddScreen powerAddScreen;
        /// <summary>
        /// Values 0 to 7 index power_names and the "power" sprite names.
        /// </summary>
        public int _selected_power;
        /// <summary>
        /// Every power costs the same 50 coins.
        /// </summary>
        public int price = 50;
        public string message;
        string[] power_names = { "Hammer", "Row Cleaner", "Col Cleaner", "Crystal", "Cube Changer", "Rocket", "Bomb", "Disco Ball" };

        public static PowerAddScreen Instance
        {
            get
            {
                if (powerAddScreen == null)
                {
                    powerAddScreen = new PowerAddScreen();
                }
                return powerAddScreen;
            }
        }

        public override void ReInitialize()
        {
            message = "";
        }

        public override void Update(GameTime gameTime)
        {
            while (TouchPanel.IsGestureAvailable)
            {
                gesture = TouchPanel.ReadGesture();
                if (gesture.GestureType != GestureType.Tap)
                {
                    continue;
                }
                if (screenManager.checkPoints(Rectangle(360, 200, 50, 50)))
                {
                    screenManager.closePopUp();
                }
                else if (screenManager.checkPoints(Rectangle(120, 500, 240, 80)))
                {
                    // With too few coins the message is set and no coins are spent. The popup
                    // stays open while later gestures are still read.
                    if (MainPage.TotalCoins < price)
                    {
                        message = "Not enough coins";
                        continue;
                    }
                    AudioManager.PlaySound("click");
                    MainPage.TotalCoins -= price;
                    if (_selected_power >= 5)
                    {
                        // Indexes 5 to 7 map to booster 0 to 2; for example, 6 adds to
                        // LevelPage._power_count[1].
                        LevelPage.Instance._power_count[_selected_power - 5]++;
                    }
                    else
                    {
                        MainPage._power_count[_selected_power]++;
                    }
                    // Saves the coins and every power count, so whichever array changed is
                    // written.
                    new DatabaseHelperClass().UpdateAllPower();
                    // Closes after each purchase, so one opening buys at most one.
                    screenManager.closePopUp();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(screenManager.blank, Rectangle(0, 0, Device_Width, Device_Height), Color.Black * 0.7f);
            spriteBatch.Draw(LevelPage.Instance._textures[4], Rectangle(70, 180, 340, 420), Color.White);
            spriteBatch.Draw(LevelPage.Instance._textures[22], Rectangle(360, 200, 50, 50), Color.White);
            // The sprite key is "power" plus the index, as in "power6".
            SpriteReader.SpriteFrame frame = GamePlay._sprites["power" + _selected_power];
            spriteBatch.Draw(LevelPage.Instance._textures[13], Vector2(240, 330), frame._source, Color.White, frame.angle, frame.center, 1.2f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(gameFont, power_names[_selected_power], Vector2(100, 220), Color.White, 0f, Vector2(0, 0), 0.6f, SpriteEffects.None, 0f);
            spriteBatch.DrawString(gameFont, "Price: " + price + " coins", Vector2(110, 420), Color.White, 0f, Vector2(0, 0), 0.55f, SpriteEffects.None, 0f);
            // The red message sits between the price and the Buy button.
            spriteBatch.DrawString(gameFont, message, Vector2(110, 460), Color.Red, 0f, Vector2(0, 0), 0.5f, SpriteEffects.None, 0f);
            spriteBatch.Draw(MainPage.Instance.button, Rectangle(120, 500, 240, 80), Color.White);
            spriteBatch.DrawString(gameFont, "Buy", Vector2(210, 515), Color.White, 0f, Vector2(0, 0), 0.8f, SpriteEffects.None, 0f);
        }
    }
}
