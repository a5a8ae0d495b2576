using Android.App;
using Android.Content;
using Android.Preferences;
using Newtonsoft.Json;

namespace com.brilavan.utils
{
    /// <summary>
    /// Typed settings kept as JSON text in shared preferences. Roaming settings go to their own file
    /// (the one a backup would carry to another device), local ones to the default preferences.
    /// </summary>
    public class DroidSettingService
    {
        const string RoamingSettingsName = "roaming_settings";

        static ISharedPreferences GetPreferences(bool roaming)
        {
            return roaming
                ? Application.Context.GetSharedPreferences(RoamingSettingsName, FileCreationMode.Private)
                : PreferenceManager.GetDefaultSharedPreferences(Application.Context);
        }

        /// <summary>
        /// A setting never stored reads as the type's default (false for bool).
        /// </summary>
        public T GetSetting<T>(string key, bool roaming)
        {
            var text = GetPreferences(roaming).GetString(key, null);
            return text == null ? default(T) : JsonConvert.DeserializeObject<T>(text);
        }

        public void SetSetting<T>(string key, T value, bool roaming)
        {
            var editor = GetPreferences(roaming).Edit();
            editor.PutString(key, JsonConvert.SerializeObject(value));
            editor.Commit();
        }
    }
}
