/*
 * Shows one tsunami's name, times, image and bulletin text. It reads them from the static Values
 * list, which must be set before the view is created. The image and the bulletin load on
 * background tasks and are posted back to the UI thread through Activity, so a detached fragment
 * simply skips the update. The static Url keeps the tsunami's link for the browser menu item. The
 * quake button hands the related quake to the map through other classes' static fields and then
 * starts HomeView.
 */
using Android.OS;
using Android.Views;
using System;
using Android.Net;
using Android.Widget;
using Android.Content;
using System.Collections.Generic;
using Xamarin.Essentials;
using Android.Graphics;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using System.Linq;
using OzQuake.Adapters;


namespace OzQuake
{
    public class TsunamiMapFragment : Fragment
    {
        private Tsunami SelectedTsunami;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Flurry.Analytics.FlurryAgent.LogEvent("Opened Favorites screen");
            this.Activity.Title = Resources.GetString(Resource.String.title_page_tsunamis);
            HasOptionsMenu = true;

            var view = inflater.Inflate(Resource.Layout.fragment_tsunami, null);

            // The offline warning is only shown. The view is still built and the loads below still
            // run.
            if (!com.brilavan.utils.ConnectivityHelper.IsNetworkConnected())
            {
                Activity.RunOnUiThread(() =>
                {
                    MessageBoxHelper.Show(Activity, "Is not connected to Internet!");
                });
            }

            // A null, empty or multi-item Values list leaves SelectedTsunami unchanged.
            if (Values != null && Values.Count == 1)
            {
                SelectedTsunami = Values.FirstOrDefault();
            }

            if (SelectedTsunami != null)
            {
                // An empty link is stored as null, so the browser menu item then does nothing.
                Url = !string.IsNullOrEmpty(SelectedTsunami.Link) ? SelectedTsunami.Link : null;
               
                var txt = view.FindViewById<TextView>(Resource.Id.tsunami_name_text_view);
                txt.Text = SelectedTsunami.Name;

                txt = view.FindViewById<TextView>(Resource.Id.tsunami_time_text_view);
                txt.Text = TsunamiImageAdapter.GetTimeDisplay(SelectedTsunami);

                txt = view.FindViewById<TextView>(Resource.Id.tsunami_timeago_text_view);
                txt.Text = TsunamiImageAdapter.GetTimeAgoDisplay(SelectedTsunami);;

                var btn = view.FindViewById<Button>(Resource.Id.openQuake_info_button);

                // QuakeId is nullable. Invisible hides the button but keeps its layout space.
                if (SelectedTsunami.QuakeId != null && SelectedTsunami.QuakeId > 0)
                {                    
                    btn.Visibility = ViewStates.Visible;
                    // A fresh button is inflated on each call, so handlers do not pile up on one
                    // button.
                    btn.Click += (a, b) => { btnOpenQuakeClick(SelectedTsunami.QuakeId.Value); };
                }
                else
                    btn.Visibility = ViewStates.Invisible;

                var image = view.FindViewById<ImageView>(Resource.Id.tsunami_image_view);
                Task.Run(async () =>
                {
                    // Image bytes already on the model are used first. Otherwise they are fetched
                    // by ID, and the result is not stored back on the model.
                    var bytes = SelectedTsunami.Image ?? await ServiceRepository.GetTsunamiImageAsync(SelectedTsunami.ID);
                    if (bytes != null)
                    {
                        // The null check on Activity skips the update when the fragment is no
                        // longer attached.
                        Activity?.RunOnUiThread(() =>
                        {
                            var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                            image.SetImageBitmap(bitmap);
                        });
                    }
                });

                txt = view.FindViewById<TextView>(Resource.Id.bulletin_text_view);
                Task.Run(async () =>
                {
                    string data = string.Empty;
                    using (var client = new System.Net.WebClient())
                    {
                        data = await client.DownloadStringTaskAsync(new System.Uri(SelectedTsunami.BulletinLink));
                    }
                    if (!string.IsNullOrEmpty(data))
                    {
                        Activity?.RunOnUiThread(() =>
                        {
                            // The leading whitespace is trimmed before ClearBulletin cuts the text
                            // at its first "$$".
                            txt.Text = ClearBulletin(data.TrimStart());
                            txt.SetSingleLine(false);
                        });
                    }
                });

            }
            else
            {
                Url = null;
            }

            return view;
        }

        public void btnOpenQuakeClick(int quakeId)
        {
            // Only quakes in ListFragment.RecentQuakes can be opened. An unknown ID makes the
            // click do nothing.
            var selectedQuake = ListFragment.RecentQuakes.FirstOrDefault(x => x.ID == quakeId);
            if (selectedQuake != null)
            {
                // Both static hand-offs must be set before HomeView starts, because it reads them
                // when it shows the map.
                CustomInfoWindowAdapter.Quake = selectedQuake;

                var items = new List<QuakeInfo>();
                items.Add(selectedQuake);
                MapFragment.Values = items;

                Intent intent = new Intent(Activity, typeof(HomeView));
                HomeView.ShowMapFragment = true;
                StartActivity(intent);
            }
        }

        /// <summary>
        /// The value is shared by all instances, so the fragment built most recently decides what
        /// the browser item opens.
        /// </summary>
        public static string Url { get; private set; }
        public static List<Tsunami> Values { get; set; }

        public string ClearBulletin(string data)
        {
            // For example, "ABC$$DEF" gives pos 3 and returns "ABC". A leading "$$" returns an
            // empty string.
            var pos = data.IndexOf("$$");
            if (pos < 0)
                return data;
            return data.Substring(0, pos);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.tsunami_menu, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {            
            base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_browser)
            {
                if (!string.IsNullOrEmpty(Url))
                    BrowserButtonClick(Url);
                // The click is reported as handled even when there is no Url to open.
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        void BrowserButtonClick(string url)
        {
            var uri = Android.Net.Uri.Parse(url);
            // ActionView leaves it to the system to choose which app opens the link.
            var intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
            Flurry.Analytics.FlurryAgent.LogEvent("Opened web browser");
        }
    }

}
