// Stand-in for Android.Content.PM.PackageManager: only the app itself is installed; its version comes from its manifest.
using System;
using System.Globalization;
using AndroidHost;

namespace Android.Content.PM
{
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>
        /// The flags are ignored; in Android they choose extra fields to fill in, such as the
        /// package's activities or signatures.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Host.PackageName)
                throw new NameNotFoundException(packageName);
            ReadVersion(out var name, out var code);
            return new PackageInfo { PackageName = packageName, VersionName = name, LongVersionCode = code };
        }

        static void ReadVersion(out string versionName, out long versionCode)
        {
            var root = Host.Manifest.Root;
            System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
            versionName = (string)root.Attribute(android + "versionName");
            versionCode = long.Parse((string)root.Attribute(android + "versionCode") ?? "0", CultureInfo.InvariantCulture);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }
}
