using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NavDrawer.Helpers;
using OzQuake;
using com.brilavan.utils;

namespace com.brilavan.utils.helpers
{
    /// <summary>
    /// Displays notifications. Uses legacy and O notification library routines
    /// </summary>
    class NotificationHelper : ContextWrapper
    {
        /// <summary>
        /// Base id for the notification channels. GetChannelId appends a per-sound suffix, so
        /// posted notifications never use this bare value. FcmHelper.CHANNEL_ID holds the same
        /// string.
        /// </summary>
        const string CHANNEL_ID = "my_notification_channel";
        /// <summary>
        /// A fixed id means each new alert replaces the one still shown. It is also the request
        /// code of the PendingIntent.
        /// </summary>
        const int NOTIFICATION_ID = 100;

        NotificationManager _manager;
        /// <summary>
        /// The same pattern is used by the channel (O and later) and by the legacy path, so both
        /// vibrate alike.
        /// </summary>
        readonly long[] _vibratePattern = new long[] { 0, 500 };

        /// <param name="context"></param>
        public NotificationHelper(Context context) : base(context)
        {
        }

        /// <summary>
        /// Notification manager
        /// </summary>
        NotificationManager Manager
        {
            get
            {
                // Fetched once and cached for the life of this helper.
                if (_manager == null)
                    _manager = (NotificationManager)GetSystemService(NotificationService);

                return _manager;
            }
        }

        /// <summary>
        /// Create FCM specific notifications
        /// </summary>
        /// <param name="data">The notification data</param>
        internal void CreateNotification(IDictionary<string, string> data)
        {
            // Create the parent intent and put extra date in it. When the notification is clicked
            // we can check for the notification and read the parent intent to get the extra data
            Intent intent = new Intent(this, typeof(HomeView));
            // If HomeView is already in the task, the activities above it are cleared and it
            // receives this intent instead of a new copy being stacked.
            intent.AddFlags(ActivityFlags.ClearTop);
            // Every FCM data pair becomes a string extra. FcmHelper.GetIntentExtras reads "alert",
            // "sound" and "custom" back out.
            foreach (string key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            string appName = Resources.GetString(Resource.String.app_name);

            string message = string.Empty;
            // Without "alert" nothing is shown; the missing key is reported to App Center.
            if (data.Keys.Contains("alert"))
            {
                message = data["alert"];
            }
            else
            {
                Crashes.TrackError(new Exception("CreateNotification error, missing key: alert"));
                return;
            }

            // OneShot means the pending intent can be sent only once; UpdateCurrent gives a pending one
            // of an earlier alert this alert's extras (made only for an alert that is shown).
            PendingIntent contentIntent = PendingIntent.GetActivity(this, NOTIFICATION_ID, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            string soundValue = string.Empty;
            string customSound = null;
            Android.Net.Uri soundUri = null; // no sound
            if (data.Keys.Contains("sound"))
            {
                soundValue = data["sound"];

                if (!string.IsNullOrEmpty(soundValue))
                {
                    // Strips the extension, so "raw/alert1.mp3" becomes "raw/alert1". The resource
                    // URI needs the name without it.
                    customSound = soundValue.Split('.')[0];

                    // A blank name, or one ending in "nil" or "none", means silent. Nulling
                    // soundValue routes the alert to the "_empty" channel with vibration off.
                    if (string.IsNullOrWhiteSpace(customSound) || customSound.EndsWith("nil", StringComparison.InvariantCultureIgnoreCase) || customSound.EndsWith("none", StringComparison.InvariantCultureIgnoreCase))
                    {
                        soundValue = null;
                        customSound = null;
                    }

                    if (customSound != null)
                    {
                        soundUri = Android.Net.Uri.Parse("android.resource://" + Android.App.Application.Context.PackageName + "/" + customSound);
                        // Any name containing "default" uses the system notification tone instead
                        // of a packaged file.
                        if (customSound.Contains("default"))
                        {
                            soundUri = Android.Media.RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                        }
                    }
                }
            }

            // The id is built from the name without extension, but the display name from the full
            // value, because AlertSoundHelper stores file names with extensions.
            var channelId = GetChannelId(soundValue, customSound);
            var channelName = GetChannelName(soundValue, appName);

            // Create notification channel for android O.
            CreateNotificationChannel(channelId, soundValue, soundUri, channelName, message);

            // The vector icon is used only from Lollipop on.
            int lowerVersionsSmallIcon = Resource.Drawable.icon; // lower Android versions dont support vector graphics in notifications
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                lowerVersionsSmallIcon = Resource.Drawable.logo_small_vector;

            int smallIconColor = ContextCompat.GetColor(this, Resource.Color.notification_icon_color);

            var notification = new NotificationCompat.Builder(this, channelId)
                    .SetSmallIcon(lowerVersionsSmallIcon)
                    .SetColor(smallIconColor)
                    .SetContentTitle(appName)
                    .SetContentText(message)
                    .SetAutoCancel(true)
                    .SetContentIntent(contentIntent)
                    .Build();

            // From O on, sound and vibration come from the channel alone, so the notification's
            // own fields are left unset.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                Manager.Notify(NOTIFICATION_ID, notification);
            else
            {
                // Below O: an empty sound value gives no sound and no vibration. A resolved URI
                // gives that tone plus the shared pattern. Otherwise the system default sound and
                // vibration are used.
                notification.Defaults = NotificationDefaults.Sound | NotificationDefaults.Vibrate;
                if (string.IsNullOrEmpty(soundValue))
                    notification.Defaults = 0;
                else if (soundUri != null)
                {
                    notification.Defaults = NotificationDefaults.Vibrate;
                    notification.Vibrate = (_vibratePattern);
                    notification.Sound = (soundUri);
                }
                NotificationManagerCompat.From(this).Notify(NOTIFICATION_ID, notification);
            }
        }

        /// <summary>
        /// Gets the channel id based on the sound
        /// One channel for each sound type is needed because each channel has only one sound.
        /// Desc: Use the sound value to generate the channel id or no sound if nil.  We need this because a channel only can have 1 sound.
        /// To be specific on what sounds vibrate and what not, we need to have a channel create for each sound variety
        /// </summary>
        /// <param name="soundValue">Sound value</param>
        /// <param name="customSound">Custom sound name</param>
        /// <returns>Id of the channel</returns>
        private string GetChannelId(string soundValue, string customSound)
        {
            // Examples: empty sound gives "my_notification_channel_empty". "raw/alert1" gives
            // "my_notification_channel_alert1". "default" gives "my_notification_channeldefault".
            string channelId = CHANNEL_ID;

            if (string.IsNullOrWhiteSpace(soundValue))
            {
                channelId += "_empty";
            }
            else if (!string.IsNullOrWhiteSpace(customSound))
            {
                // Only a leading "raw/" is tested, but Replace swaps every occurrence.
                if (customSound.StartsWith("raw/"))
                    customSound = customSound.Replace("raw/", "_"); // channel id cannot have a slash or it throws an error
                channelId += customSound.ToLowerInvariant();
            }

            return channelId;
        }

        /// <summary>
        /// Gets the name of the channel
        /// </summary>
        /// <param name="customSound">Custom sound name</param>
        /// <returns>Name of the channel</returns>
        private string GetChannelName(string customSound, string appName)
        {
            // Receives the full sound value, such as "raw/alert1.mp3". That example yields "<app
            // name> - " plus the translated "Siren". An unknown value yields just the app name.
            // Any exception also falls back to the bare app name.
            string channelName = appName;
            try
            {
                string soundName = AlertSoundHelper.AlertSoundByFilename(customSound);

                // fix Android sound selection scrambling multi-word names (VIBRATION becomes Vibration / VibratioN)
                if ("raw/silent.mp3".Equals(customSound, StringComparison.InvariantCultureIgnoreCase))
                {
                    soundName = "Vibration";
                }

                if (soundName != null)
                {
                    // translate, the translation does not work to directly translate the values from the preference array so we are stuck doing this
                    soundName = soundName.Replace("None", Application.Context.GetString(Resource.String.alert_none));
                    soundName = soundName.Replace("Vibration", Application.Context.GetString(Resource.String.alert_vibration));
                    soundName = soundName.Replace("Tri-tone", Application.Context.GetString(Resource.String.alert_trit_one));
                    soundName = soundName.Replace("Siren", Application.Context.GetString(Resource.String.alert_siren));
                    soundName = soundName.Replace("Alert", Application.Context.GetString(Resource.String.alert_alert));
                    soundName = soundName.Replace("Beep", Application.Context.GetString(Resource.String.alert_beep));
                    soundName = soundName.Replace("Emergency", Application.Context.GetString(Resource.String.alert_emergency));
                }

                if (soundName != null)
                {
                    channelName += " - " + soundName;
                }
            }
            catch (Exception)
            {
            }

            return channelName;
        }

        private void CreateNotificationChannel(string channelId, string soundValue, Android.Net.Uri soundUri, string channelName, string desc)
        {
            // Notification channels exist only from O on.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            // build a key based on sound so we can support multiple sounds and vibrations
            NotificationChannel notificationChannel = null;
            try
            {
                // A failed lookup is treated the same as a missing channel.
                notificationChannel = Manager.GetNotificationChannel(channelId);
            }
            catch (Exception ex) { }
            if (notificationChannel == null)
            {
                //create the notification channel - we can only create channels once
                notificationChannel = new NotificationChannel(channelId, channelName, NotificationImportance.Default)
                { Description = desc };
            }
            else
            {
                // Re-registering an existing channel only updates its name and description. Its
                // sound and vibration stay as first created, which is why each tone has its own
                // id.
                notificationChannel.Name = channelName;
                notificationChannel.Importance = NotificationImportance.Default;
                notificationChannel.Description = desc;
            }

            if (string.IsNullOrEmpty(soundValue))
            {
                notificationChannel.EnableVibration(false);
                notificationChannel.SetSound(null, null); // no sound
            }
            else
            {
                notificationChannel.EnableVibration(true);
                notificationChannel.SetVibrationPattern(_vibratePattern);
                if (soundUri != null)
                {
                    AudioAttributes audioAttributes = new AudioAttributes.Builder()
                            .SetContentType(AudioContentType.Sonification)
                            .SetUsage(AudioUsageKind.Notification).Build();

                    notificationChannel.SetSound(soundUri, audioAttributes);
                }
            }
            // Registering an id that already exists updates that channel rather than adding a
            // second one.
            Manager.CreateNotificationChannel(notificationChannel);
        }
    }

    /// <summary>
    /// Index-based methods follow the enumeration order of alertSounds.Keys. Removing "Vibration"
    /// shifts every later index down by one.
    /// </summary>
    public class AlertSoundHelper
    {
        /// <summary>
        /// "None" maps to null, so AlertSoundByFilename(null) returns "None" and
        /// AlertSoundIndexByFilename(null) returns 0.
        /// </summary>
        static readonly Dictionary<string, string> alertSounds = new Dictionary<string, string>()
            {
                { "None", null },
                { "Vibration", "raw/silent.mp3"},
                { "Tri-tone", "raw/sms_received1.wav"},
                { "Siren", "raw/alert1.mp3"},
                { "Alert", "raw/alert2.mp3"},
                { "Emergency", "raw/alert3.mp3"},
                { "Beep", "raw/alert4.mp3"}
            };

        /// <summary>
        /// Indicates if the device can vibrate.  Emulators cannot vibrate.
        /// </summary>
        /// <param name="appContext"></param>
        public static void SetVibration(Context appContext)
        {
            // The static table is shared. "Vibration" is removed only when a Vibrator service
            // exists and reports no hardware; a null service leaves the table unchanged. Nothing
            // in this class adds the entry back.
            var vib = appContext.GetSystemService(Context.Vibrator); // device is null on steam immulators when "new version" is selected.
            if (vib != null && vib as Vibrator is Vibrator && !(vib as Vibrator).HasVibrator)
            {
                alertSounds.Remove("Vibration");
            }
        }

        /// <summary>
        /// All alert sound descriptions.
        /// </summary> 
        public static List<string> AlertSounds
        {
            // Returns a new list on each call, so changes by callers do not reach the table.
            get { return alertSounds.Keys.ToList(); }
        }

        /// <summary>
        /// Returns the filename of the corresponding alerts tone
        /// </summary>
        /// <param name="name">Alert description</param>
        public static string AlertSoundFile(string name)
        {
            string fileName = null;
            // A null or unknown name returns null, the same result as "None".
            if (name != null)
                alertSounds.TryGetValue(name, out fileName);

            return fileName;
        }

        /// <summary>
        /// Returns the name of the alert by it's file name. USed to support alert tone migration.
        /// </summary>
        /// <param name="filename">Filename</param>
        public static string AlertSoundByFilename(string filename)
        {
            var soundName = (string)null;
            // Stored values are lower case, so "RAW/Alert1.MP3" still finds "Siren". If two names
            // shared one file, the first in enumeration order would win.
            if (filename != null)
                filename = filename.ToLowerInvariant();

            if (alertSounds.ContainsValue(filename))
                soundName = alertSounds.FirstOrDefault(x => x.Value == filename).Key;

            return soundName;
        }

        /// <summary>
        /// Returns the index of the alert by its file name
        /// </summary>
        /// <param name="filename">Filename</param>
        public static int AlertSoundIndexByFilename(string filename)
        {
            // An unknown file name gives a null name, and IndexOf then returns -1.
            var name = AlertSoundByFilename(filename);
            return AlertSoundIndex(name);
        }

        /// <summary>
        /// Returns the filename of the corresponding alerts tone
        /// </summary>
        /// <param name="idx">Alert index</param>
        /// <returns></returns>
        public static string AlertSoundFile(int idx)
        {
            // An out-of-range index gives a null name and so a null file, the same as "None".
            var name = AlertSoundByIndex(idx);
            return AlertSoundFile(name);
        }

        /// <summary>
        /// Returns the index of the alert description
        /// </summary>
        /// <param name="name">Alert description</param>
        public static int AlertSoundIndex(string name)
        {
            return AlertSounds.IndexOf(name);
        }

        /// <summary>
        /// Returns the alert description at the index
        /// </summary>
        /// <param name="idx">Alert index</param>
        public static string AlertSoundByIndex(int idx)
        {
            var names = AlertSounds;
            if (idx < 0 || idx >= names.Count)
                return null;

            return names[idx];
        }
    }
}
