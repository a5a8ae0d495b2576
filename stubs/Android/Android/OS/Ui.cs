// Stand-in for Android.OS of Mono.Android (UI part): Bundle, Handler and Looper on the host's UI thread, binder tokens, storage.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public partial class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public bool IsEmpty => Values.Count == 0;
        public ICollection<string> KeySet() => Values.Keys.ToList();
        public Java.Lang.Object Get(string key) => Values.TryGetValue(key, out var v) ? Java.Lang.Boxing.Box(v) : null;

        public string GetString(string key) => Values.TryGetValue(key, out var v) ? (v is string s ? s : null) : null;
        public bool GetBoolean(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        internal static string Show(object v) => v is string[] a ? "[" + string.Join(", ", a) + "]" : v?.ToString();

        public override string ToString() => "Bundle[{" + string.Join(", ", Values.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}]";
    }

    public partial class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }

        public Bundle(Bundle other)
        {
            if (other != null)
                foreach (var kv in other.Values)
                    Values[kv.Key] = kv.Value;
        }
    }

    public partial class Environment : Java.Lang.Object
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var dir = System.IO.Path.Combine(Host.DataDir, "external");
                System.IO.Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }
    }
}

namespace Android.OS
{
    /// <summary>The device's vibrator (it has one; nothing moves).</summary>
    public partial class Vibrator : Java.Lang.Object
    {
        internal static readonly Vibrator Instance = new Vibrator();
        public bool HasVibrator => true;
    }
}

namespace Android.Net
{
    /// <summary>A Uri can be an intent extra (Android's Uri is Parcelable).</summary>
    public partial class Uri : Android.OS.IParcelable
    {
    }
}
