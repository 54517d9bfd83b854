// Stands in for Android's Android.Content.Context on the desktop: the package's name, its
// package manager and the application context.
using Android.Content.PM;

namespace Android.Content
{
    public class Context
    {
        Context applicationContext;
        PackageManager packageManager;

        /// <summary>The package name from the app's manifest.</summary>
        public virtual string PackageName { get; set; } = "com.puzzle.blast";

        /// <summary>The one context of the whole app; it shares this context's package.</summary>
        public virtual Context ApplicationContext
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

        public virtual PackageManager PackageManager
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
                set => owner.PackageName = value;
            }

            public override Context ApplicationContext => this;
            public override PackageManager PackageManager => owner.PackageManager;
        }
    }
}
