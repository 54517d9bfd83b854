using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared;
using SpriteReader;

namespace Toy_Blast
{
    /// <summary>
    /// One goal of a level: the piece to remove and how many are still to go.
    /// </summary>
    internal class Target
    {
        public string name;
        public int _level_display_count;
        public Vector2 position;

        public Target(string name, int count, Vector2 position)
        {
            this.name = name;
            _level_display_count = count;
            this.position = position;
        }

        public int Level_display_count
        {
            get { return _level_display_count; }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, float scale)
        {
            ImageMapping mapping = GamePlay.Instance._image_mapping_data[name];
            SpriteFrame frame = GamePlay._sprites[mapping.image_name];
            spriteBatch.Draw(LevelPage.Instance._textures[mapping.texture_index], position, frame._source, Color.White, frame.angle, frame.center, scale * mapping.scale, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// In the header: the piece with its count below it, or a tick once the goal is met.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, float scale)
        {
            Draw(spriteBatch, position, 0.6f * scale);
            if (_level_display_count > 0)
            {
                string count = "" + _level_display_count;
                spriteBatch.DrawString(GameScreen.gameFont, count, position + new Vector2(-0.2f * GameScreen.gameFont.MeasureString(count).X, 18f), Color.White, 0f, Vector2.Zero, 0.4f, SpriteEffects.None, 0f);
            }
            else
            {
                Texture2D tick = GamePlay.Instance._assets[9];
                spriteBatch.Draw(tick, position + new Vector2(10f, 10f), null, Color.White, 0f, new Vector2(tick.Width / 2, tick.Height / 2), 0.8f, SpriteEffects.None, 0f);
            }
        }
    }

    /// <summary>
    /// A piece fixed to its cell (a box): it does not fall, and takes a hit for each of its two
    /// layers before it goes.
    /// </summary>
    internal class FixedItem
    {
        public string Matrix_value;
        public int row, col, layers = 2;

        Vector2 Centre()
        {
            GamePlay game = GamePlay.Instance;
            return new Vector2(game.leftGap + col * game.imageWidth + game.imageWidth / 2, game.upperGap + row * game.imageHeight + game.imageHeight / 2);
        }

        void DrawSprite(SpriteBatch spriteBatch, string sprite)
        {
            SpriteFrame frame = GamePlay._sprites[sprite];
            spriteBatch.Draw(LevelPage.Instance._textures[13], Centre(), frame._source, Color.White, frame.angle, frame.center, 1f, SpriteEffects.None, 0f);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            DrawSprite(spriteBatch, GamePlay.Instance._image_mapping_data[Matrix_value].image_name);
        }

        public void DrawUpperLayer(SpriteBatch spriteBatch)
        {
            if (layers > 1)
            {
                DrawSprite(spriteBatch, GamePlay.Instance._image_mapping_data[Matrix_value].image_name + "_Top");
            }
        }
    }

    /// <summary>
    /// A ring tool of the colour blast, drawn over the power bar.
    /// </summary>
    internal class Color_Blast
    {
        public bool is_ring_tool;
        public Vector2 position;

        public void DrawOverRing(SpriteBatch spriteBatch)
        {
            SpriteFrame frame = GamePlay._sprites["Collect_Color_Blast"];
            spriteBatch.Draw(LevelPage.Instance._textures[13], position, frame._source, Color.White, frame.angle, frame.center, 0.3f, SpriteEffects.None, 0f);
        }
    }
}
