/*
 * Builds a mailto intent for feedback whose subject and body name the app and its installed
 * version, and passes it to whichever e-mail app answers it.
 */
using Android.App;
using Android.Content;
using OzQuake;
using Uri = Android.Net.Uri;

namespace QuakeXamarin.Core
{
    public static class EmailHelper
    {
        const string FeedbackAddress = "feedback@brilavan.example";

        /// <summary>
        /// Opens the e-mail app on a feedback message whose subject and body name the app and its version.
        /// </summary>
        public static void CreateFeedbackEmail(Activity activity)
        {
            var appName = activity.Resources.GetString(Resource.String.app_name);
            var info = activity.PackageManager.GetPackageInfo(activity.PackageName, 0);
            // For example, VersionName "2.1" and VersionCode 21 give "2.1 (21)". Only the body
            // carries the code; the subject has the name alone.
            var version = info.VersionName + " (" + info.VersionCode + ")";

            var intent = new Intent(Intent.ActionSendto, Uri.Parse("mailto:" + FeedbackAddress));
            intent.PutExtra(Intent.ExtraEmail, new[] { FeedbackAddress });
            intent.PutExtra(Intent.ExtraSubject, appName + " " + info.VersionName + " feedback");
            // The two leading newlines leave blank lines above the version line for the user's
            // text.
            intent.PutExtra(Intent.ExtraText, "\n\n" + appName + " " + version);
            activity.StartActivity(intent);
        }
    }
}
