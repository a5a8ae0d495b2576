// Stand-in for Android.Content.Res.Resources and Configuration of Mono.Android: the app's values (Resources/values/*.xml),
// resource ids by name (the generated Resource classes), and a fixed screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Util;
using AndroidHost;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2,
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        static readonly DisplayMetrics metrics = new DisplayMetrics();
        static readonly Configuration configuration = new Configuration();

        public DisplayMetrics DisplayMetrics => metrics;
        public Configuration Configuration => configuration;

        // ---- ids <-> names ----
        static Dictionary<int, (string type, string name)> idNames;
        static Dictionary<string, int> nameIds;
        static int assemblyCount;

        static readonly Dictionary<string, string> typeNames = new Dictionary<string, string>
        {
            { "String", "string" }, { "Array", "array" }, { "Id", "id" }, { "Layout", "layout" }, { "Xml", "xml" },
            { "Drawable", "drawable" }, { "Color", "color" }, { "Menu", "menu" }, { "Dimension", "dimen" },
            { "Boolean", "bool" }, { "Integer", "integer" }, { "Style", "style" }, { "Attribute", "attr" },
            { "Animation", "anim" }, { "Mipmap", "mipmap" }, { "Raw", "raw" },
        };

        static void EnsureIds()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (idNames != null && assemblies.Length == assemblyCount)
                return;
            var ids = new Dictionary<int, (string, string)>();
            var names = new Dictionary<string, int>();
            foreach (var asm in assemblies.OrderBy(a => a == typeof(Resources).Assembly ? 1 : 0))
            {
                if (asm.IsDynamic)
                    continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    bool framework = t.FullName == "Android.Resource";
                    foreach (var nested in t.GetNestedTypes())
                    {
                        if (!typeNames.TryGetValue(nested.Name, out var type))
                            continue;
                        foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        {
                            var id = (int)f.GetValue(null);
                            var key = (framework ? "android:" : "") + type + "/" + f.Name;
                            if (!ids.ContainsKey(id))
                                ids[id] = (type, (framework ? "android:" : "") + f.Name);
                            if (!names.ContainsKey(key))
                                names[key] = id;
                        }
                    }
                }
            }
            idNames = ids;
            nameIds = names;
            assemblyCount = assemblies.Length;
        }

        /// <summary>The id of "type/name" (or "android:type/name"), 0 when there is none.</summary>
        internal static int IdOf(string type, string name)
        {
            EnsureIds();
            if (name == null) return 0;
            name = name.Replace('.', '_').Replace('-', '_');
            return nameIds.TryGetValue(type + "/" + name, out var id) ? id : 0;
        }

        internal static bool TryName(int id, out string type, out string name)
        {
            EnsureIds();
            if (idNames.TryGetValue(id, out var v)) { type = v.type; name = v.name; return true; }
            type = name = null;
            return false;
        }

        /// <summary>An id's entry name ("toolbar"), or null.</summary>
        internal static string NameOf(int id) => TryName(id, out _, out var n) ? n : null;

        /// <summary>"@+id/x", "@id/x", "@string/x", "@android:id/x" to an id (0 when unknown).</summary>
        internal static int IdOfReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@') return 0;
            var r = reference.Substring(1).TrimStart('+');
            bool framework = r.StartsWith("android:");
            if (framework) r = r.Substring(8);
            var slash = r.IndexOf('/');
            if (slash < 0) return 0;
            return IdOf((framework ? "android:" : "") + r.Substring(0, slash), r.Substring(slash + 1));
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name.StartsWith("@")) return IdOfReference(name);
            var slash = name.IndexOf('/');
            if (slash >= 0) { defType = name.Substring(0, slash); name = name.Substring(slash + 1); }
            if (defPackage == "android") defType = "android:" + defType;
            return IdOf(defType, name);
        }

        public string GetResourceEntryName(int resid) => TryName(resid, out _, out var n) ? n.Replace("android:", "") : throw new NotFoundException("Resource ID #0x" + resid.ToString("x"));

        // ---- values ----
        static Dictionary<string, XElement> values;
        static string valuesDir;

        static Dictionary<string, XElement> Values
        {
            get
            {
                // Only the unqualified values folder is read, so folders such as values-de or
                // values-land are never used; Android picks among them by the device
                // configuration.
                var dir = Path.Combine(Host.AppDir, "Resources", "values");
                if (values != null && valuesDir == dir)
                    return values;
                var map = new Dictionary<string, XElement>();
                if (Directory.Exists(dir))
                {
                    foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            var type = e.Name.LocalName;
                            if (type == "item") type = (string)e.Attribute("type") ?? "item";
                            if (type == "string-array" || type == "integer-array") type = "array";
                            var name = (string)e.Attribute("name");
                            if (name != null)
                                map[type + "/" + name] = e;
                        }
                    }
                }
                values = map;
                valuesDir = dir;
                return map;
            }
        }

        XElement Value(int id, string type)
        {
            if (!TryName(id, out var t, out var name) || t != type)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is not a " + type);
            if (!Values.TryGetValue(type + "/" + name, out var e))
                throw new NotFoundException("Resource " + type + "/" + name + " has no value");
            return e;
        }

        /// <summary>A resource value or reference as text: "@string/x" is looked up, string escapes are undone.</summary>
        internal string ResolveText(string text)
        {
            if (text == null) return null;
            if (text.StartsWith("@string/") || text.StartsWith("@android:string/"))
            {
                var id = IdOfReference(text);
                return id != 0 ? GetString(id) : text;
            }
            return text;
        }

        internal static string Unescape(string raw)
        {
            raw = raw.Trim();
            if (raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"')
                raw = raw.Substring(1, raw.Length - 2);
            else
                raw = Regex.Replace(raw, @"\s+", " ");
            var sb = new StringBuilder();
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '\\' && i + 1 < raw.Length)
                {
                    char n = raw[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public string GetString(int id) => ResolveText(Unescape(Value(id, "string").Value));

        public string[] GetStringArray(int id) => Value(id, "array").Elements("item").Select(i => ResolveText(Unescape(i.Value))).ToArray();

        public float GetDimension(int id)
        {
            var v = Value(id, "dimen").Value.Trim();
            return DimensionPixels(v);
        }

        /// <summary>
        /// Math.Round rounds halves to even (2.5 gives 2), and a small non-zero size can become 0;
        /// Android rounds halves away from zero (2.5 gives 3) and turns a non-zero size that would
        /// round to 0 into 1 or -1.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        internal static float DimensionPixels(string v)
        {
            var m = Regex.Match(v ?? "", @"^(-?[0-9.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) return 0;
            var n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (m.Groups[2].Value)
            {
                case "dp": case "dip": return n * metrics.Density;
                case "sp": return n * metrics.ScaledDensity;
                case "pt": return n * metrics.Xdpi / 72f;
                case "in": return n * metrics.Xdpi;
                case "mm": return n * metrics.Xdpi / 25.4f;
                default: return n;
            }
        }

        public Android.Graphics.Color GetColor(int id) => ParseColor(Value(id, "color").Value.Trim());

        internal Android.Graphics.Color ParseColor(string text)
        {
            if (text.StartsWith("@color/") || text.StartsWith("@android:color/"))
            {
                var id = IdOfReference(text);
                if (id != 0) return GetColor(id);
                var named = text.Substring(text.IndexOf('/') + 1);
                // A color reference with no known id gives white, transparent or otherwise black
                // by its name alone, where Android resolves the color the reference names.
                return named == "white" ? Android.Graphics.Color.White : named == "transparent" ? new Android.Graphics.Color(0) : Android.Graphics.Color.Black;
            }
            if (text.Length == 4 || text.Length == 5)
                text = "#" + string.Concat(text.Substring(1).Select(c => new string(c, 2)));
            return Android.Graphics.Color.ParseColor(text);
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            // Every drawable id is decoded as a bitmap here; Android also inflates XML drawables
            // such as shapes, selectors and vectors.
            var bitmap = Android.Graphics.BitmapFactory.DecodeResource(this, id);
            var d = new Android.Graphics.Drawables.BitmapDrawable(this, bitmap);
            DrawableNames.AddOrUpdate(d, NameOf(id) ?? "");
            return d;
        }

        /// <summary>The resource names of drawables made by GetDrawable (for the screen dump).</summary>
        internal static readonly ConditionalWeakTable<object, string> DrawableNames =
            new ConditionalWeakTable<object, string>();

        /// <summary>The text of a resource XML file (layout, menu, xml) by its id.</summary>
        internal static XDocument LoadXml(int id)
        {
            if (!TryName(id, out var type, out var name))
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return LoadXml(type, name);
        }

        static readonly Dictionary<string, XDocument> xmlCache = new Dictionary<string, XDocument>();

        internal static XDocument LoadXml(string type, string name)
        {
            // Only the type's unqualified folder is read (layout, never layout-land); Android
            // chooses among qualified folders by the device configuration.
            var path = Path.Combine(Host.AppDir, "Resources", type, name + ".xml");
            lock (xmlCache)
            {
                if (!xmlCache.TryGetValue(path, out var doc))
                {
                    if (!File.Exists(path))
                        throw new NotFoundException("Resource file " + type + "/" + name + ".xml not found");
                    xmlCache[path] = doc = XDocument.Load(path);
                }
                return doc;
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
