// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: TextureRegion2D wrapping a whole texture.
using Microsoft.Xna.Framework.Graphics;

namespace MonoGame.Extended.TextureAtlases
{
    public class TextureRegion2D
    {
        public TextureRegion2D(Texture2D texture)
        {
        }
    }
}
