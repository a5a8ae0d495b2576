// Stand-in for Android.Gms.Maps.Model.LatLng, LatLngBounds and VisibleRegion of Google Play services (maps).
using System;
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

        /// <summary>
        /// Settable here, and a value set later is neither clamped nor wrapped; Google's
        /// coordinates are read-only.
        /// </summary>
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
            // No check here; Google's throws when the southwest latitude is above the northeast
            // one.
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
    }

    public partial class VisibleRegion : Java.Lang.Object
    {
        internal VisibleRegion(LatLngBounds latLngBounds)
        {
            LatLngBounds = latLngBounds;
        }

        public LatLngBounds LatLngBounds { get; }
    }
}
