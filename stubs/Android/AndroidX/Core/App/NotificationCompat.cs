// Stand-in for AndroidX.Core.App.NotificationCompat (Builder) and NotificationManagerCompat of AndroidX Core: builds an
// Android.App.Notification and posts it through the device's NotificationManager.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            /// <summary>
            /// The context is not kept; only the channel id goes onto the notification under
            /// construction, while the library's builder holds on to its context.
            /// </summary>
            public Builder(Context context, string channelId)
            {
                n.ChannelId = channelId;
            }

            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetColor(int argb) { n.Color = argb; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }

            public Notification Build() => new Notification
            {
                ChannelId = n.ChannelId, Title = n.Title, Text = n.Text, SmallIcon = n.SmallIcon, Color = n.Color,
                AutoCancel = n.AutoCancel, ContentIntent = n.ContentIntent, Sound = n.Sound
            };
        }
    }

    public sealed partial class NotificationManagerCompat : Java.Lang.Object
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);
    }
}
