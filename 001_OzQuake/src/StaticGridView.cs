/*
 * Grid view that measures itself at the full height of its content, so every row is laid out
 * instead of being scrolled.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace OzQuake
{
    public class StaticGridView : GridView
    {
        public StaticGridView(Context context) : base(context)
        {
        }

        public StaticGridView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public StaticGridView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Measuring with an AtMost height spec and a large bound makes the grid report the height
        /// of all its rows; that height is then written into its layout params.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // HACK! TAKE THAT ANDROID!
            base.OnMeasure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(16777215, MeasureSpecMode.AtMost));

            // Set the height based on the measured height
            LayoutParameters.Height = MeasuredHeight;
        }
    }
}
