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
            this.text = text ?? "";
        }

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
                throw new ArgumentNullException(nameof(uriString));
            return new Uri(uriString);
        }

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment != null ? "#" + fragment : ""));

        public static readonly Uri Empty = new Uri("");

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                int slash = text.IndexOf('/');
                return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            }
        }

        System.Uri Parsed => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u : null;

        public string Host => Parsed?.Host;
        public string Path => Parsed?.AbsolutePath;
        public string Query => Parsed?.Query.TrimStart('?');

        public string LastPathSegment
        {
            get
            {
                var path = Path;
                if (string.IsNullOrEmpty(path))
                    return null;
                var parts = path.TrimEnd('/').Split('/');
                return parts.Length > 0 ? System.Uri.UnescapeDataString(parts[parts.Length - 1]) : null;
            }
        }

        public string GetQueryParameter(string key)
        {
            var query = Query;
            if (string.IsNullOrEmpty(query))
                return null;
            foreach (var pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                var name = System.Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                if (name == key)
                    return eq < 0 ? "" : System.Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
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
        public bool IsConnectedOrConnecting => true;
        public bool IsAvailable => true;
        public string TypeName => "WIFI";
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
