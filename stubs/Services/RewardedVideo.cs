// Stands in for a rewarded-video ad network on the desktop: Load makes one video available, and
// Show "plays" it (prints so) and gives the reward at once.
using System;

namespace Services
{
    public static class RewardedVideo
    {
        static volatile bool loaded;

        public static bool IsLoaded => loaded;

        public static void Load()
        {
            loaded = true;
        }

        public static void Show(Action onReward)
        {
            loaded = false;
            Console.WriteLine("[RewardedVideo] a rewarded video plays");
            onReward?.Invoke();
        }
    }
}
