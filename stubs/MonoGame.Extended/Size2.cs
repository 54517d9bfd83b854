// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: the Size2 returned by BitmapFont.MeasureString.
using Microsoft.Xna.Framework;

namespace MonoGame.Extended
{
    /// <summary>A width and a height in pixels.</summary>
    public struct Size2
    {
        public float Width;
        public float Height;

        public Size2(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public static implicit operator Vector2(Size2 size) => new Vector2(size.Width, size.Height);

        public override string ToString() => $"{{Width:{Width} Height:{Height}}}";
    }
}
