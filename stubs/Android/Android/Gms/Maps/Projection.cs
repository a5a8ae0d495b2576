// Stand-in for Android.Gms.Maps.Projection and CameraUpdate/CameraUpdateFactory of Google Play services (maps).
// The map fills the device's fixed screen (Resources.DisplayMetrics); positions use Web Mercator with a world
// 256 dp wide at zoom 0, centred on the camera's target (tilt and bearing are not drawn).
using System;
using Android.Gms.Maps.Model;
using Android.Graphics;

namespace Android.Gms.Maps
{
    public sealed partial class Projection : Java.Lang.Object
    {
        readonly CameraPosition camera;

        internal Projection(CameraPosition camera)
        {
            this.camera = camera;
            var metrics = TryMetrics();
            // Without usable display metrics this stub falls back to a fixed 1080 by 1920 screen
            // at density 2.625, and the map always spans the whole screen; Google's projection
            // uses the map view's own size.
            ScreenWidth = metrics?.Item1 ?? 1080;
            ScreenHeight = metrics?.Item2 ?? 1920;
            Density = metrics?.Item3 ?? 2.625f;
        }

        internal int ScreenWidth { get; }
        internal int ScreenHeight { get; }
        internal float Density { get; }

        static Tuple<int, int, float> TryMetrics()
        {
            var m = Android.App.Application.Context?.Resources?.DisplayMetrics;
            if (m == null || m.WidthPixels <= 0 || m.HeightPixels <= 0)
                return null;
            return Tuple.Create(m.WidthPixels, m.HeightPixels, m.Density > 0 ? m.Density : 1f);
        }

        double WorldSize => 256.0 * Density * Math.Pow(2, camera.Zoom);

        static double MercX(double lon) => (lon + 180) / 360;

        static double MercY(double lat)
        {
            lat = Math.Max(-85.05112878, Math.Min(85.05112878, lat));
            double r = lat * Math.PI / 180;
            return (1 - Math.Log(Math.Tan(r) + 1 / Math.Cos(r)) / Math.PI) / 2;
        }

        public Point ToScreenLocation(LatLng location)
        {
            double world = WorldSize;
            double dx = MercX(location.Longitude) - MercX(camera.Target.Longitude);
            // The nearer copy of the wrapped world.
            if (dx > 0.5) dx -= 1;
            if (dx < -0.5) dx += 1;
            double dy = MercY(location.Latitude) - MercY(camera.Target.Latitude);
            return new Point((int)Math.Round(ScreenWidth / 2.0 + dx * world), (int)Math.Round(ScreenHeight / 2.0 + dy * world));
        }

        public LatLng FromScreenLocation(Point point)
        {
            double world = WorldSize;
            double x = MercX(camera.Target.Longitude) + (point.X - ScreenWidth / 2.0) / world;
            double y = MercY(camera.Target.Latitude) + (point.Y - ScreenHeight / 2.0) / world;
            double lon = x * 360 - 180;
            double n = Math.PI * (1 - 2 * y);
            double lat = Math.Atan(Math.Sinh(n)) * 180 / Math.PI;
            return new LatLng(lat, lon);
        }

        public VisibleRegion VisibleRegion
        {
            get
            {
                var farRight = FromScreenLocation(new Point(ScreenWidth, 0));
                var nearLeft = FromScreenLocation(new Point(0, ScreenHeight));
                // Only the bounds are filled in; Google's VisibleRegion also carries the four
                // corner points.
                return new VisibleRegion(new LatLngBounds(nearLeft, farRight));
            }
        }
    }

    public sealed partial class CameraUpdate : Java.Lang.Object
    {
        readonly Func<CameraPosition, CameraPosition> apply;

        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            this.apply = apply;
        }

        internal CameraPosition Apply(CameraPosition current) => apply(current);
    }

    public sealed partial class CameraUpdateFactory : Java.Lang.Object
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(c => cameraPosition);
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom));
    }
}
