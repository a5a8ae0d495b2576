// Stand-in for the notification types of Android.App (NotificationManager, NotificationChannel, Notification,
// PendingIntent) of Mono.Android: channels are kept, each posted notification is recorded and printed by the device
// (id, channel, title, text), and opening it (AndroidHost.Host.OpenLastNotification) sends its content intent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Media;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3,
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000,
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        public Android.Net.Uri Sound { get; private set; }
        public AudioAttributes AudioAttributes { get; private set; }
        public long[] VibrationPattern { get; private set; }
        public bool ShouldVibrate { get; private set; }

        public void EnableVibration(bool vibration) => ShouldVibrate = vibration;

        public void SetVibrationPattern(long[] pattern)
        {
            VibrationPattern = pattern;
            ShouldVibrate = pattern != null && pattern.Length > 0;
        }

        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes)
        {
            Sound = sound;
            AudioAttributes = audioAttributes;
        }

        internal NotificationChannel Copy()
        {
            var c = new NotificationChannel(Id, Name, Importance) { Description = Description };
            c.Sound = Sound;
            c.AudioAttributes = AudioAttributes;
            c.VibrationPattern = VibrationPattern;
            c.ShouldVibrate = ShouldVibrate;
            return c;
        }
    }

    public partial class Notification : Java.Lang.Object
    {
        public Notification()
        {
        }

        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int SmallIcon { get; set; }
        public int Color { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public NotificationDefaults Defaults { get; set; }
        public long[] Vibrate { get; set; }
        public Android.Net.Uri Sound { get; set; }
    }

    public sealed partial class PendingIntent : Java.Lang.Object
    {
        static readonly Dictionary<string, PendingIntent> active = new Dictionary<string, PendingIntent>();
        readonly Context context;
        Intent intent;
        string key;
        bool sent;

        PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            this.intent = new Intent(intent);
            RequestCode = requestCode;
            Flags = flags;
        }

        public int RequestCode { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>As on Android, an active pending intent of the same request code and intent (extras aside) is handed
        /// back; only UpdateCurrent gives it the new intent's extras.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The key compares only the request code, action, data, type and component class.
            // Android's Intent.filterEquals also compares categories and the package, so intents
            // that differ only there share one PendingIntent in this stub but not on Android.
            var key = requestCode + " " + intent.Action + " " + intent.Data + " " + intent.Type + " " + intent.Component?.ClassName;
            lock (active)
            {
                if (!active.TryGetValue(key, out var pending))
                    active[key] = pending = new PendingIntent(context, requestCode, intent, flags) { key = key };
                else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
                    pending.intent = new Intent(intent);
                return pending;
            }
        }

        /// <summary>Starts the intent's activity from outside the app's task (a one-shot intent only once: it is then
        /// cancelled).</summary>
        public void Send()
        {
            if (sent && Flags.HasFlag(PendingIntentFlags.OneShot))
                throw new CanceledException();
            sent = true;
            if (Flags.HasFlag(PendingIntentFlags.OneShot))
                lock (active) active.Remove(key);
            var start = new Intent(intent);
            start.AddFlags(ActivityFlags.NewTask);
            AndroidHost.Host.RunOnUi(() => (context.ApplicationContext ?? context).StartActivity(start));
        }

        public partial class CanceledException : Exception
        {
            public CanceledException() : base("PendingIntent was canceled")
            {
            }
        }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        static readonly Dictionary<string, NotificationManager> devices = new Dictionary<string, NotificationManager>();

        /// <summary>The device's notification manager (one per device data folder: channels and shown notifications are
        /// the device's).</summary>
        internal static NotificationManager Instance
        {
            get
            {
                lock (devices)
                {
                    var dir = AndroidHost.Host.DataDir;
                    if (!devices.TryGetValue(dir, out var m))
                        devices[dir] = m = new NotificationManager();
                    return m;
                }
            }
        }

        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        /// <summary>Notifications on show (id, notification), in the order posted.</summary>
        internal readonly List<KeyValuePair<int, Notification>> Active = new List<KeyValuePair<int, Notification>>();

        NotificationManager()
        {
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
                return channelId != null && channels.TryGetValue(channelId, out var c) ? c.Copy() : null;
        }

        /// <summary>A new channel is kept as given; for an existing one only the name, description and a lower importance
        /// change (as Android does).</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
            {
                if (channels.TryGetValue(channel.Id, out var old))
                {
                    old.Name = channel.Name;
                    old.Description = channel.Description;
                    if (channel.Importance < old.Importance)
                        old.Importance = channel.Importance;
                }
                else
                {
                    channels[channel.Id] = channel.Copy();
                    AndroidHost.Host.Print("notification channel created: " + channel.Id + " (" + channel.Name + ")" +
                        (channel.Sound != null ? " sound " + channel.Sound + (Installed(channel.Sound) ? "" : " (not installed)") : " no sound") + (channel.ShouldVibrate ? ", vibrates" : ""));
                }
            }
        }

        /// <summary>False for an android.resource://package/type/name sound that the app's resources do not hold.</summary>
        static bool Installed(Android.Net.Uri sound)
        {
            var parts = sound.ToString().Split('/');
            return sound.Scheme != "android.resource" || parts.Length != 5 || Android.Content.Res.Resources.IdOf(parts[3], parts[4]) != 0;
        }

        public void Notify(int id, Notification notification)
        {
            // From Android O on, a notification without a known channel is not shown.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                lock (channels)
                {
                    if (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId))
                    {
                        AndroidHost.Host.Print("notification not posted (no channel \"" + notification.ChannelId + "\"): id " + id);
                        return;
                    }
                }
            }
            lock (Active)
            {
                Active.RemoveAll(kv => kv.Key == id);
                Active.Add(new KeyValuePair<int, Notification>(id, notification));
            }
            AndroidHost.Host.Print("notification posted: id " + id + ", channel " + notification.ChannelId + ", title \"" + notification.Title +
                "\", text \"" + notification.Text + "\"");
        }
    }
}
