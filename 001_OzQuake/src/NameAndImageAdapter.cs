/*
 * Binds a list of name and image pairs to rows inflated from PlateTabItem. Each row's image and
 * text are set from the item at its position.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.App;
using Android.Content;
using OzQuake.Helpers;
using OzQuake.Activities;

namespace OzQuake
{
    public class NameAndImage 
    {
        public String Name { get; set; }
        public Bitmap Image { get; set; }
    }

    public class NameAndImageAdapter : BaseAdapter
    {
        private readonly Activity context;
        /// <summary>
        /// The list is held as given, so Count reflects later changes to it.
        /// </summary>
        private List<NameAndImage> _items;

        public NameAndImageAdapter(Activity c, List<NameAndImage> items)
        {
            context = c;
            _items = items;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Items are not exposed through the adapter: GetItem always returns null and GetItemId
        /// always returns 0, so callers must work by position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
                view = context.LayoutInflater.Inflate(Resource.Layout.PlateTabItem, parent, false);

            // Both the image and the text are set on every call, so a reused row keeps nothing
            // from its previous position.
            Bitmap bitmap = _items[position].Image;

            ImageView image = view.FindViewById<ImageView>(Resource.Id.imageView1);
            image.SetImageBitmap(bitmap);

            TextView text = view.FindViewById<TextView>(Resource.Id.textView1);
            text.Text = _items[position].Name;

            return view;
        }
    }
}
