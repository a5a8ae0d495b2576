// Stand-in for Firebase.Iid.FirebaseInstanceId of Firebase: the device's instance id and its current push token.
namespace Firebase.Iid
{
    public partial class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        FirebaseInstanceId()
        {
        }

        /// <summary>The current registration token, or null before the first one is issued.</summary>
        public string Token => AndroidHost.Host.PushToken;

        public string Id => AndroidHost.Host.PushInstanceId;
    }
}
