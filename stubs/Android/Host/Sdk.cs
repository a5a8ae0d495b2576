// Part of the stand-in Android host: the SDK stand-ins' hooks (system services, screen-dump parts, info-window taps),
// the device's location fix, opening the last notification, and the screen-dump parts of the HUD and notifications.
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Locations;

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>`location LAT LON`: the device's new fix; registered location listeners hear of it on the UI thread.</summary>
        public static void SetLocation(double lat, double lon) => LocationManager.SetDeviceFix(lat, lon);

        /// <summary>`notification`: opens the last posted notification still shown (its content intent starts; an
        /// auto-cancel notification goes away).</summary>
        public static void OpenLastNotification()
        {
            KeyValuePair<int, Notification> last;
            var manager = NotificationManager.Instance;
            lock (manager.Active)
            {
                if (manager.Active.Count == 0)
                {
                    Print("no notification to open");
                    return;
                }
                last = manager.Active[manager.Active.Count - 1];
                if (last.Value.AutoCancel)
                    manager.Active.RemoveAt(manager.Active.Count - 1);
            }
            Print("notification opened: id " + last.Key + ", \"" + last.Value.Title + "\"");
            try
            {
                last.Value.ContentIntent?.Send();
            }
            catch (PendingIntent.CanceledException e)
            {
                Print("notification's intent not sent: " + e.Message);
            }
        }

        static bool sdkHooksAdded;

        /// <summary>Registers the SDK stand-ins with the host (once, when this assembly loads): their system services,
        /// their parts of the screen dump (map, progress HUD, notifications) and taps inside a map's info window.</summary>
        internal static void AddSdkHooks()
        {
            lock (ScreenParts)
            {
                if (sdkHooksAdded)
                    return;
                sdkHooksAdded = true;
                SystemServices["location"] = c => LocationManager.Instance;
                SystemServices["notification"] = c => NotificationManager.Instance;
                SystemServices["connectivity"] = c => Android.Net.ConnectivityManager.Instance;
                ScreenParts.Add(MapScreen);
                ScreenParts.Add(HudScreen);
                ScreenParts.Add(NotificationsScreen);
                TapHooks.Add((idName, row) => row == null && IdByName(idName) is int id && id != 0 && TapInfoWindow(id));
            }
        }

        static string HudScreen()
        {
            var hud = AndroidHUD.AndHUD.Shared;
            return hud.IsShowing ? "progress HUD: \"" + hud.CurrentStatus + "\"" : null;
        }

        static string NotificationsScreen()
        {
            var manager = NotificationManager.Instance;
            lock (manager.Active)
            {
                if (manager.Active.Count == 0)
                    return null;
                var sb = new StringBuilder("notifications:");
                foreach (var kv in manager.Active)
                    sb.Append(System.Environment.NewLine + "  id " + kv.Key + " [" + kv.Value.ChannelId + "] \"" + kv.Value.Title + "\": \"" + kv.Value.Text + "\"");
                return sb.ToString();
            }
        }
    }
}

namespace Android.Runtime
{
    static class SdkModuleInit
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => AndroidHost.Host.AddSdkHooks();
    }
}
