// Stand-in for AndroidX.Core (GravityCompat, MenuItemCompat, ContextCompat, ActivityCompat).
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using AndroidHost;

namespace AndroidX.Core.View
{
    public static partial class GravityCompat
    {
        public const int Start = 8388611;
    }

    public partial class MenuItemCompat : Java.Lang.Object
    {
        public interface IOnActionExpandListener
        {
            bool OnMenuItemActionCollapse(IMenuItem item);
            bool OnMenuItemActionExpand(IMenuItem item);
        }

        public static void SetShowAsAction(IMenuItem item, int actionEnum) => item.SetShowAsAction((ShowAsAction)actionEnum);

        public static IMenuItem SetActionView(IMenuItem item, Android.Views.View view) => item.SetActionView(view);

        public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
        {
            if (item is MenuItemImpl m) m.ExpandListener = listener;
            return item;
        }
    }
}

namespace AndroidX.Core.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
        /// <summary>
        /// Always reports Granted in this stub, whereas Android answers from the permissions the
        /// app actually holds.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    public partial class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        /// <summary>The device grants every permission; the activity gets the result on the UI thread's next turn.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        /// <summary>
        /// Always false here, whereas Android returns true after an earlier denial without "don't
        /// ask again".
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
    }
}
