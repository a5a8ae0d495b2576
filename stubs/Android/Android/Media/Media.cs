// Stand-in for Android.Media (RingtoneManager, AudioAttributes) of Mono.Android: sounds are named, never played.
namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public enum AudioContentType
    {
        Sonification = 4
    }

    public enum AudioUsageKind
    {
        Notification = 5
    }

    public partial class RingtoneManager : Java.Lang.Object
    {
        /// <summary>The settings entry of the device's default sound of that type.</summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" +
                (type == RingtoneType.Ringtone ? "ringtone" : type == RingtoneType.Alarm ? "alarm_alert" : "notification_sound"));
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
