// Stand-in for Android.Content.Intent and ComponentName of Mono.Android: what to start, with its extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
    }

    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        /// <summary>
        /// ClassName is the .NET full type name here; Mono.Android names the component by the Java
        /// class generated for the type.
        /// </summary>
        public ComponentName(Context pkg, Type cls) { PackageName = pkg?.PackageName; ClassName = cls.FullName; Type = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
        internal Type Type { get; }
        public string FlattenToString() => PackageName + "/" + ClassName;
        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
    }

    public partial class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        Bundle extras;
        readonly List<string> categories = new List<string>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Component = o.Component; Flags = o.Flags; Package = o.Package;
            if (o.extras != null) extras = new Bundle(o.extras);
            categories.AddRange(o.categories);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public string Package { get; set; }
        /// <summary>
        /// An extras bundle that exists but is empty gives null here; Android returns a copy of the
        /// bundle whenever one exists.
        /// </summary>
        public Bundle Extras => extras == null || extras.IsEmpty ? null : new Bundle(extras);
        internal Bundle ExtrasBundle => extras ?? (extras = new Bundle());
        internal IEnumerable<KeyValuePair<string, object>> ExtraValues => extras?.Values ?? Enumerable.Empty<KeyValuePair<string, object>>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>
        /// Categories are kept in a list, so adding one twice keeps both; Android stores them in a
        /// set.
        /// </summary>
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public Intent SetClassName(string packageName, string className) { Component = new ComponentName(packageName, className); return this; }

        public Intent PutExtra(string name, string value) { ExtrasBundle.Values[name] = value; return this; }
        public Intent PutExtra(string name, string[] value) { ExtrasBundle.Values[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { ExtrasBundle.Values[name] = value; return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.ExtrasBundle.Values[ExtraIntent] = target;
            if (title != null)
                chooser.ExtrasBundle.Values[ExtraTitle] = title;
            return chooser;
        }

        /// <summary>The intent as the device prints it: action, data, type, component, extras (nested intents inline).</summary>
        public string Describe()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("action=" + Action);
            if (Data != null) parts.Add("data=" + Data);
            if (Type != null) parts.Add("type=" + Type);
            if (Package != null) parts.Add("package=" + Package);
            if (Component != null) parts.Add("component=" + Component.ClassName);
            if (Flags != 0) parts.Add("flags=" + Flags);
            foreach (var kv in ExtraValues)
                parts.Add("extra " + kv.Key + "=" + (kv.Value is Intent i ? "{" + i.Describe() + "}" : BaseBundle.Show(kv.Value)));
            return string.Join(", ", parts).Replace("\r", "").Replace("\n", "\\n");
        }

        /// <summary>
        /// This text differs from Android's Intent.toString, which uses short keys such as act=,
        /// dat= and cmp= and prints only "(has extras)" in place of the extras.
        /// </summary>
        public override string ToString() => "Intent { " + Describe() + " }";
    }
}
