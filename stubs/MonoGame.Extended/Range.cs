// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: Range<T> and Random.Next(Range<int>).
using System;

namespace MonoGame.Extended
{
    public struct Range<T>
    {
        public T Min;
        public T Max;

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }
    }

    public static class RandomExtensions
    {
        public static int Next(this Random random, Range<int> range)
        {
            return random.Next(range.Min, range.Max);
        }
    }
}
