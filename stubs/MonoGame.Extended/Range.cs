// A small replacement of MonoGame.Extended, which no package registry serves,
// written from this game's calls: Range<T> and Random.Next(Range<int>).
using System;

namespace MonoGame.Extended
{
    /// <summary>A pair of bounds, Min and Max.</summary>
    public struct Range<T>
    {
        public T Min;
        public T Max;

        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public override string ToString() => $"[{Min}, {Max}]";
    }

    public static class RandomExtensions
    {
        /// <summary>A random integer in [range.Min, range.Max): the upper bound is exclusive.</summary>
        public static int Next(this Random random, Range<int> range)
        {
            if (random == null) throw new ArgumentNullException(nameof(random));
            return random.Next(range.Min, range.Max);
        }
    }
}
