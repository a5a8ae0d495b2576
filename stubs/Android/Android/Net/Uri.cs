// Stand-in for Android.Net.Uri and ConnectivityManager/NetworkInfo of Mono.Android. The device is online: its network
// is the stand-in service.
using System;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        readonly string text;

        protected Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
                throw new ArgumentNullException(nameof(uriString));
            return new Uri(uriString);
        }

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                int slash = text.IndexOf('/');
                return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            }
        }

        public override string ToString() => text;
        public override bool Equals(object obj) => obj is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected => true;
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        ConnectivityManager()
        {
        }

        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }
}
