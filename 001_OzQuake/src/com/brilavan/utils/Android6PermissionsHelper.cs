using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;

namespace com.brilavan.utils
{
    /// <summary>
    /// Runtime permissions, as Android 6 asks for them.
    /// </summary>
    public static class Android6PermissionsHelper
    {
        /// <summary>
        /// The callback gets whether every permission is granted now. Missing ones are requested,
        /// after the rationale when Android asks for one; the answer counts from the next check.
        /// </summary>
        public static void CheckPermissionAndRequestIfNotGranted(Activity activity, string[] permissions, PermissionRequestCode requestCode, string rationale, Action<bool> callback)
        {
            if (activity == null)
            {
                callback?.Invoke(false);
                return;
            }

            var missing = permissions.Where(p => ContextCompat.CheckSelfPermission(activity, p) != Permission.Granted).ToArray();
            callback?.Invoke(missing.Length == 0);
            if (missing.Length == 0)
                return;

            if (!string.IsNullOrEmpty(rationale) && missing.Any(p => ActivityCompat.ShouldShowRequestPermissionRationale(activity, p)))
            {
                new AlertDialog.Builder(activity)
                    .SetMessage(rationale)
                    .SetPositiveButton(OzQuake.Resource.String.ok, (sender, e) => ActivityCompat.RequestPermissions(activity, missing, (int)requestCode))
                    .SetNegativeButton(OzQuake.Resource.String.cancel, (sender, e) => { })
                    .Show();
                return;
            }
            ActivityCompat.RequestPermissions(activity, missing, (int)requestCode);
        }
    }
}
