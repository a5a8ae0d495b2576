/*
 * Binds geocoding search results to grid cells and shows each place's name as the cell title. A
 * null list is treated as empty: Count reports zero, and GetView returns the recycled view
 * untouched.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace OzQuake
{
    public class MyPlaceAdapter : BaseAdapter
	{
	    private readonly Activity context;
	    private List<MyPlace> _items;

	    public MyPlaceAdapter(Activity c, List<MyPlace> items)
	    {
	        context = c;
	        _items = items;
	    }

		public override int Count => _items?.Count ?? 0;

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

		    if (_items == null)
                return view;

		    if (view == null)
		    {
                view = context.LayoutInflater.Inflate(Resource.Layout.list_item_my_place, parent, false);
		    }

            var myPlace = _items[position];

            var textViewCaption = view.FindViewById<TextView>(Resource.Id.title);
            // There is no coordinate fallback here, so an empty name leaves the title blank.
            textViewCaption.Text = myPlace.Name;

            return view;
		}
	}
}
