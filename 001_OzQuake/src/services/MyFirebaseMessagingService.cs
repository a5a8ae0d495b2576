/*
 * Receives Firebase Cloud Messaging events. Each incoming message's data dictionary goes to a new
 * NotificationHelper, which builds and shows a notification. Each new registration token is stored
 * on HomeView before MyPlace.EnsureMyPlaces runs.
 */
using Android.App;
using com.brilavan.utils.helpers;
using Firebase.Messaging;
using OzQuake;


namespace ozquake.services
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            
            NotificationHelper notificationHelper = new NotificationHelper(this);
            notificationHelper.CreateNotification(message.Data);
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            HomeView.RegistrationId = token;
            // Loading the places once and writing them back registers the new token with them.
            MyPlace.EnsureMyPlaces();

        }
    }
}
