// Stands in for the app store's version lookup on the desktop: the latest version is the
// environment variable STORE_LATEST_VERSION when set, else the app's own version.
using System;

namespace Services
{
    public static class Store
    {
        public static string LatestVersion(string packageName, string ownVersion)
        {
            string version = Environment.GetEnvironmentVariable("STORE_LATEST_VERSION");
            return string.IsNullOrEmpty(version) ? ownVersion : version;
        }
    }
}
