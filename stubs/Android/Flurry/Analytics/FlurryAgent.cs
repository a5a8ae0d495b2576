// Stand-in for Flurry.Analytics.FlurryAgent of the Flurry SDK: no data leaves the device; each event is printed.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Flurry.Analytics
{
    public static partial class FlurryAgent
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context context, string apiKey)
        {
            IsInitialized = true;
            AndroidHost.Host.Print("flurry: session started");
        }

        public static void LogEvent(string eventId) => AndroidHost.Host.Print("flurry event: " + eventId);

        public static void LogEvent(string eventId, bool timed) => LogEvent(eventId);

        public static void LogEvent(string eventId, IDictionary<string, string> parameters) =>
            AndroidHost.Host.Print("flurry event: " + eventId + (parameters == null || parameters.Count == 0 ? "" :
                " {" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "}"));

        public static void EndTimedEvent(string eventId)
        {
        }

        public static void OnError(string errorId, string message, string errorClass) =>
            AndroidHost.Host.Print("flurry error: " + errorId + ": " + message);
    }
}
