// Stand-in for Android.Locations (Location, LocationManager, ILocationListener, Availability) of Mono.Android:
// the device's location fix comes from the `location LAT LON` gesture (AndroidHost.Host.SetLocation), is kept in the
// device's data folder, and registered listeners hear of it on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public partial class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public Location(Location other)
        {
            Provider = other.Provider;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            Time = other.Time;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>Milliseconds since 1970 (UTC).</summary>
        public long Time { get; set; }

        public override string ToString() =>
            "Location[" + Provider + " " + Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture) + "]";
    }

    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static readonly LocationManager Instance = new LocationManager();

        static readonly object gate = new object();
        static Location fix;
        static string fixLoadedFrom;
        static readonly List<ILocationListener> listeners = new List<ILocationListener>();

        LocationManager()
        {
        }

        static string FixFile => Path.Combine(AndroidHost.Host.DataDir, "device-location.txt");

        /// <summary>The device's last fix (null before the first one).</summary>
        internal static Location DeviceFix()
        {
            lock (gate)
            {
                // The fix belongs to the device's data folder (a new folder is a new device).
                if (fixLoadedFrom != FixFile)
                {
                    fixLoadedFrom = FixFile;
                    fix = null;
                    try
                    {
                        var parts = File.Exists(FixFile) ? File.ReadAllText(FixFile).Split(';') : null;
                        if (parts != null && parts.Length == 3)
                            fix = NewFix(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture),
                                long.Parse(parts[2], CultureInfo.InvariantCulture));
                    }
                    catch (Exception) { }
                }
                return fix == null ? null : new Location(fix);
            }
        }

        static Location NewFix(double lat, double lon, long time) =>
            new Location(GpsProvider) { Latitude = lat, Longitude = lon, Time = time };

        /// <summary>A new fix of the device: kept, and told to the registered listeners on the UI thread.</summary>
        internal static void SetDeviceFix(double lat, double lon)
        {
            ILocationListener[] targets;
            lock (gate)
            {
                fixLoadedFrom = FixFile;
                fix = NewFix(lat, lon, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                File.WriteAllText(FixFile, lat.ToString("R", CultureInfo.InvariantCulture) + ";" + lon.ToString("R", CultureInfo.InvariantCulture) + ";" +
                    fix.Time.ToString(CultureInfo.InvariantCulture));
                targets = listeners.ToArray();
            }
            foreach (var l in targets)
                AndroidHost.Host.Post(() => l.OnLocationChanged(DeviceFix()));
        }

        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider;

        public Location GetLastKnownLocation(string provider)
        {
            var last = DeviceFix();
            if (last != null)
                last.Provider = provider;
            return last;
        }

        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (gate)
            {
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
            }
        }
    }
}
