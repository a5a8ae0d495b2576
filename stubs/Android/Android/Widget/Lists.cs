// Stand-in for Android.Widget's adapters and adapter views of Mono.Android: BaseAdapter, ArrayAdapter, ListView, GridView
// with choice modes. A list builds every row through its adapter's GetView (rows are its children).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>Rows of text in a TextView layout (a framework layout, or the app's with a text1 view or a TextView root).</summary>
    public partial class ArrayAdapter : BaseAdapter
    {
        protected readonly Context context;
        readonly int resource;
        readonly List<object> items = new List<object>();

        public ArrayAdapter(Context context, int resource) { this.context = context; this.resource = resource; }
        internal ArrayAdapter(Context context, int resource, IEnumerable<object> objects) : this(context, resource) { items.AddRange(objects); }

        public override int Count => items.Count;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Boxing.Box(items[position]);
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            // Unlike Android's ArrayAdapter, which throws when the layout has no TextView where it
            // expects one, this stub looks for a text1 view and, if none is found, silently leaves
            // the row without text.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null) text.Text = items[position]?.ToString();
            return view;
        }
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        MultipleModal = 3,
    }

    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract partial class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        IListAdapter adapter;
        bool dirty = true;
        readonly SparseBooleanArray checkStates = new SparseBooleanArray();

        public virtual IListAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                ClearRows();
                dirty = true;
                // Check states survive a new adapter here whenever a choice mode is set, whereas
                // Android's AbsListView clears its choices on every setAdapter call.
                if (ChoiceMode == ChoiceMode.None) checkStates.Clear();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }
        public int CheckedItemPosition => ChoiceMode == ChoiceMode.Single && checkStates.Size() > 0 && checkStates.ValueAt(0) ? checkStates.KeyAt(0) : -1;
        public SparseBooleanArray CheckedItemPositions => ChoiceMode == ChoiceMode.None ? null : checkStates;
        public int Count => adapter?.Count ?? 0;

        public bool IsItemChecked(int position) => checkStates.Get(position);

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            if (ChoiceMode == ChoiceMode.Single)
            {
                if (value) { checkStates.Clear(); checkStates.Put(position, true); }
                else if (checkStates.Get(position)) checkStates.Clear();
            }
            else
                checkStates.Put(position, value);
            UpdateRowChecks();
        }

        public void ClearChoices()
        {
            checkStates.Clear();
            UpdateRowChecks();
        }

        void UpdateRowChecks()
        {
            if (ChoiceMode == ChoiceMode.None) return;
            for (int i = 0; i < Children.Count; i++)
                if (Children[i] is ICheckable c) c.Checked = checkStates.Get(i);
        }

        public void InvalidateViews() => dirty = true;

        void ClearRows()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }

        /// <summary>Builds every row through the adapter (reusing the row at the same position as convertView).</summary>
        internal void EnsureRows()
        {
            if (!dirty && Children.Count == Count) return;
            dirty = false;
            var old = Children.ToList();
            ClearRows();
            int n = adapter?.Count ?? 0;
            for (int i = 0; i < n; i++)
            {
                var convert = i < old.Count ? old[i] : null;
                var row = adapter.GetView(i, convert, this);
                if (row == null) continue;
                if (row.Parent is ViewGroup p) p.RemoveView(row);
                row.LayoutParameters = row.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                row.Parent = this;
                Children.Add(row);
                if (ChoiceMode != ChoiceMode.None && row is ICheckable c) c.Checked = checkStates.Get(i);
            }
        }

        /// <summary>The row views, as the adapter builds them.</summary>
        internal IReadOnlyList<View> Rows { get { EnsureRows(); return Children; } }

        public override int ChildCount { get { EnsureRows(); return Children.Count; } }
        public override View GetChildAt(int index) { EnsureRows(); return base.GetChildAt(index); }

        /// <summary>
        /// An id lookup on the list matches only the list itself and never searches its rows,
        /// unlike Android, where FindViewById on a ListView also finds views inside the rows it
        /// shows.
        /// </summary>
        internal override View FindViewTraversal(int id) => id == Id && id != NoId ? this : null;

        /// <summary>A tap on a row: the choice mode's check first, then ItemClick.</summary>
        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode == ChoiceMode.Multiple || ChoiceMode == ChoiceMode.MultipleModal)
                SetItemChecked(position, !checkStates.Get(position));
            else if (ChoiceMode == ChoiceMode.Single)
                SetItemChecked(position, true);
            return base.PerformItemClick(view, position, id);
        }

        internal virtual int Columns => 1;

        internal override (int w, int h) MeasureChildren(int innerW, int innerH)
        {
            EnsureRows();
            int cols = Math.Max(1, Columns), colW = innerW / cols, h = 0, rowH = 0;
            for (int i = 0; i < Children.Count; i++)
            {
                Host.MeasureView(Children[i], colW, 1 << 20);
                if (Children[i].LayoutParameters?.Width == ViewGroup.LayoutParams.MatchParent || cols > 1)
                    Children[i].RunOnMeasure(colW, Children[i].MeasuredHeight);
                rowH = Math.Max(rowH, Children[i].MeasuredHeight);
                if (i % cols == cols - 1 || i == Children.Count - 1) { h += rowH; rowH = 0; }
            }
            return (innerW, h);
        }

        internal override void ArrangeChildrenInternal()
        {
            int cols = Math.Max(1, Columns), y = PaddingTop, rowH = 0;
            for (int i = 0; i < Children.Count; i++)
            {
                var c = Children[i];
                Host.Place(c, PaddingLeft + (i % cols) * ((Width - PaddingLeft - PaddingRight) / cols), y);
                rowH = Math.Max(rowH, c.MeasuredHeight);
                if (i % cols == cols - 1) { y += rowH; rowH = 0; }
            }
        }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            // Only singleChoice and multipleChoice are read; multipleChoiceModal in XML leaves the
            // mode unchanged here, while Android maps it to the modal multiple mode.
            switch (a.Get("choiceMode"))
            {
                case "singleChoice": ChoiceMode = ChoiceMode.Single; break;
                case "multipleChoice": ChoiceMode = ChoiceMode.Multiple; break;
            }
        }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public int NumColumns { get; set; } = 1;

        /// <summary>
        /// A zero or negative NumColumns, such as Android's auto_fit value, gives one column here.
        /// An "auto_fit" string in XML fails to parse and leaves the default, whereas Android works
        /// out the count from the column width.
        /// </summary>
        internal override int Columns => NumColumns > 0 ? NumColumns : 1;

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            if (int.TryParse(a.Get("numColumns"), out var n)) NumColumns = n;
        }
    }
}
