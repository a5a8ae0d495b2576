// Stand-in for Android.Gms.Maps.Model.LatLng, LatLngBounds and VisibleRegion of Google Play services (maps).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    public partial class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // As Google's: latitude clamped to [-90, 90], longitude wrapped to [-180, 180).
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            Longitude = (longitude >= -180 && longitude < 180) ? longitude : ((longitude - 180) % 360 + 360) % 360 - 180;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override bool Equals(object obj) => obj is LatLng o && o.Latitude == Latitude && o.Longitude == Longitude;
        public override int GetHashCode() => Latitude.GetHashCode() ^ (Longitude.GetHashCode() * 31);
        public override string ToString() =>
            "lat/lng: (" + Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture) + ")";
    }

    public partial class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }

        public LatLng Center
        {
            get
            {
                double west = Southwest.Longitude, east = Northeast.Longitude;
                if (east < west)
                    east += 360;
                return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (west + east) / 2);
            }
        }

        public bool Contains(LatLng point)
        {
            if (point.Latitude < Southwest.Latitude || point.Latitude > Northeast.Latitude)
                return false;
            double west = Southwest.Longitude, east = Northeast.Longitude, lon = point.Longitude;
            return west <= east ? lon >= west && lon <= east : lon >= west || lon <= east;
        }

        public static Builder InvokeBuilder() => new Builder();

        public partial class Builder : Java.Lang.Object
        {
            readonly List<LatLng> points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (points.Count == 0)
                    throw new InvalidOperationException("no included points");
                double s = 90, n = -90, w = 180, e = -180;
                foreach (var p in points)
                {
                    s = Math.Min(s, p.Latitude);
                    n = Math.Max(n, p.Latitude);
                    w = Math.Min(w, p.Longitude);
                    e = Math.Max(e, p.Longitude);
                }
                return new LatLngBounds(new LatLng(s, w), new LatLng(n, e));
            }
        }

        public override string ToString() => "LatLngBounds{southwest=" + Southwest + ", northeast=" + Northeast + "}";
    }

    public partial class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLng nearLeft, LatLng nearRight, LatLng farLeft, LatLng farRight, LatLngBounds latLngBounds)
        {
            NearLeft = nearLeft;
            NearRight = nearRight;
            FarLeft = farLeft;
            FarRight = farRight;
            LatLngBounds = latLngBounds;
        }

        public LatLng NearLeft { get; }
        public LatLng NearRight { get; }
        public LatLng FarLeft { get; }
        public LatLng FarRight { get; }
        public LatLngBounds LatLngBounds { get; }
    }
}
