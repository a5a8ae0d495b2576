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
        internal bool DisplayHomeAsUp { get; private set; }
        internal string HomeIndicator { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;
        /// <summary>
        /// Empty in this stub: the flag is not stored, and only SetDisplayHomeAsUpEnabled decides
        /// whether a Home item selection navigates up.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) => HomeIndicator = Android.Content.Res.Resources.NameOf(resId);
    }

    public partial class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context) { }

        public new partial class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertDialog.Builder inner;

            public Builder(Context context) { inner = new Android.App.AlertDialog.Builder(context); }

            public Builder SetTitle(int titleId) { inner.SetTitle(titleId); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { inner.SetSingleChoiceItems(items, checkedItem, handler); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(textId, handler); return this; }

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
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }
        internal string NavigationIcon { get; private set; }

        public void SetNavigationIcon(int resId) => NavigationIcon = Android.Content.Res.Resources.NameOf(resId);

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
