// Stands in for Android's Android.Content.Context on the desktop: the package's name, its
// package manager and the application context.
using Android.Content.PM;

namespace Android.Content
{
    public class Context
    {
        Context applicationContext;
        PackageManager packageManager;

        /// <summary>
        /// A fixed name in this stub; on Android, PackageName gives the running app's own package
        /// name.
        /// </summary>
        public virtual string PackageName { get; } = "com.puzzle.blast";

        public Context ApplicationContext
        {
            get
            {
                if (applicationContext == null)
                {
                    applicationContext = new AppContextImpl(this);
                }
                return applicationContext;
            }
        }

        public PackageManager PackageManager
        {
            get
            {
                if (packageManager == null)
                {
                    packageManager = new PackageManager();
                }
                return packageManager;
            }
        }

        class AppContextImpl : Context
        {
            readonly Context owner;

            public AppContextImpl(Context owner)
            {
                this.owner = owner;
            }

            public override string PackageName
            {
                get => owner.PackageName;
            }
        }
    }
}
