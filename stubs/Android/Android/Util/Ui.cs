// Stand-in for Android.Util of Mono.Android (UI part): layout attributes, display metrics, sparse arrays.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Android.Util
{
    /// <summary>
    /// Declares no members, unlike Android's AttributeSet and its attribute getters.
    /// </summary>
    public interface IAttributeSet
    {
    }

    /// <summary>The attributes of one element of a layout or preference XML file.</summary>
    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<XAttribute> attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        public XElement Element { get; }

        /// <summary>An attribute by local name, whatever its namespace.</summary>
        public string Get(string name) => attributes.FirstOrDefault(x => x.Name.LocalName == name)?.Value;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Defaults here are fixed nonzero metrics; a new Android DisplayMetrics holds zeros until
        /// it is filled.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public float Xdpi { get; set; } = 420f;
    }

    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> values = new SortedDictionary<int, bool>();

        public int Size() => values.Count;
        public bool Get(int key) => Get(key, false);
        public bool Get(int key, bool valueIfKeyNotFound) => values.TryGetValue(key, out var v) ? v : valueIfKeyNotFound;
        public void Put(int key, bool value) => values[key] = value;
        public void Clear() => values.Clear();
        public int KeyAt(int index) => values.Keys.ElementAt(index);
        public bool ValueAt(int index) => values.Values.ElementAt(index);
    }
}
