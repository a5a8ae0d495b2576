// Stand-in for Android.Locations (Location, LocationManager, ILocationListener, Criteria, Availability) of Mono.Android:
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
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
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
            Accuracy = other.Accuracy;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        /// <summary>Milliseconds since 1970 (UTC).</summary>
        public long Time { get; set; }
        public float Accuracy { get; set; }
        public bool HasAccuracy => Accuracy > 0;

        /// <summary>Metres on the WGS84 mean sphere.</summary>
        public float DistanceTo(Location dest)
        {
            double r = Math.PI / 180, dLat = (dest.Latitude - Latitude) * r, dLon = (dest.Longitude - Longitude) * r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Latitude * r) * Math.Cos(dest.Latitude * r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return (float)(6371008.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
        }

        public override string ToString() =>
            "Location[" + Provider + " " + Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture) + "]";
    }

    public partial class Criteria : Java.Lang.Object
    {
        public const int AccuracyFine = 1;
        public const int AccuracyCoarse = 2;
        public int Accuracy { get; set; }
        public bool AltitudeRequired { get; set; }
        public bool CostAllowed { get; set; } = true;
    }

    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        internal static readonly LocationManager Instance = new LocationManager();

        static readonly object gate = new object();
        static Location fix;
        static bool fixLoaded;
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
                if (!fixLoaded)
                {
                    fixLoaded = true;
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
            new Location(GpsProvider) { Latitude = lat, Longitude = lon, Time = time, Accuracy = 10 };

        /// <summary>A new fix of the device: kept, and told to the registered listeners on the UI thread.</summary>
        internal static void SetDeviceFix(double lat, double lon)
        {
            ILocationListener[] targets;
            lock (gate)
            {
                fixLoaded = true;
                fix = NewFix(lat, lon, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                File.WriteAllText(FixFile, lat.ToString("R", CultureInfo.InvariantCulture) + ";" + lon.ToString("R", CultureInfo.InvariantCulture) + ";" +
                    fix.Time.ToString(CultureInfo.InvariantCulture));
                targets = listeners.ToArray();
            }
            foreach (var l in targets)
                AndroidHost.Host.Post(() => l.OnLocationChanged(DeviceFix()));
        }

        public IList<string> AllProviders => new List<string> { PassiveProvider, GpsProvider, NetworkProvider };

        public IList<string> GetProviders(bool enabledOnly) => AllProviders;

        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;

        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider || provider == PassiveProvider;

        public bool IsLocationEnabled => true;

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

        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
        {
            var last = DeviceFix();
            if (last != null)
                AndroidHost.Host.Post(() => listener.OnLocationChanged(last));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (gate)
                listeners.Remove(listener);
        }
    }
}
