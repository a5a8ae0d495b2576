// Stand-in for Android.Gms.Maps.Model.BitmapDescriptor and BitmapDescriptorFactory of Google Play services (maps):
// an icon records what it is (a drawable's name, a bitmap's size and origin, or the default marker).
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
        internal string Description { get; }

        public override string ToString() => Description;
    }

    public sealed partial class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromResource(int resourceId) =>
            new BitmapDescriptor("drawable " + Android.App.Application.Context.Resources.GetResourceEntryName(resourceId));

        public static BitmapDescriptor FromBitmap(Bitmap image)
        {
            if (image == null)
                throw new System.ArgumentNullException(nameof(image));
            return new BitmapDescriptor(image.ToString());
        }
    }
}
