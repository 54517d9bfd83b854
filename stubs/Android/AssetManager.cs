// Stands in for Android's Android.Content.Res.AssetManager on the desktop: the app copies its
// Android assets folder to "Assets" beside the program, and files are opened from there.
using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}
