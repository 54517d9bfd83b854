// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: TextureRegion2D wrapping a whole texture.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoGame.Extended.TextureAtlases
{
    /// <summary>A rectangle of a texture; constructed from a texture it covers all of it.</summary>
    public class TextureRegion2D
    {
        public Texture2D Texture { get; }
        public Rectangle Bounds { get; }
        public int Width => Bounds.Width;
        public int Height => Bounds.Height;

        public TextureRegion2D(Texture2D texture)
            : this(texture, new Rectangle(0, 0, texture.Width, texture.Height))
        {
        }

        public TextureRegion2D(Texture2D texture, Rectangle bounds)
        {
            Texture = texture;
            Bounds = bounds;
        }
    }
}
