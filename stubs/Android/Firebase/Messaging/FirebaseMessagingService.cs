// Stand-in for Firebase.Messaging (FirebaseMessagingService, RemoteMessage) of Firebase Cloud Messaging:
// AndroidHost.Host.Push delivers a message to the app's messaging service and Host.IssueToken gives it a new
// registration token (Host/Firebase.cs).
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
    }

    public sealed partial class RemoteMessage : Java.Lang.Object
    {
        internal RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }
}
