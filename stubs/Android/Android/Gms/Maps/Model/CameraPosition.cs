// Stand-in for Android.Gms.Maps.Model.CameraPosition of Google Play services (maps): target, zoom, tilt, bearing.
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public partial class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; }
        public float Bearing { get; }

        public static CameraPosition FromLatLngZoom(LatLng target, float zoom) => new CameraPosition(target, zoom, 0, 0);

        public static Builder InvokeBuilder() => new Builder();

        public static Builder InvokeBuilder(CameraPosition camera) =>
            new Builder().Target(camera.Target).Zoom(camera.Zoom).Tilt(camera.Tilt).Bearing(camera.Bearing);

        public partial class Builder : Java.Lang.Object
        {
            LatLng target;
            float zoom, tilt, bearing;

            public Builder Target(LatLng location) { target = location; return this; }
            public Builder Zoom(float value) { zoom = value; return this; }
            public Builder Tilt(float value) { tilt = value; return this; }
            public Builder Bearing(float value) { bearing = value; return this; }
            public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
        }

        public override string ToString() =>
            "CameraPosition{target=" + Target + ", zoom=" + Zoom.ToString(CultureInfo.InvariantCulture) + ", tilt=" + Tilt.ToString(CultureInfo.InvariantCulture) +
            ", bearing=" + Bearing.ToString(CultureInfo.InvariantCulture) + "}";
    }
}
