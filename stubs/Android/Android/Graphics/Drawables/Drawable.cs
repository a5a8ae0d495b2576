// Stand-in for Android.Graphics.Drawables (Drawable, BitmapDrawable, ColorDrawable) of Mono.Android: a drawable records
// what it shows (a resource name, a bitmap or a colour); nothing is drawn.
namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        public Drawable()
        {
        }

        /// <summary>A drawable resource by its name (e.g. "fav_24").</summary>
        public Drawable(string resourceName)
        {
            ResourceName = resourceName;
        }

        public string ResourceName { get; set; }
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public int Alpha { get; set; } = 255;

        public override string ToString() => ResourceName ?? GetType().Name;
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) : this(bitmap)
        {
        }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public override string ToString() => ResourceName ?? Bitmap?.ToString() ?? "bitmap";
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
        public override string ToString() => "color " + Color;
    }
}
