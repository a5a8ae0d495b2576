// Stand-in for Android.Content.Context (core part): application context, assets, package and shared preferences.
using Android.Content.PM;
using Android.Content.Res;
using AndroidHost;

namespace Android.Content
{
    public partial class Context
    {
        public virtual Context ApplicationContext => Android.App.Application.Context ?? this;

        public virtual AssetManager Assets => AssetManager.Instance;

        /// <summary>The package attribute of the installed app's AndroidManifest.xml.</summary>
        public virtual string PackageName => Host.PackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        /// <summary>The named preferences of the app, kept in DataDir/shared_prefs/NAME.xml.</summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferencesFile.Get(name);
        }
    }
}
