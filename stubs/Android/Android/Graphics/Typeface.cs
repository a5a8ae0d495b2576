// Stand-in for Android.Graphics.Typeface of Mono.Android: a font family and style, recorded (no font is loaded).
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Normal = 0,
    }

    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string family, TypefaceStyle style)
        {
            FamilyName = family;
            Style = style;
        }

        internal string FamilyName { get; }
        public TypefaceStyle Style { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.FamilyName ?? "sans-serif", style);
    }
}
