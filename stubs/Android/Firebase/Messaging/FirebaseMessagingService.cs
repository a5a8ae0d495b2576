// Stand-in for Firebase.Messaging (FirebaseMessagingService, RemoteMessage, FirebaseMessaging) of Firebase Cloud
// Messaging: AndroidHost.Host.Push delivers a message to the app's messaging service and Host.IssueToken gives it a
// new registration token (Host/Firebase.cs).
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public partial class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService()
        {
        }

        internal void AttachTo(Android.Content.Context context)
        {
            BaseContext = context;
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnDeletedMessages()
        {
        }
    }

    public sealed partial class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data, string from, string messageId)
        {
            Data = data;
            From = from;
            MessageId = messageId;
        }

        public IDictionary<string, string> Data { get; }
        public string From { get; }
        public string MessageId { get; }
        public long SentTime { get; } = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public partial class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        FirebaseMessaging()
        {
        }

        public bool AutoInitEnabled { get; set; } = true;

        /// <summary>The device's current registration token (null before one is issued).</summary>
        internal string CurrentToken => AndroidHost.Host.PushToken;
    }
}
