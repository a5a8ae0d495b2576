/*
 * Supplies Google Maps info windows for quake markers. When the marker's snippet matches no quake
 * in MapFragment.Values, it supplies a tsunami layout instead. The map draws an info window as a
 * still image, so nothing inside it receives taps. OnInfoWindowTouch therefore hit-tests raw
 * screen coordinates against the views recorded in the static Views list, then dispatches to the
 * felt-it, share, info, favourite and tsunami actions. Redraws go through Invalidate, which sets
 * IsRefreshLayout and re-shows the window. In that mode GetInfoWindow copies saved text and
 * pressed state from Views instead of resetting and fetching again. Quake, CurrentWindow, the
 * counters and TensorBitmap are static and shared with CustomCalloutButton and the background
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;

namespace OzQuake
{
    class CustomInfoWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// The last inflated window. Touches are ignored until GetInfoWindow has set it.
        /// </summary>
        public static Android.Views.View CurrentWindow;
        /// <summary>
        /// Views recorded on a full render, used for hit-testing and as the source of saved
        /// content. Refresh renders read this list but never add to it.
        /// </summary>
        public static List<Android.Views.View> Views = new List<View>();
        /// <summary>
        /// True while a redraw started from code runs, so GetInfoWindow keeps the current state
        /// rather than starting over.
        /// </summary>
        public static bool IsRefreshLayout = false;
        /// <summary>
        /// The quake in the open window, read by the buttons and by the touch handlers.
        /// </summary>
        public static QuakeInfo Quake;
        /// <summary>
        /// Cached felt-it count that labels the button after a local mark or unmark, so the server
        /// isn't asked again.
        /// </summary>
        public static int FeltItCount = 0;
        /// <summary>
        /// Raw coordinates of the last handled touch. A touch at exactly the same point is skipped,
        /// so one event isn't acted on twice.
        /// </summary>
        public static Point prevTouchPoint = new Point { X = 0, Y = 0 };

        private MapFragment _parent;
        /// <summary>
        /// Set by MarkAsFelt and consumed by the next SetFeltIt, which then moves FeltItCount by
        /// one. FeltItIncreased gives the direction.
        /// </summary>
        public static bool NeedNotFullFeltItRefresh = false;
        public static bool FeltItIncreased = false;

        #region Button clicks
        public static void OnInfoWindowTouch(MotionEvent e)
        {
            if (CurrentWindow == null)
                return;

            if (prevTouchPoint.X == (int)e.RawX && prevTouchPoint.Y == (int)e.RawY)
                return;
            else
            {
                prevTouchPoint.X = (int)e.RawX;
                prevTouchPoint.Y = (int)e.RawY;
            }

            if (Views == null)
                return;

            // Each registered view is tested in turn. Its bounds are the grandparent's position
            // plus the parent's position plus the view's own size, widened by a few slack pixels.
            foreach (View view in Views)
            {
                float actualX = 0;
                float actualY = 0;
                float marginX = 0;
                float marginY = 0;
                float height = 0;
                float width = 0;

                if (view is CustomCalloutButton)
                {
                    // Example: a grandparent at (100, 500), a parent at (20, 40) and a 200 by 60
                    // button give marginY 70. Taps with x in 110..330 and y in 580..640 then count
                    // as a click.
                    actualX = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetX() : 0;
                    actualY = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetY() : 0;
                    marginX = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetX() : 0;
                    marginY = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetY() + 30 : 0;
                    height = view.Height;
                    width = view.Width;

                    if (e.RawX >= actualX + marginX - 10 && e.RawX <= actualX + marginX + width + 10 && e.RawY >= actualY + marginY + 10 && e.RawY <= actualY + marginY + height + 10)
                        (view as CustomCalloutButton)?.Clicked();
                }

                // Info icons get their area enlarged by 80 by 40, and they open the same handler
                // as tapping the whole window.
                if (view.Tag?.ToString() == "ImageInfo")
                {
                    actualX = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetX() : 0;
                    actualY = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetY() : 0;
                    marginX = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetX() : 0;
                    marginY = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetY() : 0;
                    height = view.Height + 40;
                    width = view.Width + 80;

                    if (e.RawX >= actualX + marginX - 10 && e.RawX <= actualX + marginX + width + 10 && e.RawY >= actualY + marginY + 10 && e.RawY <= actualY + marginY + height + 10)
                    {
                        MapFragment.Instance.InfoWindowClicked(null, new GoogleMap.InfoWindowClickEventArgs(MapWrapperLayout.Marker));
                    }
                }

                if (view.Tag?.ToString() == "ImageInfoFav")
                {
                    actualX = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetX() : 0;
                    actualY = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetY() : 0;
                    marginX = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetX() : 0;
                    marginY = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetY() : 0;
                    height = view.Height + 40;
                    width = view.Width + 80;

                    if (e.RawX >= actualX + marginX - 10 && e.RawX <= actualX + marginX + width + 10 && e.RawY >= actualY + marginY + 10 && e.RawY <= actualY + marginY + height + 10)
                    {
                        MapFragment.Instance.InfoWindowClicked(null, new GoogleMap.InfoWindowClickEventArgs(MapWrapperLayout.Marker));
                    }
                }

                if (view.Tag?.ToString() == "Fav")
                {
                    actualX = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetX() : 0;
                    actualY = view.Parent.Parent is ViewGroup ? (view.Parent.Parent as ViewGroup).GetY() : 0;
                    marginX = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetX() : 0;
                    marginY = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetY() : 0;
                    height = view.Height + 40;
                    width = view.Width + 80;

                    // The favourite icon has the widest slack: 20 px left, right and above, and 40
                    // px below.
                    if (e.RawX >= actualX + marginX - 20 && e.RawX <= actualX + marginX + width + 20 && e.RawY >= actualY + marginY - 20 && e.RawY <= actualY + marginY + height + 40)
                    {
                        FavButtonTapped(Quake);
                    }
                }

                if (view.Tag?.ToString() == "ImageTsunami")
                {
					// The tsunami icon sits one layout deeper, so its offset starts from the
					// great-grandparent.
					actualX = view.Parent.Parent.Parent is ViewGroup ? (view.Parent.Parent.Parent as ViewGroup).GetX() : 0;
					actualY = view.Parent.Parent.Parent is ViewGroup ? (view.Parent.Parent.Parent as ViewGroup).GetY() : 0;
					marginX = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetX() : 0;
					marginY = view.Parent is ViewGroup ? (view.Parent as ViewGroup).GetY() : 0;
					height = view.Height + 40;
					width = view.Width + 80;

					if (e.RawX >= actualX + marginX - 10 && e.RawX <= actualX + marginX + width + 10 && e.RawY >= actualY + marginY - 10 && e.RawY <= actualY + marginY + height + 10)
					{
						btnOpenTsunamiClick(Quake);
					}
				}

            }


        }

        /// <summary>
        /// Walks up the parent chain. It returns the root's position when the root is a
        /// LinearLayout with no id (-1), and (0, 0) otherwise.
        /// </summary>
        private static Tuple<float, float> GetParentOffset(Android.Views.View view)
        {
            for (var parent = view.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.Parent == null && parent is LinearLayout)
                {
                    var layout = parent as Android.Widget.LinearLayout;

                    if (layout.Id == -1)
                    {
                        return new Tuple<float, float>(layout.GetX(), layout.GetY());
                    }
                }
            }
            return new Tuple<float, float>(0, 0);
        }
        #endregion

        public CustomInfoWindowAdapter(MapFragment parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Returning null here leaves the whole frame to GetInfoWindow. If that also returns null,
        /// the map shows its default window.
        /// </summary>
        public View GetInfoContents(Marker marker)
        {
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            // With the fragment detached there is no inflater, so the map falls back to its
            // default window.
            if (_parent.Activity == null)
                return null;

            bool isNotRefresh = !IsRefreshLayout;

            // A full render starts clean: no cached count, no registered views and no tensor
            // image.
            if (!IsRefreshLayout)
                FeltItCount = 0;

            if (!IsRefreshLayout)
            {
                isNotRefresh = true;
                Views = new List<Android.Views.View>();
                TensorBitmap = null;
            }

            QuakeInfo quake = null;
            // The marker's snippet is compared with each quake ID as a string.
            quake = MapFragment.Values?.FirstOrDefault(x => x.ID.ToString() == marker.Snippet);

            // A numeric snippet with no match keeps the previously shown quake. Any other miss
            // sets Quake to null, and the tsunami layout is used.
            if (int.TryParse(marker.Snippet, out _) && quake == null && Quake != null)
            {
                quake = Quake;
            }
            else
            {
                Quake = quake;
            }

            if (quake != null)
            {
                // Clearing the link hides the info button further down for this source.
                if (quake.Source == "SSN")
                    quake.Link = "";

                View vwInfo = _parent.Activity.LayoutInflater.Inflate(Resource.Layout.MapAlert_Custom, null);
                CurrentWindow = vwInfo;

                MapFragment.MapWrapperLayout?.SetMarkerWithInfoWindow(marker, vwInfo);

                // Load data
                TextView title = (TextView)vwInfo.FindViewById(Resource.Id.map_alert_customtitle);
                // Long titles are cut to 70 characters plus an ellipsis, so a 90-character title
                // shows only its first 70.
                if (marker.Title.Length > 70)
                {
                    title.Text = marker.Title.Substring(0, 70) + "...";
                }
                else
                {
                    title.Text = marker.Title;
                }

                TextView source = (TextView)vwInfo.FindViewById(Resource.Id.textSource);
                source.Text = quake.Source;
                Typeface typeFace = source.Typeface;

                // Felt it
                var feltIt = (CustomCalloutButton)vwInfo.FindViewById(Resource.Id.btnFelt);
                feltIt.Name = "Felt";
                feltIt.PressedDrawable = Resource.Drawable.infowindow_button_pressed;

                // On a refresh, the new button takes its text, pressed state, drawable and
                // typeface from the button saved on the full render. On a full render, this button
                // becomes the saved one.
                if (!isNotRefresh)
                {
                    ApplyButtonContent(feltIt, Views);
                }
                else
                {
                    Views.Add(feltIt);
                }

                // A pressed button shows its pressed drawable during ImitateClick. Otherwise
                // SetFeltIt picks the felt or not-felt drawable and the label.
                if (feltIt.IsPressed)
                    feltIt.Background = MapFragment.Instance.Context.GetDrawable(feltIt.PressedDrawable);
                else
                    SetFeltIt(quake, feltIt, IsRefreshLayout);

                feltIt.SetTypeface(typeFace, TypefaceStyle.Normal);

                // Share
                var share = (CustomCalloutButton)vwInfo.FindViewById(Resource.Id.btnShare);
                share.Name = "Share";
                share.Text = Android.App.Application.Context.Resources.GetString(Resource.String.lbl_share);
                share.PressedDrawable = Resource.Drawable.infowindow_button_pressed;

                if (!isNotRefresh)
                {
                    ApplyButtonContent(share, Views);
                }
                else
                {
                    Views.Add(share);
                }

                if (share.IsPressed)
                    share.Background = MapFragment.Instance.Context.GetDrawable(share.PressedDrawable);

                share.SetTypeface(typeFace, TypefaceStyle.Normal);


                // Depth
                source = (TextView)vwInfo.FindViewById(Resource.Id.textDepth);
                ImageView depthImage = (ImageView)vwInfo.FindViewById(Resource.Id.imgDepth);

                // Only the unit label follows CurrentUnits; the value is shown as stored. {0:n0}
                // groups digits and drops decimals, so 1234.6 prints as 1,235 in an English
                // culture.
                string unit = Android.App.Application.Context.Resources.GetString(Resource.String.fmt_KM);
                if (QuakeInfo.CurrentUnits == UnitEnum.Miles)
                {
                    unit = Android.App.Application.Context.Resources.GetString(Resource.String.fmt_Miles);
                }

                source.Text = string.Format("{0:n0} " + unit, quake.Distance);
                // A zero value clears the text and hides the icon. Invisible still keeps the
                // icon's space in the layout.
                if (quake.Distance == 0)
                {
                    source.Text = string.Empty;
                    depthImage.Visibility = ViewStates.Invisible;
                }

                // Distance
                source = (TextView)vwInfo.FindViewById(Resource.Id.textDistance);
                source.Text = string.Format("{0:n0} " + unit, quake.Depth);

                // Time 
                source = (TextView)vwInfo.FindViewById(Resource.Id.textTime);
                source.Text = ImageAdapter.GetTimeDisplay(quake);


                // Views
                source = (TextView)vwInfo.FindViewById(Resource.Id.textViews);
                // This tag is the key ApplyTextViewContent uses to find the saved copy.
                source.Tag = "Views";

                SetViews(quake, source, isRefresh: IsRefreshLayout);

                if (!isNotRefresh)
                {
                    ApplyTextViewContent(source, Views);
                }
                else
                {
                    Views.Add(source);
                }

                // Fav it
                var fav = (ImageView)vwInfo.FindViewById(Resource.Id.map_custom_favbutton);

                // The filled icon marks a quake already in the local favourites.
                if (UserRepository.GetQuakeById(quake.ID) != null)
                {
                    fav.SetImageResource(Resource.Drawable.fav_24);
                }

                fav.Tag = "Fav";

                // Registered on the full render only, so refreshes hit-test the view saved at that
                // time.
                if (isNotRefresh)
                {
                    Views.Add(fav);
                }

                // Image info
                ImageView btnInfo = (ImageView)vwInfo.FindViewById(Resource.Id.map_custom_infobutton);

                btnInfo.Tag = "ImageInfo";

                // When there is no link, the info button is neither hit-tested nor shown.
                if (isNotRefresh && !String.IsNullOrEmpty(quake.Link))
                {
                    Views.Add(btnInfo);
                }

                if (String.IsNullOrEmpty(quake.Link))
                {
                    btnInfo.Visibility = ViewStates.Invisible;
                }
                else
                {
                    btnInfo.Visibility = ViewStates.Visible;
                }

                // Moment Tensor
                ImageView tensorImage = (ImageView)vwInfo.FindViewById(Resource.Id.map_custom_tensorbutton);
                LoadTensorImage(tensorImage, quake, isRefresh: IsRefreshLayout);

                // Tsunami
                ImageView tsunamiImage = (ImageView)vwInfo.FindViewById(Resource.Id.map_custom_tsunami);

                // Shown and hit-tested only for a positive tsunami ID.
                if (quake.TsunamiID.HasValue && quake.TsunamiID.Value > 0)
                {
                    tsunamiImage.Tag = "ImageTsunami";

                    if (isNotRefresh)
                    {
                        Views.Add(tsunamiImage);
                    }

                    tsunamiImage.Visibility = ViewStates.Visible;
                }
                else
                    tsunamiImage.Visibility = ViewStates.Invisible;

                return vwInfo;
            }
            else
            {
                // No quake matched the snippet, so this layout shows the marker's snippet as the
                // date text.
                View vwInfo = _parent.Activity.LayoutInflater.Inflate(Resource.Layout.MapAlert_Tsunami, null);
                CurrentWindow = vwInfo;
                MapFragment.MapWrapperLayout.SetMarkerWithInfoWindow(marker, vwInfo);

                TextView title = (TextView)vwInfo.FindViewById(Resource.Id.map_alert_customtitle);
                title.Text = marker.Title;

                TextView source = (TextView)vwInfo.FindViewById(Resource.Id.tsunamiDate);
                source.Text = marker.Snippet;

                // Image info
                ImageView btnInfo = (ImageView)vwInfo.FindViewById(Resource.Id.map_custom_infobutton);
                btnInfo.Tag = "ImageInfoFav";

                if (isNotRefresh)
                {
                    Views.Add(btnInfo);
                }

                return vwInfo;
            }
        }

        /// <summary>
        /// Looks the tsunami up first in the list cached by TsunamiListFragment, and asks
        /// TsunamiHelper only on a miss. Nothing opens if neither finds it or the quake has no
        /// tsunami ID.
        /// </summary>
        public static void btnOpenTsunamiClick(QuakeInfo quake)
        {
			if (CurrentWindow != null)
			{
				if (quake.TsunamiID.HasValue)
				{
					int tsunamiId = quake.TsunamiID.Value;

					Tsunami result = null;

					if (TsunamiListFragment.RecentTsunamis != null)
					{
						result = TsunamiListFragment.RecentTsunamis.FirstOrDefault(x => x.ID == tsunamiId);
					}

					if (result == null)
					{
						result = TsunamiHelper.GetTsunami(tsunamiId);
					}

					if (result != null)
					{
						// TsunamiInfo.Values is filled before StartActivity, so it is in place
						// when the activity is launched.
						var intent = new Android.Content.Intent(HomeView.Instance, typeof(Activities.TsunamiInfo));
						Activities.TsunamiInfo.Values = new List<Tsunami>
						{
							result
						};

						HomeView.Instance.StartActivity(intent);
					}
				}
			}
		}
	

        /// <summary>
        /// Finds the saved view by matching Tag strings. The first match wins, and nothing changes
        /// when none matches.
        /// </summary>
        private void ApplyTextViewContent(TextView textView, List<View> views)
        {
            var savedTextView = views.FirstOrDefault(x => x.Tag?.ToString() == textView.Tag?.ToString()) as TextView;

            if (savedTextView != null)
            {
                textView.Text = savedTextView.Text;
            }
        }

        /// <summary>
        /// Finds the saved button by matching Name, then copies the state that Clicked and
        /// SetFeltIt change.
        /// </summary>
        private void ApplyButtonContent(CustomCalloutButton btn, List<View> views)
        {
            var savedButton = views.FirstOrDefault(x => (x as CustomCalloutButton)?.Name == btn.Name) as CustomCalloutButton;

            if (savedButton != null)
            {
                btn.Text = savedButton.Text;
                btn.IsPressed = savedButton.IsPressed;
                btn.PressedDrawable = savedButton.PressedDrawable;
                btn.Typeface = savedButton.Typeface;
            }
        }

        /// <summary>
        /// Sets the label and background in one of three ways. After MarkAsFelt it adjusts the
        /// cached count. On a refresh it leaves the copied label alone. On a full render it shows
        /// the quake's own count, then refreshes it in the background.
        /// </summary>
        private void SetFeltIt(QuakeInfo quake, CustomCalloutButton btn, bool isRefresh = false)
        {
            if (SocialHelper.IsQuakeFelt(quake))
                btn.Background = MapFragment.Instance.Context.GetDrawable(Resource.Drawable.googleplus_button_pressed);
            else
                btn.Background = MapFragment.Instance.Context.GetDrawable(Resource.Drawable.googleplus_button_normal);

            if (NeedNotFullFeltItRefresh)
            {
                NeedNotFullFeltItRefresh = false;

                // Example: with FeltItCount at 4, a new felt-it gives 5 and an unmark gives 3.
                if (FeltItIncreased)
                    FeltItCount++;
                else
                    FeltItCount--;

                btn.Text = "  " + MapFragment.Instance.Resources.GetString(Resource.String.lbl_feltit) + ": " + FeltItCount.ToString();

                return;
            }

            if (isRefresh)
                return;

            btn.Text = "  " + MapFragment.Instance.Resources.GetString(Resource.String.lbl_feltit) + (quake.FeltItCount <= 0 ? "" : ": " + GetFormattedValue(quake.FeltItCount));

            // The server is asked only when the local count is zero or less. The result becomes
            // FeltItCount.
            Task.Run(async () =>
            {
                int feltIts;

                if (quake.FeltItCount <= 0)
                {
                    feltIts = await ServiceRepository.GetQuakeFeltIts(quake);
                }
                else
                {
                    feltIts = quake.FeltItCount;
                }

                FeltItCount = feltIts;

                // btn is the button saved in Views on the full render. After its text changes
                // here, Invalidate's refresh copies that text into the redrawn window.
                HomeView.Instance.RunOnUiThread(() =>
                {
                    try
                    {
                        btn.Text = "  " + MapFragment.Instance.Resources.GetString(Resource.String.lbl_feltit) + (FeltItCount <= 0 ? "" : ": " + GetFormattedValue(FeltItCount));

                        if (SocialHelper.IsQuakeFelt(quake))
                            btn.Background = MapFragment.Instance.Context.GetDrawable(Resource.Drawable.googleplus_button_pressed);
                        else
                            btn.Background = MapFragment.Instance.Context.GetDrawable(Resource.Drawable.googleplus_button_normal);

                        Invalidate();
                    }
                    catch { }
                });
            });
        }

        /// <summary>
        /// Shows Views + 1 so the current viewing is counted, then replaces it with the server
        /// count + 1. After that it posts the view and bumps the local count. Refreshes return at
        /// once and leave the text to ApplyTextViewContent.
        /// </summary>
        private async void SetViews(QuakeInfo quake, TextView tv, bool isRefresh = false)
        {
            if (isRefresh)
                return;

            tv.Text = GetFormattedValue(quake.Views + 1);
            int viewsCount = await ServiceRepository.GetQuakeViews(quake);

            // tv is the TextView saved in Views, so the redraw picks up the new text.
            HomeView.Instance.RunOnUiThread(() =>
            {
                tv.Text = GetFormattedValue(viewsCount + 1);
                Invalidate();
            });

            await ServiceRepository.UpdateQuakeViews(quake);
            quake.Views++;
        }

        /// <summary>
        /// Counts above 1000 show whole thousands, truncated: 2500 gives 2K+ and 1000 gives 1000.
        /// Negative values give a dash.
        /// </summary>
        private static string GetFormattedValue(int value)
        {
            if (value > -1)
            {
                if (value > 1000)
                    return (value / 1000).ToString() + "K+";
                else
                    return value.ToString();
            }
            else
                return "-";
        }

        /// <summary>
        /// n of 1 marks the quake felt; any other value unmarks it. The local flag and the redraw
        /// happen first. The server update runs in the background, and its result is not awaited.
        /// </summary>
        public static void MarkAsFelt(int n)
        {
            FeltItIncreased = n == 1;
            SocialHelper.SetQuakeFelt(Quake, n == 1);
            NeedNotFullFeltItRefresh = true;
            Invalidate();

            Task.Run(async () =>
            {
                await ServiceRepository.UpdateQuakeFeltIts(Quake, n);
            });
        }

        public static void FavButtonTapped(QuakeInfo quake)
        {
            // Does nothing while no quake is shown. Otherwise it toggles the given quake in or out
            // of the favourites, then redraws so the icon changes.
            if (Quake == null)
                return;

            Console.WriteLine("FavButtonTapped");

            if (UserRepository.GetQuakeById(quake.ID) != null)
                UserRepository.DeleteFavoriteQuake(quake);
            else
                UserRepository.AddFavoriteQuake(quake);

            Invalidate();
        }

        /// <summary>
        /// The decoded moment tensor image. Refresh renders reuse it, and each full render clears
        /// it.
        /// </summary>
        public static Bitmap TensorBitmap = null;
        private static bool TensorBitmapChanged = false;

        private void LoadTensorImage(ImageView tensorImage, QuakeInfo quake, bool isRefresh = false)
        {
            // The icon is 20 dp, so at density 2.0 it is 40 by 40 pixels.
            float scale = MapFragment.Instance.Context.Resources.DisplayMetrics.Density;

            if (isRefresh)
            {
                if (TensorBitmap != null)
                {
                    TensorBitmapChanged = false;
                    tensorImage.SetImageBitmap(Bitmap.CreateScaledBitmap(TensorBitmap, (int)(20 * scale), (int)(20 * scale), false));
                }
                return;
            }
                

            // A null result still triggers a redraw. Otherwise the bitmap is decoded off the UI
            // thread and applied on it, and the refresh render that follows scales TensorBitmap
            // into the new window.
            Task.Run(async () =>
            {
                var data = await ServiceRepository.GetQuakeMomentTensorImage(quake);
                if (data == null)
                {
                    HomeView.Instance.RunOnUiThread(() =>
                    {
                        Invalidate();
                    });

                    return;
                }

                TensorBitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);

                HomeView.Instance.RunOnUiThread(() =>
                {
                    TensorBitmapChanged = true;
                    tensorImage.SetImageBitmap(Bitmap.CreateScaledBitmap(TensorBitmap, (int)(20 * scale), (int)(20 * scale), false));
                    Invalidate();
                });
            });
        }

        /// <summary>
        /// Relies on ShowInfoWindow calling back into GetInfoWindow before the flag is cleared, so
        /// the redraw runs in refresh mode.
        /// </summary>
        private static void Invalidate()
        {
            IsRefreshLayout = true;
            MapWrapperLayout.Marker?.ShowInfoWindow();
            IsRefreshLayout = false;
        }
    }
}
