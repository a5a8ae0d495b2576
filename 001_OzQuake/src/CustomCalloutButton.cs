/*
 * Implements the two tappable buttons in a map info window: one shares an earthquake, the other
 * toggles whether the user felt it. The map draws info windows as still images, so the adapter's
 * touch handler calls Clicked. Clicked fakes a pressed look by redrawing the window twice. It then
 * acts on Name, using the static quake that CustomInfoWindowAdapter is showing.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using OzQuake.Helpers;

namespace OzQuake
{
    public class CustomCalloutButton : Button
    {
        /// <summary>
        /// Set by the adapter to "Felt" or "Share". Clicked ignores any other value, and
        /// ApplyButtonContent matches saved buttons by this value.
        /// </summary>
        public string Name;
        /// <summary>
        /// Read by the adapter when it redraws: while this is true, the button gets PressedDrawable
        /// as its background.
        /// </summary>
        public bool IsPressed { get; set; } = false;
        public int PressedDrawable { get; set; } = 0;

        public CustomCalloutButton(Context c) : base(c)
        {
        }

        public CustomCalloutButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// This is async void, so the touch handler returns at once. The pressed animation and the
        /// 100 ms pause finish before any sharing starts.
        /// </summary>
        public async void Clicked()
        {
            await ImitateClick();

            await Task.Delay(100);

            switch (Name)
            {
                case "Felt":
                    bool isFelt = SocialHelper.IsQuakeFelt(CustomInfoWindowAdapter.Quake);
                    // The felt-count delta: -1 undoes an earlier "felt it", 1 adds one.
                    int feltDelta = isFelt ? -1 : 1;

                    // A new felt-it is recorded only when Share reports success. Removing one
                    // needs no share.
                    if (feltDelta == 1)
                    {
                        if (await Helpers.ShareHelperAndroid.Share(GetMessageForFeltit(CustomInfoWindowAdapter.Quake), "Share"))
                        {
                            CustomInfoWindowAdapter.MarkAsFelt(feltDelta);
                        }
                    }
                    else
                    {
                        CustomInfoWindowAdapter.MarkAsFelt(feltDelta);
                    }
                    break;
                case "Share":
                    await Helpers.ShareHelperAndroid.Share(GetMessageForShare(CustomInfoWindowAdapter.Quake), "Share");
                    break;

            }
        }

        private async Task ImitateClick()
        {
            // Both ShowInfoWindow calls must run in refresh mode. That way the adapter keeps its
            // saved Views and copies IsPressed from this button instead of rebuilding the window
            // from scratch.
            CustomInfoWindowAdapter.IsRefreshLayout = true;

            IsPressed = true;
            MapWrapperLayout.Marker.ShowInfoWindow();
            await Task.Delay(200);
            IsPressed = false;
            MapWrapperLayout.Marker.ShowInfoWindow();

            CustomInfoWindowAdapter.IsRefreshLayout = false;
        }

        private string GetMessageForFeltit(QuakeInfo quake)
        {
            string lbl_quake = Android.App.Application.Context.Resources.GetString(Resource.String.lbl_quake);
            string lbl_magnitude = Android.App.Application.Context.Resources.GetString(Resource.String.lbl_magnitude);

            // The time uses a 12-hour clock with an AM/PM marker and a literal (UTC) suffix.
            string strInnerMessage = string.Format(lbl_quake + ": {0} at {1}, " + lbl_magnitude + ": {2}", quake.Name, quake.TimeUtc.ToString("dd MMMM yyyy hh:mm tt (UTC)"), quake.Magnitude);
            return string.Format("I just felt this {0}", strInnerMessage) + Environment.NewLine + quake.Link;
        }

        private string GetMessageForShare(QuakeInfo quake)
        {
            string lbl_quake = Android.App.Application.Context.Resources.GetString(Resource.String.lbl_quake);
            string lbl_magnitude = Android.App.Application.Context.Resources.GetString(Resource.String.lbl_magnitude);

            return string.Format(lbl_quake + ": {0} at {1}, " + lbl_magnitude + ": {2}", quake.Name, quake.TimeUtc.ToString("dd MMMM yyyy hh:mm tt (UTC)"), quake.Magnitude) + Environment.NewLine + quake.Link;
        }
    }
}
