/*
 * Shows a list of plain strings, one per reused news_item row, by writing each string into the
 * row's txtAppTitle text view.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using Thread = System.Threading.Thread;

namespace OzQuake
{
    public class TitleAdapter : BaseAdapter
    {
        private readonly Activity context;
        private List<string> _items;

        public TitleAdapter(Activity c, List<string> items)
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

        /// <summary>
        /// Every row reports a null item and id 0, so callers must index their own string list by
        /// position.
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
            var view = convertView; // re-use an existing view, if one is available

            if (view == null) // otherwise create a new one
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.news_item, parent, false);
            }

            // Indexed by position, so the list must not change between Count and GetView unless
            // the adapter is told about the change.
            var item = _items[position];
            var textview = view.FindViewById<TextView>(Resource.Id.txtAppTitle);
            textview.Text = item;

            return view;
        }


    }
}
