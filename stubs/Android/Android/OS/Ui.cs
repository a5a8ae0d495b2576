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

        public int Size() => Values.Count;
        public bool IsEmpty => Values.Count == 0;
        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public ICollection<string> KeySet() => Values.Keys.ToList();
        public void Remove(string key) => Values.Remove(key);
        public void Clear() => Values.Clear();
        public Java.Lang.Object Get(string key) => Values.TryGetValue(key, out var v) ? Java.Lang.Boxing.Box(v) : null;

        public void PutString(string key, string value) => Values[key] = value;
        public void PutInt(string key, int value) => Values[key] = value;
        public void PutLong(string key, long value) => Values[key] = value;
        public void PutDouble(string key, double value) => Values[key] = value;
        public void PutBoolean(string key, bool value) => Values[key] = value;
        public void PutStringArray(string key, string[] value) => Values[key] = value;

        public string GetString(string key) => Values.TryGetValue(key, out var v) ? (v is string s ? s : null) : null;
        public string GetString(string key, string defaultValue) => GetString(key) ?? defaultValue;
        public int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long l ? l : defaultValue;
        public double GetDouble(string key, double defaultValue = 0) => Values.TryGetValue(key, out var v) && v is double d ? d : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public string[] GetStringArray(string key) => Values.TryGetValue(key, out var v) ? v as string[] : null;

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

        public void PutBundle(string key, Bundle value) => Values[key] = value;
        public Bundle GetBundle(string key) => Values.TryGetValue(key, out var v) ? v as Bundle : null;
        public void PutParcelable(string key, IParcelable value) => Values[key] = value;
        public void PutAll(Bundle other) { foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }
    }

    public partial class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();
        public static Looper MainLooper => main;
        public static Looper MyLooper() => Host.IsUiThread ? main : null;
        public static void Prepare() { }
    }

    /// <summary>Posts work to the UI thread's queue (the host has one looper, the main one).</summary>
    public partial class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }

        public bool Post(Action action) { Host.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.PostDelayed(action, delayMillis); return true; }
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

        public static string ExternalStorageState => "mounted";
        public const string MediaMounted = "mounted";
    }
}

namespace Android.OS
{
    /// <summary>The device's vibrator (it has one; nothing moves).</summary>
    public partial class Vibrator : Java.Lang.Object
    {
        internal static readonly Vibrator Instance = new Vibrator();
        public bool HasVibrator => true;
        public void Vibrate(long milliseconds) { }
        public void Cancel() { }
    }
}

namespace Android.Net
{
    /// <summary>A Uri can be an intent extra (Android's Uri is Parcelable).</summary>
    public partial class Uri : Android.OS.IParcelable
    {
    }
}
