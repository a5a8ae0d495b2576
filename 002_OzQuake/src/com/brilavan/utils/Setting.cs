/*
 * Reads and writes string, boolean and string-list values in the app's default shared preferences
 * through AssetsHelper.ApplicationContext, which must be set before any call. Each setter removes
 * the key and puts the new value in one editor, then commits synchronously.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Preferences;

namespace com.brilavan.utils
{
    public class Setting
    {
        public static void SetSetting(string name, string value)
        {
            // Android bug! See http://forums.xamarin.com/discussion/22000/sharedpreferences-putstring-doesnt-work
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            var edit = settings.Edit();
            edit.Remove(name);
            edit.PutString(name, value);
            edit.Commit();
        }

        public static string GetSetting(string name)
        {
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            // Returns null when the key is absent.
            return settings.GetString(name, null);
        }

        public static void SetBooleanSetting(string name, bool value)
        {
            // Android bug! See http://forums.xamarin.com/discussion/22000/sharedpreferences-putstring-doesnt-work
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            var edit = settings.Edit();
            edit.Remove(name);
            edit.PutBoolean(name, value);
            edit.Commit();
        }

        public static bool GetBooleanSetting(string name)
        {
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            // A missing key reads as false, the same as a stored false.
            return settings.GetBoolean(name, false);
        }

        public static List<string> GetListSetting(string name)
        {
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            var stringSet = settings.GetStringSet(name, null);
            // A missing key gives null, not an empty list.
            return stringSet?.ToList();
        }

        public static void SetListSetting(string name, List<string> value)
        {
            var settings = PreferenceManager.GetDefaultSharedPreferences(AssetsHelper.ApplicationContext);
            var edit = settings.Edit();
            edit.Remove(name);
            // Stored as a string set, so order is not kept and duplicates collapse: ["b","a","b"]
            // may read back as ["a","b"].
            edit.PutStringSet(name, value);
            edit.Commit();
        }

    }
}
