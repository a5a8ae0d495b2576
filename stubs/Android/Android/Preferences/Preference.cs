// Stand-in for Android.Preferences of Mono.Android (PreferenceFragment and the preference classes): screens built from
// Resources/xml, values persisted in the default shared preferences (a default value when first shown), list
// preferences that open a dialog and persist the choice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.Preferences
{
    public partial class Preference : Java.Lang.Object
    {
        public Preference(Context context) { Context = context; }
        public Preference(Context context, IAttributeSet attrs) : this(context) { Read(attrs as XmlAttributeSet); }

        public Context Context { get; }
        public string Key { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Persistent { get; set; } = true;
        public int Order { get; set; }
        public Intent Intent { get; set; }
        public PreferenceGroup Parent { get; internal set; }
        internal object DefaultValue;

        public IOnPreferenceChangeListener OnPreferenceChangeListener { get; set; }
        public IOnPreferenceClickListener OnPreferenceClickListener { get; set; }

        public event EventHandler<PreferenceChangeEventArgs> PreferenceChange;
        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        public void SetDefaultValue(Java.Lang.Object defaultValue) => DefaultValue = defaultValue;

        public ISharedPreferences SharedPreferences => PreferenceManager.GetDefaultSharedPreferences(Context);

        protected virtual void Read(XmlAttributeSet a)
        {
            if (a == null) return;
            var r = Resources.Instance;
            Key = a.Get("key");
            Title = r.ResolveText(a.Get("title"));
            Summary = r.ResolveText(a.Get("summary"));
            if (a.Get("enabled") == "false") Enabled = false;
            if (a.Get("selectable") == "false") Selectable = false;
            if (a.Get("persistent") == "false") Persistent = false;
            if (int.TryParse(a.Get("order"), out var o)) Order = o;
            if (a.Get("defaultValue") != null) DefaultValue = OnGetDefaultValue(a.Get("defaultValue"));
        }

        internal virtual object OnGetDefaultValue(string text) => Resources.Instance.ResolveText(text);

        internal bool ShouldPersist => Persistent && !string.IsNullOrEmpty(Key);

        /// <summary>Android's first binding: a stored value is read; else the default value is persisted.</summary>
        internal void AttachToHierarchy()
        {
            if (!ShouldPersist || SharedPreferences.Contains(Key)) OnSetInitialValue(true, null);
            else if (DefaultValue != null) OnSetInitialValue(false, DefaultValue);
        }

        internal virtual void OnSetInitialValue(bool restorePersistedValue, object defaultValue) { }

        protected bool PersistString(string value)
        {
            if (!ShouldPersist) return false;
            SharedPreferences.Edit().PutString(Key, value).Commit();
            return true;
        }

        protected string GetPersistedString(string defaultReturnValue) => ShouldPersist ? SharedPreferences.GetString(Key, defaultReturnValue) : defaultReturnValue;

        protected bool PersistBoolean(bool value)
        {
            if (!ShouldPersist) return false;
            SharedPreferences.Edit().PutBoolean(Key, value).Commit();
            return true;
        }

        protected bool GetPersistedBoolean(bool defaultReturnValue) => ShouldPersist ? SharedPreferences.GetBoolean(Key, defaultReturnValue) : defaultReturnValue;

        /// <summary>Asks the change listener and the PreferenceChange handlers whether to take the new value.</summary>
        public bool CallChangeListener(Java.Lang.Object newValue)
        {
            bool ok = OnPreferenceChangeListener?.OnPreferenceChange(this, newValue) ?? true;
            if (PreferenceChange != null)
            {
                var e = new PreferenceChangeEventArgs(true, this, newValue);
                PreferenceChange(this, e);
                ok &= e.Handled;
            }
            return ok;
        }

        protected virtual void OnClick() { }

        /// <summary>A tap: the preference's own action, then its click listener and handlers, then its intent.</summary>
        internal void PerformClick()
        {
            if (!Enabled || !Selectable) return;
            OnClick();
            if (OnPreferenceClickListener != null && OnPreferenceClickListener.OnPreferenceClick(this)) return;
            if (PreferenceClick != null)
            {
                var e = new PreferenceClickEventArgs(true, this);
                PreferenceClick(this, e);
                if (e.Handled) return;
            }
            if (Intent != null) Context.StartActivity(Intent);
        }

        /// <summary>The line shown for the preference on the screen dump.</summary>
        internal virtual string StateText => null;

        public interface IOnPreferenceChangeListener
        {
            bool OnPreferenceChange(Preference preference, Java.Lang.Object newValue);
        }

        public interface IOnPreferenceClickListener
        {
            bool OnPreferenceClick(Preference preference);
        }

        public class PreferenceChangeEventArgs : EventArgs
        {
            public PreferenceChangeEventArgs(bool handled, Preference preference, Java.Lang.Object newValue) { Handled = handled; Preference = preference; NewValue = newValue; }
            public bool Handled { get; set; }
            public Preference Preference { get; }
            public Java.Lang.Object NewValue { get; }
        }

        public class PreferenceClickEventArgs : EventArgs
        {
            public PreferenceClickEventArgs(bool handled, Preference preference) { Handled = handled; Preference = preference; }
            public bool Handled { get; set; }
            public Preference Preference { get; }
        }
    }

    public partial class PreferenceGroup : Preference
    {
        public PreferenceGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal readonly List<Preference> Items = new List<Preference>();

        public bool AddPreference(Preference preference)
        {
            Items.Add(preference);
            preference.Parent = this;
            preference.AttachToHierarchy();
            return true;
        }

        public bool RemovePreference(Preference preference)
        {
            if (preference == null) return false;
            if (Items.Remove(preference)) { preference.Parent = null; return true; }
            return Items.OfType<PreferenceGroup>().Any(g => g.RemovePreference(preference));
        }

        public Preference FindPreference(string key)
        {
            foreach (var p in Items)
            {
                if (p.Key == key) return p;
                if (p is PreferenceGroup g)
                {
                    var found = g.FindPreference(key);
                    if (found != null) return found;
                }
            }
            return null;
        }
    }

    public partial class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class TwoStatePreference : Preference
    {
        public TwoStatePreference(Context context, IAttributeSet attrs) : base(context, attrs) { }

        bool isChecked;
        public bool Checked
        {
            get => isChecked;
            set { isChecked = value; PersistBoolean(value); }
        }

        internal override object OnGetDefaultValue(string text) => text == "true";

        internal override void OnSetInitialValue(bool restore, object defaultValue) =>
            Checked = restore ? GetPersistedBoolean(isChecked) : defaultValue is bool b && b;

        protected override void OnClick()
        {
            var newValue = !Checked;
            if (CallChangeListener(newValue)) Checked = newValue;
        }

        internal override string StateText => Checked ? "[x]" : "[ ]";
    }

    public partial class CheckBoxPreference : TwoStatePreference
    {
        public CheckBoxPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A preference that opens an AlertDialog when tapped; its buttons close it.</summary>
    public abstract partial class DialogPreference : Preference, IDialogInterfaceOnClickListener, IDialogInterfaceOnDismissListener
    {
        protected DialogPreference(Context context) : base(context) { }
        protected DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string DialogTitle { get; set; }
        public string DialogMessage { get; set; }
        public string PositiveButtonText { get; set; }
        public string NegativeButtonText { get; set; }
        public Dialog Dialog { get; private set; }
        int whichButton;

        protected override void Read(XmlAttributeSet a)
        {
            base.Read(a);
            if (a == null) return;
            DialogTitle = Resources.Instance.ResolveText(a.Get("dialogTitle"));
            DialogMessage = Resources.Instance.ResolveText(a.Get("dialogMessage"));
            PositiveButtonText = Resources.Instance.ResolveText(a.Get("positiveButtonText"));
            NegativeButtonText = Resources.Instance.ResolveText(a.Get("negativeButtonText"));
        }

        protected override void OnClick()
        {
            if (Dialog != null && Dialog.IsShowing) return;
            ShowDialog(null);
        }

        protected virtual View OnCreateDialogView() => null;
        protected virtual void OnBindDialogView(View view) { }
        protected virtual void OnPrepareDialogBuilder(AlertDialog.Builder builder) { }
        protected virtual void OnDialogClosed(bool positiveResult) { }

        protected virtual void ShowDialog(Bundle state)
        {
            whichButton = DialogInterface.ButtonNegative;
            var builder = new AlertDialog.Builder(Context)
                .SetTitle(DialogTitle ?? Title)
                .SetPositiveButton(PositiveButtonText ?? "OK", this)
                .SetNegativeButton(NegativeButtonText ?? "Cancel", this);
            var content = OnCreateDialogView();
            if (content != null)
            {
                OnBindDialogView(content);
                builder.SetView(content);
            }
            else
                builder.SetMessage(DialogMessage);
            OnPrepareDialogBuilder(builder);
            var dialog = builder.Create();
            Dialog = dialog;
            dialog.SetOnDismissListener(this);
            dialog.Show();
        }

        public virtual void OnClick(IDialogInterface dialog, int which) => whichButton = which;

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            Dialog = null;
            OnDialogClosed(whichButton == DialogInterface.ButtonPositive);
        }
    }

    public partial class ListPreference : DialogPreference
    {
        public ListPreference(Context context) : base(context) { }
        public ListPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string[] entries, entryValues;
        string value;
        int clickedIndex = -1;

        protected override void Read(XmlAttributeSet a)
        {
            base.Read(a);
            if (a == null) return;
            var e = a.Get("entries");
            if (e != null) entries = Resources.Instance.GetStringArray(Resources.IdOfReference(e));
            var v = a.Get("entryValues");
            if (v != null) entryValues = Resources.Instance.GetStringArray(Resources.IdOfReference(v));
        }

        public string Value
        {
            get => value;
            set { this.value = value; PersistString(value); }
        }

        public void SetEntries(string[] entries) => this.entries = entries;
        public void SetEntryValues(string[] entryValues) => this.entryValues = entryValues;
        public void SetValueIndex(int index) { if (entryValues != null) Value = entryValues[index]; }
        public int FindIndexOfValue(string v) => entryValues == null || v == null ? -1 : Array.IndexOf(entryValues, v);

        internal override void OnSetInitialValue(bool restore, object defaultValue) =>
            Value = restore ? GetPersistedString(value) : defaultValue as string;

        protected override void OnPrepareDialogBuilder(AlertDialog.Builder builder)
        {
            base.OnPrepareDialogBuilder(builder);
            if (entries == null || entryValues == null)
                throw new Java.Lang.IllegalStateException("ListPreference requires an entries array and an entryValues array.");
            clickedIndex = FindIndexOfValue(value);
            builder.SetSingleChoiceItems(entries, clickedIndex, (s, e) =>
            {
                clickedIndex = e.Which;
                OnClick((IDialogInterface)s, DialogInterface.ButtonPositive);
                ((IDialogInterface)s).Dismiss();
            });
            builder.SetPositiveButton((string)null, (EventHandler<DialogClickEventArgs>)null);
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            base.OnDialogClosed(positiveResult);
            if (positiveResult && clickedIndex >= 0 && entryValues != null)
            {
                var v = entryValues[clickedIndex];
                if (CallChangeListener(v)) Value = v;
            }
        }
    }

    public partial class MultiSelectListPreference : DialogPreference
    {
        public MultiSelectListPreference(Context context) : base(context) { }
        public MultiSelectListPreference(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string[] entries, entryValues;
        HashSet<string> values = new HashSet<string>();
        HashSet<string> newValues;
        bool changed;

        protected override void Read(XmlAttributeSet a)
        {
            base.Read(a);
            if (a == null) return;
            var e = a.Get("entries");
            if (e != null) entries = Resources.Instance.GetStringArray(Resources.IdOfReference(e));
            var v = a.Get("entryValues");
            if (v != null) entryValues = Resources.Instance.GetStringArray(Resources.IdOfReference(v));
        }

        public string[] GetEntries() => entries;
        public string[] GetEntryValues() => entryValues;

        public ICollection<string> Values
        {
            get => values.ToList();
            set
            {
                values = new HashSet<string>(value ?? Enumerable.Empty<string>());
                if (ShouldPersist) SharedPreferences.Edit().PutStringSet(Key, values.ToList()).Commit();
            }
        }

        internal override object OnGetDefaultValue(string text)
        {
            var id = Resources.IdOfReference(text);
            return id != 0 ? Resources.Instance.GetStringArray(id) : new string[0];
        }

        internal override void OnSetInitialValue(bool restore, object defaultValue)
        {
            if (restore) values = new HashSet<string>(ShouldPersist ? SharedPreferences.GetStringSet(Key, values.ToList()) ?? new List<string>() : values.ToList());
            else Values = (defaultValue as IEnumerable<string>)?.ToList() ?? new List<string>();
        }

        protected override void OnPrepareDialogBuilder(AlertDialog.Builder builder)
        {
            base.OnPrepareDialogBuilder(builder);
            if (entries == null || entryValues == null)
                throw new Java.Lang.IllegalStateException("MultiSelectListPreference requires an entries array and an entryValues array.");
            newValues = new HashSet<string>(values);
            changed = false;
            var checkedItems = entryValues.Select(v => values.Contains(v)).ToArray();
            builder.SetMultiChoiceItems(entries, checkedItems, (s, e) =>
            {
                changed |= e.IsChecked ? newValues.Add(entryValues[e.Which]) : newValues.Remove(entryValues[e.Which]);
            });
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            base.OnDialogClosed(positiveResult);
            if (positiveResult && changed && newValues != null)
            {
                var set = new Android.Runtime.JavaSet<string>(newValues);
                if (CallChangeListener(set)) Values = newValues.ToList();
            }
            changed = false;
        }
    }

    public partial class PreferenceFragment : Fragment
    {
        public PreferenceScreen PreferenceScreen { get; set; }

        public Preference FindPreference(string key) => PreferenceScreen?.FindPreference(key);

        /// <summary>Builds the screen from Resources/xml (adding to the current screen, as Android does).</summary>
        public void AddPreferencesFromResource(int preferencesResId)
        {
            var doc = Resources.LoadXml(preferencesResId);
            var ctx = (Context)Activity ?? Android.App.Application.Context;
            var screen = PreferenceScreen;
            if (screen == null)
            {
                screen = new PreferenceScreen(ctx, new XmlAttributeSet(doc.Root));
                PreferenceScreen = screen;
            }
            AddChildren(ctx, doc.Root, screen);
        }

        static void AddChildren(Context ctx, XElement parent, PreferenceGroup group)
        {
            foreach (var e in parent.Elements())
            {
                if (e.Name.LocalName == "intent")
                {
                    var a = new XmlAttributeSet(e);
                    var intent = new Intent(a.Get("action"));
                    if (a.Get("data") != null) intent.SetData(Android.Net.Uri.Parse(a.Get("data")));
                    if (a.Get("targetClass") != null) intent.SetClassName(a.Get("targetPackage") ?? ctx.PackageName, a.Get("targetClass"));
                    group.Intent = intent;
                    continue;
                }
                var p = Create(ctx, e);
                if (p == null) continue;
                foreach (var i in e.Elements().Where(x => x.Name.LocalName == "intent"))
                {
                    var a = new XmlAttributeSet(i);
                    var intent = new Intent(a.Get("action"));
                    if (a.Get("data") != null) intent.SetData(Android.Net.Uri.Parse(a.Get("data")));
                    if (a.Get("targetClass") != null) intent.SetClassName(a.Get("targetPackage") ?? ctx.PackageName, a.Get("targetClass"));
                    p.Intent = intent;
                }
                group.AddPreference(p);
                if (p is PreferenceGroup g)
                    AddChildren(ctx, e, g);
            }
        }

        static Preference Create(Context ctx, XElement e)
        {
            var type = ResolvePreferenceType(e.Name.LocalName);
            if (type == null) throw new InflateException("Error inflating class " + e.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            try
            {
                return (Preference)ctor.Invoke(new object[] { ctx, new XmlAttributeSet(e) });
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Error inflating class " + e.Name.LocalName + ": " + ex.InnerException?.Message);
            }
        }

        static Type ResolvePreferenceType(string name)
        {
            if (!name.Contains("."))
                return typeof(Preference).Assembly.GetType("Android.Preferences." + name);
            var key = name.ToLowerInvariant();
            Type best = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => typeof(Preference).IsAssignableFrom(t) && t.FullName != null))
                {
                    var full = t.FullName.Replace('+', '.').ToLowerInvariant();
                    if (full == key) return t;
                    if (best == null && key.EndsWith("." + t.Name.ToLowerInvariant())) best = t;
                }
            }
            return best;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) =>
            new PreferenceListView(inflater.Context, this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent) };
    }

    /// <summary>The view of a preference fragment: its screen's preferences as rows (for the screen dump).</summary>
    internal sealed class PreferenceListView : ListView
    {
        public PreferenceListView(Context context, PreferenceFragment fragment) : base(context) { Fragment = fragment; }
        public PreferenceFragment Fragment { get; }
    }
}
