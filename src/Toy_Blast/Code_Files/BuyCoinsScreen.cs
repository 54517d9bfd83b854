/*
 * Popup coin shop with three packs. Update drains touch gestures and ignores everything but taps.
 * A tap on the close box closes the popup, and a tap on a pack button asks the billing service to
 * buy it. A successful purchase adds the pack to TotalCoins, saves the coins row, triggers the
 * coin reward effect and clears the message; a failed one shows a red message. Draw dims the
 * screen, then draws the panel, close box, pack buttons and message at the same rectangles Update
 * tests.
 */
using DBHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Shared;

namespace Toy_Blast.Code_Files
{
    /// <summary>
    /// Popup coin shop: each pack is bought through the store's billing; a purchase that does
    /// not go through is said so.
    /// </summary>
    internal sealed class BuyCoinsScreen : GameScreen
    {
        private static BuyCoinsScreen buyCoinsScreen;
        /// <summary>
        /// Coin amounts per pack; each also forms the product id and the button label.
        /// </summary>
        public int[] _coin_packs = { 100, 500, 1200 };
        /// <summary>
        /// Text of the last failure; ReInitialize clears it.
        /// </summary>
        public string message;

        public static BuyCoinsScreen Instance
        {
            get
            {
                if (buyCoinsScreen == null)
                {
                    buyCoinsScreen = new BuyCoinsScreen();
                }
                return buyCoinsScreen;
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
                // The close box spans 360 to 410 by 200 to 250. It lies above every pack button,
                // so one tap cannot hit both.
                if (screenManager.checkPoints(Rectangle(360, 200, 50, 50)))
                {
                    screenManager.closePopUp();
                }
                for (int i = 0; i < _coin_packs.Length; i++)
                {
                    // Pack i's button covers Y from 300+100i to 380+100i: pack 0 is 300 to 380 and
                    // pack 2 is 500 to 580, leaving 20-pixel gaps.
                    if (screenManager.checkPoints(Rectangle(120, 300 + i * 100, 240, 80)))
                    {
                        AudioManager.PlaySound("click");
                        // The product id is "coins_" plus the amount, as in "coins_500".
                        if (Services.Billing.Purchase("coins_" + _coin_packs[i]))
                        {
                            MainPage.TotalCoins += _coin_packs[i];
                            // Saved as type 0, id 0, which is the coins row.
                            new DatabaseHelperClass().UpdatePowerInfo(0, 0, MainPage.TotalCoins + "");
                            screenManager.RewardCoin(_coin_packs[i], 1);
                            message = "";
                        }
                        else
                        {
                            // The message stays until a later purchase succeeds or ReInitialize
                            // runs.
                            message = "The purchase did not go through";
                        }
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Black at 70 percent opacity over the whole screen.
            spriteBatch.Draw(screenManager.blank, Rectangle(0, 0, Device_Width, Device_Height), Color.Black * 0.7f);
            spriteBatch.Draw(LevelPage.Instance._textures[4], Rectangle(70, 180, 340, 500), Color.White);
            spriteBatch.Draw(LevelPage.Instance._textures[22], Rectangle(360, 200, 50, 50), Color.White);
            spriteBatch.DrawString(gameFont, "Coins", Vector2(100, 220), Color.White, 0f, Vector2(0, 0), 0.7f, SpriteEffects.None, 0f);
            for (int i = 0; i < _coin_packs.Length; i++)
            {
                spriteBatch.Draw(MainPage.Instance.button, Rectangle(120, 300 + i * 100, 240, 80), Color.White);
                // The label sits 30 pixels right and 18 down inside its button.
                spriteBatch.DrawString(gameFont, _coin_packs[i] + " coins", Vector2(150, 318 + i * 100), Color.White, 0f, Vector2(0, 0), 0.7f, SpriteEffects.None, 0f);
            }
            spriteBatch.DrawString(gameFont, message, Vector2(90, 610), Color.Red, 0f, Vector2(0, 0), 0.45f, SpriteEffects.None, 0f);
        }
    }
}
