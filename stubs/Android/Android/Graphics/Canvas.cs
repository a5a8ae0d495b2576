// Stand-in for Android.Graphics.Canvas and Paint of Mono.Android: they keep their settings and draw nothing (no renderer).
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
    }

    public partial class Paint : Java.Lang.Object
    {
        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            readonly string name;
            Style(string name) { this.name = name; }
            public override string ToString() => name;
        }

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; set; }
        public Color Color { get; set; } = Color.Black;
        public float TextSize { get; set; } = 12;
        public float StrokeWidth { get; set; }
        internal Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => CurrentStyle = style;

        /// <summary>Bounds of the text estimated from the text size (no font is loaded): baseline at 0, cap height above it.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            int width = (int)Math.Ceiling((end - start) * TextSize * 0.55f);
            int height = (int)Math.Ceiling(TextSize * 0.72f);
            bounds.Set(0, -height, width, 0);
        }
    }

    public partial class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            if (bitmap != null && !bitmap.IsMutable)
                throw new InvalidOperationException("Immutable bitmap passed to Canvas constructor");
            Bitmap = bitmap;
        }

        internal Bitmap Bitmap { get; }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }
    }
}
