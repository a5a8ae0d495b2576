// Stand-in for Android.Content.Res.AssetManager: reads the installed app's Assets/ folder.
using System.IO;
using System.Linq;
using AndroidHost;

namespace Android.Content.Res
{
    public partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(Host.AppDir, "Assets", fileName));
        }
    }
}
