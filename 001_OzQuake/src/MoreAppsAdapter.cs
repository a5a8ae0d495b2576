/*
 * Feeds AppInfo entries to a grid, reusing row views and showing each app's icon, decoded from raw
 * bytes, next to its description.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BrilaVan.Marketing;

namespace OzQuake
{
    public class MoreAppsAdapter : BaseAdapter
    {
        private readonly Activity context;
        private List<AppInfo> _items;

        public MoreAppsAdapter(Activity c, List<AppInfo> items)
        {
            context = c;
            _items = items;
        }

        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns a null item and id 0 for every row, so callers look items up in their own
            // list by position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.more_apps_item, parent, false);
            }

            // The icon is decoded from its byte array on every call, including for recycled views,
            // because a recycled view still holds the previous app's bitmap.
            var bytes = _items[position].Icon;
            var icon = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            var img = view.FindViewById<ImageView>(Resource.Id.imgAppIcon);
            img.SetImageBitmap(icon);
            var textview = view.FindViewById<TextView>(Resource.Id.txtAppTitle);
            textview.Text = _items[position].Description;

            return view;
        }


    }
}
