// Stand-in for Android.Graphics.Canvas and Paint of Mono.Android: they keep their settings and draw nothing (no renderer).
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4
    }

    public partial class Paint : Java.Lang.Object
    {
        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style("FILL");
            public static readonly Style Stroke = new Style("STROKE");
            public static readonly Style FillAndStroke = new Style("FILL_AND_STROKE");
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
        public bool AntiAlias { get; set; }
        public Typeface Typeface { get; set; }
        public Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => CurrentStyle = style;
        public Style GetStyle() => CurrentStyle;
        public void SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>Text width estimated from the text size (no font is loaded).</summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;

        /// <summary>Bounds of the text estimated from the text size: baseline at 0, cap height above it.</summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            int width = (int)Math.Ceiling((end - start) * TextSize * 0.55f);
            int height = (int)Math.Ceiling(TextSize * 0.72f);
            bounds.Set(0, -height, width, 0);
        }
    }

    public partial class Canvas : Java.Lang.Object
    {
        public Bitmap Bitmap { get; private set; }

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            if (bitmap != null && !bitmap.IsMutable)
                throw new InvalidOperationException("Immutable bitmap passed to Canvas constructor");
            Bitmap = bitmap;
        }

        public int Width => Bitmap?.Width ?? 0;
        public int Height => Bitmap?.Height ?? 0;

        public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;
        public void DrawText(string text, float x, float y, Paint paint) { }
        public void DrawColor(Color color) { }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawRect(Rect rect, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
        public int Save() => 1;
        public void Restore() { }
        public void Translate(float dx, float dy) { }
    }
}
