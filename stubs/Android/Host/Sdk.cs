// Part of the stand-in Android host: the SDK system services (location, notifications, connectivity), the device's
// location fix, opening the last notification, and the screen-dump parts of the progress HUD, ads and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Gms.Ads;
using Android.Locations;
using Android.Views;
using Android.Widget;

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>Context.GetSystemService for the services of H4's areas ("location", "notification", "connectivity").</summary>
        public static object SdkService(string name)
        {
            switch (name)
            {
                case "location": return LocationManager.Instance;
                case "notification": return NotificationManager.Instance;
                case "connectivity": return Android.Net.ConnectivityManager.Instance;
                default: return null;
            }
        }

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

        static bool sdkPartsAdded;

        /// <summary>Adds the map, progress HUD, ads and notification parts to the screen dump (once).</summary>
        internal static void AddSdkScreenParts()
        {
            lock (ScreenParts)
            {
                if (sdkPartsAdded)
                    return;
                sdkPartsAdded = true;
                ScreenParts.Add(MapScreen);
                ScreenParts.Add(HudScreen);
                ScreenParts.Add(AdsScreen);
                ScreenParts.Add(NotificationsScreen);
            }
        }

        static string HudScreen()
        {
            var hud = AndroidHUD.AndHUD.Shared;
            return hud.IsShowing ? "progress HUD: \"" + hud.CurrentStatus + "\"" : null;
        }

        static string AdsScreen()
        {
            List<AdView> ads;
            lock (AdView.All)
            {
                AdView.All.RemoveAll(w => !w.TryGetTarget(out _));
                ads = AdView.All.Select(w => w.TryGetTarget(out var a) ? a : null).Where(a => a != null).ToList();
            }
            var shown = RunOnUi(() => ads.Where(a => a.IsLoaded && a.IsShown).Select(a => "ad: " + a.Placeholder).ToList());
            return shown.Count == 0 ? null : string.Join(System.Environment.NewLine, shown);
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

        static string ImageOf(ImageView image) => image.Drawable?.ToString() ?? "(no image)";
    }
}
