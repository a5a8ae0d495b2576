// Stand-in for java.lang.String, Integer, Boolean, Long, Double of Mono.Android: boxed values held in bundles and preferences.
namespace Java.Lang
{
    public sealed class String : Object
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value?.GetHashCode() ?? 0;
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { IntValue = value; }
        public int IntValue { get; }
        public override string ToString() => IntValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Long : Object
    {
        public Long(long value) { LongValue = value; }
        public long LongValue { get; }
        public override string ToString() => LongValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Double : Object
    {
        public Double(double value) { DoubleValue = value; }
        public double DoubleValue { get; }
        /// <summary>
        /// Whole values print without a decimal point here (1.0 gives "1"), while
        /// java.lang.Double.toString gives "1.0".
        /// </summary>
        public override string ToString() => DoubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value) { BooleanValue = value; }
        public bool BooleanValue { get; }
        public override string ToString() => BooleanValue ? "true" : "false";
    }

    /// <summary>Wraps any .NET value as the Java object a Java API would hold.</summary>
    internal static class Boxing
    {
        public static Object Box(object value)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return o;
                case string s: return new String(s);
                case int i: return new Integer(i);
                case long l: return new Long(l);
                case double d: return new Double(d);
                case float f: return new Double(f);
                case bool b: return new Boolean(b);
                default: return new String(value.ToString());
            }
        }
    }
}

namespace Java.Lang
{
    public partial class Object
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        /// <summary>
        /// A float widens to double here and becomes a Java.Lang.Double, while Mono.Android
        /// converts a float to a Java.Lang.Float.
        /// </summary>
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(bool value) => new Boolean(value);
    }
}
