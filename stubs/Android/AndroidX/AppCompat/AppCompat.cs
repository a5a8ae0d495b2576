// Stand-in for AndroidX.AppCompat (AppCompatActivity with its support action bar, Toolbar, AlertDialog).
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(this, toolbar);
        }

        public void SupportInvalidateOptionsMenu() => InvalidateOptionsMenu();

        /// <summary>The up button: back to the parent activity (this one finishes).</summary>
        public virtual bool OnSupportNavigateUp()
        {
            Finish();
            return true;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (base.OnMenuItemSelected(featureId, item)) return true;
            if (item.ItemId == Android.Resource.Id.Home && SupportActionBar != null && SupportActionBar.DisplayHomeAsUp)
                return OnSupportNavigateUp();
            return false;
        }

        protected override void OnTitleChanged(string title)
        {
            base.OnTitleChanged(title);
            if (SupportActionBar != null) SupportActionBar.Toolbar.Title = title;
        }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;
        internal readonly AndroidX.AppCompat.Widget.Toolbar Toolbar;

        internal ActionBar(Activity activity, AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            this.activity = activity;
            Toolbar = toolbar;
            toolbar.Title = activity.Title;
        }

        public string Title { get => Toolbar.Title; set => Toolbar.Title = value; }
        public string Subtitle { get => Toolbar.Subtitle; set => Toolbar.Subtitle = value; }
        public bool IsShowing => Toolbar.Visibility == ViewStates.Visible;
        internal bool DisplayHomeAsUp { get; private set; }
        internal string HomeIndicator { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetHomeAsUpIndicator(int resId) => HomeIndicator = Android.Content.Res.Resources.NameOf(resId);
        public void SetTitle(int resId) => Title = activity.Resources.GetString(resId);
        public void Show() => Toolbar.Visibility = ViewStates.Visible;
        public void Hide() => Toolbar.Visibility = ViewStates.Gone;
    }

    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context) { }

        public new partial class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertDialog.Builder inner;

            public Builder(Context context) { inner = new Android.App.AlertDialog.Builder(context); }
            public Builder(Context context, int themeResId) : this(context) { }

            public Context Context => inner.Context;
            public Builder SetTitle(string title) { inner.SetTitle(title); return this; }
            public Builder SetTitle(int titleId) { inner.SetTitle(titleId); return this; }
            public Builder SetMessage(string message) { inner.SetMessage(message); return this; }
            public Builder SetMessage(int messageId) { inner.SetMessage(messageId); return this; }
            public Builder SetIcon(int iconId) => this;
            public Builder SetCancelable(bool cancelable) { inner.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { inner.SetView(view); return this; }
            public Builder SetView(int layoutResId) { inner.SetView(layoutResId); return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { inner.SetItems(items, handler); return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) { inner.SetItems(itemsId, handler); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { inner.SetSingleChoiceItems(items, checkedItem, handler); return this; }
            public Builder SetSingleChoiceItems(int itemsId, int checkedItem, EventHandler<DialogClickEventArgs> handler) { inner.SetSingleChoiceItems(itemsId, checkedItem, handler); return this; }
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, IDialogInterfaceOnMultiChoiceClickListener listener) { inner.SetMultiChoiceItems(items, checkedItems, listener); return this; }
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler) { inner.SetMultiChoiceItems(items, checkedItems, handler); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(text, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(textId, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetNegativeButton(text, handler); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetNegativeButton(textId, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetNeutralButton(text, handler); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetNeutralButton(textId, handler); return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { inner.SetOnDismissListener(listener); return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(inner.Context);
                inner.Fill(d);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        internal string NavigationIcon { get; private set; }

        public void SetNavigationIcon(int resId) => NavigationIcon = Android.Content.Res.Resources.NameOf(resId);
        public void SetTitle(int resId) => Title = Context.Resources.GetString(resId);

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        internal bool RaiseNavigationClick()
        {
            if (NavigationClick == null) return false;
            NavigationClick(this, new NavigationClickEventArgs());
            return true;
        }

        public class NavigationClickEventArgs : EventArgs
        {
        }

        internal override void ApplyXmlAttributes(XmlAttributeSet a)
        {
            base.ApplyXmlAttributes(a);
            if (a.Get("title") != null) Title = Android.Content.Res.Resources.Instance.ResolveText(a.Get("title"));
        }

        internal override (int w, int h) ContentSize(int maxW, int maxH) => (maxW, (int)(56 * 2.625f));
    }
}
