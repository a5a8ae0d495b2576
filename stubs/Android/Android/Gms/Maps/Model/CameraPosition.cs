// Stand-in for Android.Gms.Maps.Model.CameraPosition of Google Play services (maps): target and zoom (the map is drawn
// flat and north up, so tilt and bearing stay 0).
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public partial class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public LatLng Target { get; }
        public float Zoom { get; }

        public static Builder InvokeBuilder() => new Builder();

        public partial class Builder : Java.Lang.Object
        {
            LatLng target;
            float zoom;

            public Builder Target(LatLng location) { target = location; return this; }
            public Builder Zoom(float value) { zoom = value; return this; }
            public CameraPosition Build() => new CameraPosition(target, zoom);
        }

        public override string ToString() => "CameraPosition{target=" + Target + ", zoom=" + Zoom.ToString(CultureInfo.InvariantCulture) + "}";
    }
}
