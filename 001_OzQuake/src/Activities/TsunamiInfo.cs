/*
 * Hosts a map fragment for a list of tsunamis and handles the action bar. The static Values list
 * must be set before the activity is created, because OnCreate hands it to the fragment. The web
 * button opens the fragment's Url in a browser.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Flurry.Analytics;
using OzQuake.Helpers;

namespace OzQuake.Activities
{
	[Activity(Label = "TsunamiInfo")]
	public class TsunamiInfo : BaseActivity
	{
		public static List<Tsunami> Values { get; set; }
		TsunamiMapFragment _fragment;
		protected override int LayoutResource
		{
			get { return Resource.Layout.tsunamiinfo; }
		}

		protected override async void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_fragment = new TsunamiMapFragment();
			TsunamiMapFragment.Values = TsunamiInfo.Values;
			SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container, _fragment).Commit();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.view_on_web_button)
			{
				if (!string.IsNullOrEmpty(TsunamiMapFragment.Url))
				{
					BrowserButtonClick(TsunamiMapFragment.Url);
				}
				return true;
			}

			// Any other item, Up included, pops one fragment off the back stack, or closes the
			// activity when none is left.
			if (SupportFragmentManager.BackStackEntryCount > 0)
				SupportFragmentManager.PopBackStack();
			else
				this.Finish();
			return true;
		}

		void BrowserButtonClick(string url)
		{
			var uri = Android.Net.Uri.Parse(url);
			Intent intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);

			FlurryAgent.LogEvent("Opened web browser");
		}

	}
}
