// Stand-in for Android.Media (RingtoneManager, AudioAttributes) of Mono.Android: sounds are named, never played.
namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7
    }

    public enum AudioContentType
    {
        Unknown = 0,
        Speech = 1,
        Music = 2,
        Movie = 3,
        Sonification = 4
    }

    public enum AudioUsageKind
    {
        Unknown = 0,
        Media = 1,
        VoiceCommunication = 2,
        Alarm = 4,
        Notification = 5,
        NotificationRingtone = 6
    }

    public partial class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            switch (type)
            {
                case RingtoneType.Ringtone:
                    return Android.Net.Uri.Parse("content://settings/system/ringtone");
                case RingtoneType.Alarm:
                    return Android.Net.Uri.Parse("content://settings/system/alarm_alert");
                default:
                    return Android.Net.Uri.Parse("content://settings/system/notification_sound");
            }
        }
    }

    public sealed partial class AudioAttributes : Java.Lang.Object
    {
        AudioAttributes(AudioContentType contentType, AudioUsageKind usage)
        {
            ContentType = contentType;
            Usage = usage;
        }

        public AudioContentType ContentType { get; }
        public AudioUsageKind Usage { get; }

        public partial class Builder : Java.Lang.Object
        {
            AudioContentType contentType;
            AudioUsageKind usage;

            public Builder SetContentType(AudioContentType value) { contentType = value; return this; }
            public Builder SetUsage(AudioUsageKind value) { usage = value; return this; }
            public AudioAttributes Build() => new AudioAttributes(contentType, usage);
        }
    }
}
