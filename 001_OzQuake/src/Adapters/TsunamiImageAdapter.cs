/*
 * Binds a list of tsunami records to list rows and reuses the rows Android passes back. Each row
 * shows the name, the distance in km or mi, the source and warning centre, a clock time and an
 * age, and a quake icon when a quake is linked. GetLabelColor and the two time formatters are
 * static, so they need no adapter instance.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Microsoft.AppCenter.Analytics;

namespace OzQuake.Adapters
{
	class TsunamiImageAdapter : BaseAdapter
	{
		readonly Context context;
		private List<Tsunami> _tsunamis;

		public TsunamiImageAdapter(Context c, List<Tsunami> tsunamis)
		{
			context = c;
			_tsunamis = tsunamis;
		}

		public override int Count
		{
			get
			{
				// A null list gives zero rows rather than throwing.
				return _tsunamis?.Count ?? 0;
			}
		}

		public override Object GetItem(int position)
		{
			return "";
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Levels 1 through 8 map to a colour ramp from green to dark red; any other value,
		/// including 0 or a negative one, gives black.
		/// </summary>
		public static Color GetLabelColor(int value)
		{
			switch (value)
			{
				case 1: return Color.Rgb(44, 199, 132);
				case 2: return Color.Rgb(111, 200, 47);
				case 3: return Color.Rgb(208, 251, 102);
				case 4: return Color.Rgb(249, 242, 100);
				case 5: return Color.Rgb(255, 174, 106);
				case 6: return Color.Rgb(249, 131, 90);
				case 7: return Color.Rgb(207, 68, 51);
				case 8: return Color.Rgb(147, 52, 43);
				default: return Color.Rgb(0, 0, 0);
			}
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
			View view;
			// A new row is inflated only when no recycled view is offered. Otherwise the old row's
			// views are overwritten, so every field and visibility below is set on each call.
			if (convertView == null)
			{
				view = inflater.Inflate(Resource.Layout.quakelistitem, parent, false);
			}
			else
			{
				view = convertView;
			}

			var textView = (TextView)view.FindViewById(Resource.Id.label);
			textView.Text = _tsunamis[position].Name;

			textView = (TextView)view.FindViewById(Resource.Id.timediff);
			var imageView = (ImageView)view.FindViewById(Resource.Id.awayIcon);
			var unit = Application.Context.Resources.GetString(Resource.String.km);
			if (Tsunami.CurrentUnits == UnitEnum.Miles)
			{
				unit = Application.Context.Resources.GetString(Resource.String.mi);
			}
			textView.Text = string.Format("{0:n0} " + unit, _tsunamis[position].Distance);
			imageView.Visibility = ViewStates.Visible;
			// A distance of exactly 0 blanks the text and hides the icon. Any other value shows,
			// for example, "1,234 km", with the thousands separator coming from {0:n0}.
			if (_tsunamis[position].Distance == 0)
			{
				textView.Text = string.Empty;
				imageView.Visibility = ViewStates.Invisible;
			}

			textView = (TextView)view.FindViewById(Resource.Id.agency);
			textView.Text = _tsunamis[position].Source + " - " + _tsunamis[position].WarningCenter;

			textView = (TextView)view.FindViewById(Resource.Id.time);
			textView.Text = GetTimeDisplay(_tsunamis[position]);

			textView = (TextView)view.FindViewById(Resource.Id.relativetime);
			textView.Text = GetTimeAgoDisplay(_tsunamis[position]);

			// Show the quake image only when the tsunami is linked to a quake
			imageView = (ImageView)view.FindViewById(Resource.Id.quakeimage);
            imageView.Visibility = _tsunamis[position].QuakeId > 0 ? ViewStates.Visible : ViewStates.Invisible;

            return view;
		}
		
		public static string GetTimeDisplay(Tsunami tsunami)
		{
			var now = System.DateTime.Now.ToLocalTime();
			var value = tsunami.TimeUtc.ToLocalTime();
			var timediff = now - tsunami.TimeUtc.ToLocalTime();
			// The check compares calendar dates, so 23:50 yesterday seen at 00:10 today counts as
			// yesterday. That case, with timediff under one day, shows only the clock time. Any
			// other time adds the day and month, and adds the year only outside the current year.
			bool isToday = now.Date - value.Date == System.TimeSpan.FromDays(0);
			bool isYesterday = now.Date - value.Date == System.TimeSpan.FromDays(1);
			string time = value.ToString("HH:mm");
			if ((isToday || isYesterday) && timediff.TotalDays < 1)
			{
				time = value.ToString("HH:mm");
			}
			else if (value.Year == System.DateTime.Now.Year)
			{
				time = value.ToString("dd MMM, HH:mm");
			}
			else
			{
				time = value.ToString("dd MMM yyyy, HH:mm");
			}
			return time;
		}

		public static string GetTimeAgoDisplay(Tsunami tsunami)
		{
			var now = System.DateTime.Now.ToLocalTime();
			var timediff = now - tsunami.TimeUtc.ToLocalTime();
			return timediff.ToReadableString();
		}

	}
}
