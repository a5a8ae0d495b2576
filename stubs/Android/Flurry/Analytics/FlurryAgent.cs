// Stand-in for Flurry.Analytics.FlurryAgent of the Flurry SDK: no data leaves the device; each event is printed.
using Android.Content;

namespace Flurry.Analytics
{
    public static partial class FlurryAgent
    {
        public static void Init(Context context, string apiKey) => AndroidHost.Host.Print("flurry: session started");

        public static void LogEvent(string eventId) => AndroidHost.Host.Print("flurry event: " + eventId);
    }
}
