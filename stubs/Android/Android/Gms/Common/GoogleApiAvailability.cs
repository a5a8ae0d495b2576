// Stand-in for Android.Gms.Common (GoogleApiAvailability, ConnectionResult) of Google Play services: the services are
// installed and up to date on the device.
using Android.Content;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        GoogleApiAvailability()
        {
        }

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        /// <summary>Missing, outdated or disabled services (codes 1-3) are errors the user can resolve.</summary>
        public bool IsUserResolvableError(int errorCode) => errorCode >= 1 && errorCode <= 3;

        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}
