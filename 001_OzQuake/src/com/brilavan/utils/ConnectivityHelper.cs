/*
 * Reports whether the active network is connected. A missing connectivity service or no active
 * network both read as offline.
 */
using Android.App;
using Android.Content;
using Android.Net;

namespace com.brilavan.utils
{
    public static class ConnectivityHelper
    {
        public static bool IsNetworkConnected()
        {
            var manager = Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            var network = manager?.ActiveNetworkInfo;
            return network != null && network.IsConnected;
        }
    }
}
