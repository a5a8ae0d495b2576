// Stand-in for Android.Preferences.PreferenceManager: the default shared preferences ("<package>_preferences").
using Android.Content;

namespace Android.Preferences
{
    public partial class PreferenceManager : Java.Lang.Object
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            // Null context means the application context; Android throws.
            context = context ?? Android.App.Application.Context;
            return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
