// Stand-in for Android.Gms.Maps.Model.BitmapDescriptor and BitmapDescriptorFactory of Google Play services (maps):
// an icon records what it is (a drawable name, a bitmap's size and origin, or the default marker's hue).
using System.Globalization;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public sealed partial class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string description)
        {
            Description = description;
        }

        /// <summary>What the icon shows, as the screen dump prints it.</summary>
        public string Description { get; }

        public override string ToString() => Description;
    }

    public sealed partial class BitmapDescriptorFactory : Java.Lang.Object
    {
        public const float HueRed = 0f;
        public const float HueOrange = 30f;
        public const float HueYellow = 60f;
        public const float HueGreen = 120f;
        public const float HueCyan = 180f;
        public const float HueAzure = 210f;
        public const float HueBlue = 240f;
        public const float HueViolet = 270f;
        public const float HueMagenta = 300f;
        public const float HueRose = 330f;

        public static BitmapDescriptor FromResource(int resourceId)
        {
            string name = Android.App.Application.Context.Resources.GetResourceEntryName(resourceId);
            return new BitmapDescriptor("drawable " + name);
        }

        public static BitmapDescriptor FromBitmap(Bitmap image)
        {
            if (image == null)
                throw new System.ArgumentNullException(nameof(image));
            return new BitmapDescriptor(image.ToString());
        }

        public static BitmapDescriptor FromAsset(string assetName) => new BitmapDescriptor("asset " + assetName);
        public static BitmapDescriptor FromPath(string absolutePath) => new BitmapDescriptor("file " + absolutePath);
        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor("default marker");
        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor("default marker hue " + hue.ToString(CultureInfo.InvariantCulture));
    }
}
