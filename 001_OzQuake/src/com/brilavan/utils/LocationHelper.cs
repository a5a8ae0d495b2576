using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Locations;
using OzQuake;

namespace com.brilavan.utils
{
    public static class LocationHelper
    {
        static readonly string[] Providers = { LocationManager.GpsProvider, LocationManager.NetworkProvider };

        static LocationManager Manager => Application.Context.GetSystemService(Context.LocationService) as LocationManager;

        public static bool IsLocationEnabled()
        {
            var manager = Manager;
            if (manager == null)
                return false;
            foreach (var provider in Providers)
            {
                if (manager.IsProviderEnabled(provider))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The newest last known fix of the GPS and network providers. Without one, the last fix the
        /// app holds in QuakeInfo is returned, so callers always get a position.
        /// </summary>
        public static LatLng GetCurrentLocation()
        {
            Location best = null;
            var manager = Manager;
            if (manager != null)
            {
                foreach (var provider in Providers)
                {
                    var location = manager.GetLastKnownLocation(provider);
                    if (location != null && (best == null || location.Time > best.Time))
                        best = location;
                }
            }
            if (best == null)
                return new LatLng(QuakeInfo.CurrentLatitude, QuakeInfo.CurrentLongitude);
            return new LatLng(best.Latitude, best.Longitude);
        }
    }
}
