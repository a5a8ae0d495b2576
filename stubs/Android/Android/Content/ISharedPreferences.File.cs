// Stand-in for Android's SharedPreferencesImpl: one XML file per name in the device's data folder
// (DataDir/shared_prefs/NAME.xml, in Android's own format), typed values, commit/apply and change listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AndroidHost;

namespace Android.Content
{
    public class SharedPreferencesFile : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferencesFile> files = new Dictionary<string, SharedPreferencesFile>();
        static readonly object removed = new object();
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        /// <summary>
        /// Listeners are kept in a plain list, so each stays registered until it is unregistered;
        /// Android holds them only weakly, so there an otherwise unreferenced listener can be
        /// collected and stop being called.
        /// </summary>
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();
        readonly string path;

        public static SharedPreferencesFile Get(string name)
        {
            var path = Path.Combine(Host.DataDir, "shared_prefs", name + ".xml");
            lock (files)
            {
                if (!files.TryGetValue(path, out var file))
                    files[path] = file = new SharedPreferencesFile(path);
                return file;
            }
        }

        SharedPreferencesFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
                return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                switch (e.Name.LocalName)
                {
                    case "string": map[key] = e.Value; break;
                    case "boolean": map[key] = bool.Parse(value); break;
                    case "int": map[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "long": map[key] = long.Parse(value, CultureInfo.InvariantCulture); break;
                    case "float": map[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "set": map[key] = new HashSet<string>(e.Elements().Select(s => s.Value)); break;
                }
            }
        }

        void Save()
        {
            var root = new XElement("map");
            foreach (var kv in map)
            {
                var v = kv.Value;
                var name = new XAttribute("name", kv.Key);
                if (v is string s) root.Add(new XElement("string", name, s));
                else if (v is ICollection<string> set) root.Add(new XElement("set", name, set.Select(x => new XElement("string", x))));
                else
                {
                    var type = v is bool ? "boolean" : v is int ? "int" : v is long ? "long" : "float";
                    root.Add(new XElement(type, name, new XAttribute("value", Convert.ToString(v, CultureInfo.InvariantCulture).ToLowerInvariant())));
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(root).Save(path);
        }

        T Read<T>(string key, T defValue)
        {
            lock (map)
                return map.TryGetValue(key, out var v) ? (T)v : defValue;
        }

        public bool Contains(string key) { lock (map) return map.ContainsKey(key); }
        public ISharedPreferencesEditor Edit() => new Editor(this);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);

        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            var set = Read<ICollection<string>>(key, null);
            // This returns a copy of the stored set, where Android hands back the set instance it
            // holds and asks callers not to change it.
            return set == null ? defValues : new HashSet<string>(set);
        }

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
                if (!listeners.Contains(listener))
                    listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (listeners)
                listeners.Remove(listener);
        }

        bool Commit(bool clear, Dictionary<string, object> changes)
        {
            var changed = new List<string>();
            lock (map)
            {
                if (clear && map.Count > 0)
                    map.Clear();
                foreach (var kv in changes)
                {
                    if (kv.Value == removed)
                    {
                        if (map.Remove(kv.Key))
                            changed.Add(kv.Key);
                    }
                    else if (!map.TryGetValue(kv.Key, out var old) || !Equals(old, kv.Value))
                    {
                        map[kv.Key] = kv.Value;
                        changed.Add(kv.Key);
                    }
                }
                Save();
            }
            ISharedPreferencesOnSharedPreferenceChangeListener[] copy;
            lock (listeners)
                copy = listeners.ToArray();
            // Listeners run here on the committing thread; Android posts these calls to the main
            // thread when the commit is made on another thread.
            foreach (var key in changed)
                foreach (var l in copy)
                    l.OnSharedPreferenceChanged(this, key);
            return true;
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferencesFile file;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferencesFile file) { this.file = file; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value ?? removed;
                return this;
            }

            public bool Commit()
            {
                var result = file.Commit(clear, new Dictionary<string, object>(changes));
                changes.Clear();
                clear = false;
                return result;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new HashSet<string>(values));
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
        }
    }
}
