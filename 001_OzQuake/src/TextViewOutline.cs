/*
 * Draws outlined text by painting it twice per frame: first filled in the current color, then as a
 * black stroke on top. It then restores MainTextColor for the next draw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace OzQuake
{
    public class TextViewOutline : TextView
    {
        public Color MainTextColor { get; set; }

        public TextViewOutline(Context c) : base(c)
        {
        }

        public TextViewOutline(Context c, IAttributeSet attr) : base(c, attr)
        {
        }

        /// <summary>
        /// Read once at construction. With no HomeView instance it falls back to 2, which gets the
        /// default stroke width.
        /// </summary>
        int ScreenWidth = HomeView.Instance?.Resources.DisplayMetrics.WidthPixels ?? 2;

        float GetStrokeWidth()
        {
            float strokewidth;
                
            // Only a width of exactly 320 pixels gets the thinner 1px stroke; 480 and every other
            // width get 1.5.
            switch (ScreenWidth)
            {
                case 320: strokewidth = 1f;
                    break;
                case 480: strokewidth = 1.5f;
                    break;
                default: strokewidth = 1.5f;
                    break;    
            }

            return strokewidth;
        }

        protected override void OnDraw (Canvas canvas)
        {
            var paint = this.Paint;
            paint.SetStyle(Paint.Style.Fill);
            base.OnDraw(canvas);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = GetStrokeWidth();
            this.SetTextColor(Color.Black);
            base.OnDraw(canvas);
            this.SetTextColor(this.MainTextColor);
        }
    }
}
