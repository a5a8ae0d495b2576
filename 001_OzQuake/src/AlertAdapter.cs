/*
 * Binds a list of saved places to grid cells and reuses recycled views where it can. Each cell's
 * title shows the place name, or its coordinates when the name is null or empty.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace OzQuake
{
	public class AlertAdapter : BaseAdapter
	{
	    private readonly Activity context;
	    private List<MyPlace> _items;

	    public AlertAdapter(Activity c, List<MyPlace> items)
	    {
	        context = c;
	        _items = items;
	    }

		public override int Count
		{
			get { return _items.Count; }
		}

		public override Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView;

		    // A recycled view is reused as it is, and only its title text is overwritten below.
		    if (view == null)
		    {
                view = context.LayoutInflater.Inflate(Resource.Layout.list_item_my_place, parent, false);
		    }

            var myPlace = _items[position];

            var textViewCaption = view.FindViewById<TextView>(Resource.Id.title);
            var viewTextFormat = "Lat: {0:0.0000}, Lon: {1:0.0000}";
            // For example, an unnamed place at latitude -12.5 and longitude 130.84 shows "Lat:
            // -12.5000, Lon: 130.8400", because the format keeps four decimals.
            textViewCaption.Text = !string.IsNullOrEmpty(myPlace.Name)
                ? myPlace.Name
                : string.Format(viewTextFormat, myPlace.Latitude, myPlace.Longitude);

            return view;
		}
	}
}
