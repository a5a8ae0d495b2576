// Part of the stand-in Android host: installing the app (its manifest and its Application object).
using System.IO;
using System.Xml.Linq;

namespace AndroidHost
{
    public static partial class Host
    {
        static XDocument manifest;
        static string manifestPath;

        /// <summary>The installed app's Properties/AndroidManifest.xml.</summary>
        public static XDocument Manifest
        {
            get
            {
                var path = Path.Combine(AppDir, "Properties", "AndroidManifest.xml");
                if (manifest == null || manifestPath != path)
                {
                    manifest = XDocument.Load(path);
                    manifestPath = path;
                }
                return manifest;
            }
        }

        public static string PackageName => (string)Manifest.Root.Attribute("package");

        /// <summary>Makes the given Application object the app's context (Application.Context) and runs its OnCreate.</summary>
        public static Android.App.Application Install(Android.App.Application app)
        {
            Android.App.Application.Context = app;
            app.OnCreate();
            return app;
        }
    }
}
