/*
 * Binds a list of QuakeInfo records to rows. GetView reuses or inflates a quake_item row and fills
 * every field from the record at that position. GetLabelColor turns the magnitude into a color
 * band that both the side label and the outlined magnitude text use. GetTimeDisplay turns the UTC
 * quake time into a local label that is partly relative; both of these are public static. Distance
 * and depth read their unit from the static QuakeInfo.CurrentUnits each time a row is drawn, so a
 * unit change shows on the next redraw.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using com.brilavan.utils;
using QuakeXamarin.Core;

namespace OzQuake
{
    public class ImageAdapter : BaseAdapter
    {
        private readonly Context context;
        /// <summary>
        /// Held by reference and may be null; a null list makes Count report zero rows.
        /// </summary>
        private List<QuakeInfo> _quakes;

        public ImageAdapter(Context c, List<QuakeInfo> quakes)
        {
            context = c;
            _quakes = quakes;
        }

        public override int Count
        {
            get
            {
                return _quakes?.Count ?? 0;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return "";
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Maps an integer magnitude band to a color ramp that runs from green (1) through yellow
        /// (4) to dark red (8). Any other value, such as 0, a negative number or 9, gets black.
        /// </summary>
        public static Color GetLabelColor(int value)
        {
            switch (value)
            {
                case 1:
                    return new Color(44, 199, 132);
                case 2:
                    return new Color(111, 200, 47);
                case 3:
                    return new Color(208, 251, 102);

                case 4:
                    return new Color(249, 242, 100);
                case 5:
                    return new Color(255, 174, 106);
                case 6:
                    return new Color(249, 131, 90);
                case 7:
                    return new Color(207, 68, 51);
                case 8:
                    return new Color(147, 52, 43);                    
                default:
                    return new Color(0, 0, 0);
            }
        }

        /// <summary>
        /// Rows are read straight from _quakes by position, so position must be below Count. A
        /// recycled convertView keeps whatever it last showed, which is why every field, including
        /// icon visibility, is set again on each call.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            View view;
            if (convertView == null)
            {
                view = inflater.Inflate(Resource.Layout.quake_item, parent, false);
            }
            else
            {
                view = convertView;
            }

            // The cast truncates toward zero, so a magnitude of 4.9 falls in band 4 and gets the
            // same color as 4.0.
            view.FindViewById(Resource.Id.labelLand).SetBackgroundColor(GetLabelColor((int)_quakes[position].Magnitude));

			TextView textView = (TextView) view.FindViewById (Resource.Id.txtQuakeName);
            textView.Text = _quakes[position].Name;

            var magnitude = (TextViewOutline)view.FindViewById(Resource.Id.magnitudeLand);
            magnitude.Text = _quakes[position].Magnitude.ToString("F1");
            magnitude.MainTextColor = GetLabelColor((int)_quakes[position].Magnitude);

            textView = (TextView)view.FindViewById(Resource.Id.txtVolcanoDetails);
            var location = (ImageView)view.FindViewById(Resource.Id.imgLocation);

            var unit = Android.App.Application.Context.Resources.GetString(Resource.String.km);

            if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
            {
                unit = Android.App.Application.Context.Resources.GetString(Resource.String.mi);
            }

            // n0 rounds to a whole number with culture group separators; for example, 1234.6 km
            // shows as "1,235 km" in an English culture.
            textView.Text = string.Format("{0:n0} " + unit, _quakes[position].Distance);

            // Zero distance hides both the text and the location icon; a recycled row shows it again.
            location.Visibility = ViewStates.Visible;
            if (_quakes[position].Distance == 0)
			{
                textView.Text = string.Empty;
				location.Visibility = ViewStates.Invisible;
			}

            textView = (TextView)view.FindViewById(Resource.Id.txtDepth);
            textView.Text = string.Format("{0:n0} " + unit, _quakes[position].Depth);

            textView = (TextView)view.FindViewById(Resource.Id.txtSource);
            textView.Text = _quakes[position].Source;

			//"3 days ago";
            textView = (TextView)view.FindViewById(Resource.Id.txtTime);
            textView.Text = GetTimeDisplay(_quakes[position]);

            var tsunami = (ImageView)view.FindViewById(Resource.Id.imgTsunami);
            // Null-checked because the row layout may not contain a tsunami icon. A TsunamiID of
            // zero or less hides it.
            if (tsunami != null)
            {
                tsunami.Visibility = (_quakes[position].TsunamiID > 0) ? ViewStates.Visible : ViewStates.Invisible;    
            }

            textView = (TextView)view.FindViewById(Resource.Id.txtViews);
            // Exactly 1000 still shows the number; only 1001 and up collapse to "1K+", and any
            // negative count shows a dash.
            if (_quakes[position].Views > 1000)
            {
                textView.Text = "1K+";
            }
            else if (_quakes[position].Views < 0)
            {
                textView.Text = "-";                
            }
            else
            {
                textView.Text = _quakes[position].Views.ToString();
            }

            textView = (TextView)view.FindViewById(Resource.Id.txtDamage);
            textView.Text = _quakes[position].MTFM?.ToString();
            
            return view;
        }

        /// <summary>
        /// Compares calendar dates in local time. Today gives "HH:mm (elapsed span)", yesterday
        /// gives "HH:mm (yesterday)", an earlier day this year gives day, month and time, and older
        /// quakes also include the year. For a quake at 09:15 local today, the label starts with
        /// "09:15 " followed by span.ToReadableString() in parentheses.
        /// </summary>
        public static string GetTimeDisplay(QuakeInfo quake)
        {
            // The elapsed span is taken in UTC so the local offset cannot shift it; only the shown
            // date and clock time use local time.
            var span = DateTime.UtcNow - quake.TimeUtc;
            var quakeLocalTime = quake.TimeUtc.ToLocalTime();

            bool isDateToday = DateTime.Today - quakeLocalTime.Date == TimeSpan.FromDays(0);
            bool isDateYesterday = DateTime.Today - quakeLocalTime.Date == TimeSpan.FromDays(1);

            string returnVal;

            returnVal = quakeLocalTime.ToString("HH:mm");

            if (isDateToday)
            {
                returnVal += " (" + span.ToReadableString() + ")";
            }
            else if (isDateYesterday)
            {
                returnVal += " (" + Android.App.Application.Context.Resources.GetString(Resource.String.yesterday) + ")";
            }
            else if (quakeLocalTime.Year == DateTime.Now.Year)
            {
                returnVal = quakeLocalTime.ToString("dd MMM, HH:mm");
            }
            else
            {
                returnVal = quakeLocalTime.ToString("dd MMM yyyy, HH:mm");
            }

            return returnVal;
        }
    }
}
