// Stand-in for Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes of the App Center SDK:
// nothing is sent; started services, events and reported errors are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static partial class AppCenter
    {
        internal static string Show(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public partial class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public partial class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AndroidHost.Host.Print("appcenter error: " + exception.GetType().Name + ": " + exception.Message + AppCenter.Show(properties));
    }
}
