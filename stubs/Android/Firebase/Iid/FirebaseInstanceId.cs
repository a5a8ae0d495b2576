// Stand-in for Firebase.Iid.FirebaseInstanceId of Firebase: the device's instance id and its current push token.
namespace Firebase.Iid
{
    public partial class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        FirebaseInstanceId()
        {
        }

        /// <summary>The current registration token; null before the first one is issued, and asking then starts its
        /// issue (the app's messaging service hears of it in OnNewToken), as Firebase's getToken does.</summary>
        public string Token
        {
            get
            {
                var token = AndroidHost.Host.PushToken;
                if (token == null)
                    AndroidHost.Host.IssueFirstTokenSoon();
                return token;
            }
        }
    }
}
