// Stands in for Android's Android.Content.PM.PackageManager and ResolveInfo on the desktop:
// nothing is installed here, so no activity handles an intent unless a test installs a handler.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    public class ResolveInfo
    {
    }

    public class PackageManager
    {
        public List<string> InstalledSchemes { get; } = new List<string>();

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags)
        {
            var found = new List<ResolveInfo>();
            string scheme = intent.Data?.Scheme;
            foreach (string installed in InstalledSchemes)
            {
                if (string.Equals(installed, scheme, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(new ResolveInfo());
                }
            }
            return found;
        }
    }
}
