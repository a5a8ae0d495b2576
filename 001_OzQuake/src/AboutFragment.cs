/*
 * Builds the About screen. It inflates the layout and shows the version name and build code read
 * from the package manager. It also wires two optional buttons and a hidden tap target. The More
 * Apps button starts MoreAppsActivity and the privacy button passes a fixed URL to
 * StayInTouchFragment.OpenUrl, and each one logs an analytics event. Touches on the image are
 * counted in a static field, and the sixth completed tap sets SettingsActivity.UnlockForTesting.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Flurry.Analytics;
using Exception = System.Exception;

namespace OzQuake
{
    public class AboutFragment : Fragment
    {
        const string PrivacyPolicyUrl = "http://www.privacy.example/privacy-policy";
        /// <summary>
        /// Static, so every AboutFragment instance shares it: taps add up across recreations of the
        /// screen, and the count only resets after an unlock.
        /// </summary>
        static int tapCount;
        public AboutFragment()
        {
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Activity.Title = Resources.GetString(Resource.String.about);
            HasOptionsMenu = true;
            var view = inflater.Inflate(Resource.Layout.fragment_about, null);
            var info = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
            var version = info.VersionName;
            var build = info.VersionCode;
            // Example: version name 2.1 with code 45 gives the localized version word followed by
            // "2.1 (45)".
            view.FindViewById<TextView>(Resource.Id.version).Text = Resources.GetString(Resource.String.version) + " " + version + " (" + build.ToString() + ")";
            var moreApps = view.FindViewById<Button>(Resource.Id.moreApps);
            // Each control is null-checked, so a layout without that control simply gets no
            // handler for it.
            if (moreApps != null)
            {
                moreApps.Click += (sender, e) =>
                {
                    var intent = new Intent(Activity, typeof(MoreAppsActivity));
                    StartActivity(intent);
                    FlurryAgent.LogEvent("Invoked More Apps");
                };
            }
            var privacyPolicy = view.FindViewById<Button>(Resource.Id.privacyPolicy);
            if (privacyPolicy != null)
            {
                privacyPolicy.Click += (sender, e) =>
                {
                    StayInTouchFragment.OpenUrl(PrivacyPolicyUrl, Activity);
                    FlurryAgent.LogEvent("Clicked on Privacy Policy link");
                };
            }
            var imageView = view.FindViewById<ImageView>(Resource.Id.touchMe);
            if (imageView != null)
            {
				imageView.Touch += TouchMeImageViewOnTouch;
            }
            return view;
        }

        void TouchMeImageViewOnTouch(object sender, View.TouchEventArgs e)
        {
            // Masking off the pointer-index bits makes only the final lift of a touch count as a
            // tap; down and move events are ignored.
            if ((e.Event.Action & MotionEventActions.Mask) == MotionEventActions.Up)
            {
                tapCount++;
                // The unlock fires on the sixth completed tap, and the counter then starts again
                // from zero.
                if (tapCount > 5)
                {
                    FlurryAgent.LogEvent("Unlocked for testing");
                    SettingsActivity.UnlockForTesting = true;
                    tapCount = 0;
                }
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
   
        }
    }
}
