/*
 * Keeps a per-device record of which quake IDs the user has marked as felt. The IDs live in a
 * static list that is loaded lazily from the app's private shared preferences, where they are
 * stored as JSON, and written back after each change. IsQuakeFelt and SetQuakeFelt load the list
 * on first use. SetQuakeFelt adds IDs at the front or removes them and then saves, and saving
 * trims the list to its 20 newest entries.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using System;
using System.Collections.Generic;
using Java.Lang;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.Text;
using Android.Graphics;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace OzQuake
{
    public static class SocialHelper
    {
        /// <summary>
        /// Holds the newest ID first. It stays null until the first load.
        /// </summary>
        private static List<int> feltItList;

        private static bool SaveFeltItList()
        {
            // Drops entries from the tail, which are the oldest because new IDs are inserted at
            // index 0. For example, with 21 items the loop runs once with i = 20, which leaves 20.
            if (feltItList?.Count > 20)
            {
                for (int i = feltItList.Count - 1; i >= 20; i--)
                {
                    feltItList.RemoveAt(i);
                }
            }
            string json = JsonConvert.SerializeObject(feltItList);
            var editor = Android.App.Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).Edit();
            editor.PutString("FeltItList", json);
            return editor.Commit();
        }

        private static bool GetFeltItList()
        {
            // The list is created before the try, so callers can index it even when reading or
            // parsing fails.
            if (feltItList == null)
            {
                feltItList = new List<int>();
            }

            try
            {
                var json = Android.App.Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private).GetString("FeltItList", string.Empty);
                if (string.IsNullOrEmpty(json))
                {
                    feltItList.Clear();
                }
                else
                {
                    // PopulateObject appends the parsed IDs to the existing list rather than
                    // replacing it.
                    JsonConvert.PopulateObject(json, feltItList);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool IsQuakeFelt(QuakeInfo quake)
        {
            if (feltItList == null)
                GetFeltItList();

            return feltItList.IndexOf(quake.ID) >= 0;
        }

        public static bool SetQuakeFelt(QuakeInfo quake, bool felt)
        {
            if (feltItList == null)
                GetFeltItList();

            if (felt)
            {
                // An ID that is already present returns true without writing to preferences again.
                if (feltItList.IndexOf(quake.ID) >= 0)
                    return true;

                feltItList.Insert(0, quake.ID);
            }
            else
            {
                var index = feltItList.IndexOf(quake.ID);
                // Unmarking an ID that is not in the list counts as success, and nothing is saved.
                if (index < 0)
                    return true;
                else
                    feltItList.RemoveAt(index);
            }

            return SaveFeltItList();
        }
    }
}
