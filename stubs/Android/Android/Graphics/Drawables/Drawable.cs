// Stand-in for Android.Graphics.Drawables (Drawable, BitmapDrawable) of Mono.Android: a drawable records the bitmap it
// shows; nothing is drawn.
namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override string ToString() => Bitmap?.ToString() ?? "bitmap";
    }
}
