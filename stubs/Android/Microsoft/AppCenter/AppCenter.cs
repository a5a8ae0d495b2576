// Stand-in for Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes of the App Center SDK:
// nothing is sent; started services, events and reported errors are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static partial class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            AndroidHost.Host.Print("appcenter: started " + string.Join(", ", services.Select(s => s.Name)));

        internal static string Show(IDictionary<string, string> properties) =>
            properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public partial class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AndroidHost.Host.Print("appcenter event: " + name + AppCenter.Show(properties));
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
