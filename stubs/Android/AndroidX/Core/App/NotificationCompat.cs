// Stand-in for AndroidX.Core.App.NotificationCompat (Builder) and NotificationManagerCompat of AndroidX Core: builds an
// Android.App.Notification and posts it through the device's NotificationManager.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;

        public partial class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context, string channelId)
            {
                n.ChannelId = channelId;
            }

            public Builder(Context context) : this(context, null)
            {
            }

            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetColor(int argb) { n.Color = argb; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetChannelId(string channelId) { n.ChannelId = channelId; return this; }
            public Builder SetPriority(int priority) { n.Priority = (NotificationPriority)priority; return this; }
            public Builder SetSound(Android.Net.Uri sound) { n.Sound = sound; return this; }
            public Builder SetVibrate(long[] pattern) { n.Vibrate = pattern; return this; }
            public Builder SetDefaults(int defaults) { n.Defaults = (NotificationDefaults)defaults; return this; }
            public Builder SetWhen(long when) { n.When = when; return this; }

            public Notification Build()
            {
                var built = new Notification
                {
                    ChannelId = n.ChannelId, Title = n.Title, Text = n.Text, SmallIcon = n.SmallIcon, Color = n.Color,
                    AutoCancel = n.AutoCancel, ContentIntent = n.ContentIntent, Priority = n.Priority, Sound = n.Sound,
                    Vibrate = n.Vibrate, Defaults = n.Defaults, When = n.When
                };
                return built;
            }
        }
    }

    public sealed partial class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => true;

        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);

        public void Cancel(int id) => NotificationManager.Instance.Cancel(id);
    }
}
