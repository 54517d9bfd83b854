// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: the Size2 returned by BitmapFont.MeasureString.
namespace MonoGame.Extended
{
    public struct Size2
    {
        public float Width;

        public Size2(float width)
        {
            Width = width;
        }
    }
}
