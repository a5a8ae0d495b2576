using System;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Firebase.Iid;
using OzQuake;

namespace ozquake.services
{
    class FcmHelper
    {
        static readonly string TAG = "HomeView";
        /// <summary>
        /// NotificationHelper posts to ids built from this prefix plus a sound suffix.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";

        /// <summary>
        /// Common code to get the intent extras
        /// </summary>
        /// <param name="activity">Activity</param>
        internal static void GetIntentExtras(Activity activity)
        {
            // get the extras if any
            try
            {
                // Extras are null when the activity was not opened from a notification.
                if (activity.Intent.Extras != null)
                {
                    foreach (var key in activity.Intent.Extras.KeySet())
                    {
                        // Bundle.GetString returns null for values that are not strings. Logging
                        // is debug-only.
                        var value = activity.Intent.Extras.GetString(key);
                        Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                    }

                    // this is a notification click and includes some extra data like alert, sound and custom values
                    string alert = activity.Intent?.Extras?.Get("alert")?.ToString();
                    string sound = activity.Intent?.Extras?.Get("sound")?.ToString();
                    string custom = activity.Intent?.Extras?.Get("custom")?.ToString();
                }
            }
            catch (Exception ex) {  } // ignore
        }

        /// <summary>
        /// Checks for existance of Google Play Services.
        /// </summary>
        internal static bool IsPlayServicesAvailable(Activity activity)
        {
            try
            {
                int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activity);
                // Any result other than Success, or any exception, returns false. The error string
                // is built only for errors the user can resolve.
                if (resultCode != ConnectionResult.Success)
                {
                    if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                        GoogleApiAvailability.Instance.GetErrorString(resultCode);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Every app that uses FCM has to create a notification channel first
        /// </summary>
        internal static async System.Threading.Tasks.Task CreateNotificationChannel(Activity activity)
        {
            // Every exception is swallowed. The method contains no await, so it runs
            // synchronously.
            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // Create channel to show FCM notifications.
                    NotificationChannel channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
                    { Description = "Firebase Cloud Messages appear in this channel" };

                    var notificationManager = activity.GetSystemService(Context.NotificationService) as NotificationManager;

                    // The token can be null before the first one has been issued; it is only
                    // logged here.
                    var googleAppId = FirebaseInstanceId.Instance.Token;
                    Android.Util.Log.Debug(FcmHelper.TAG, "google app id: " + googleAppId);
                    Console.WriteLine("google app id: " + googleAppId);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
