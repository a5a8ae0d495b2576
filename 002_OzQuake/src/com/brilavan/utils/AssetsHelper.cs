/*
 * Keeps an app-wide Android Context so that code without one can reach assets and preferences.
 */
using Android.Content;
using Android.Content.Res;

namespace com.brilavan.utils
{
    /// <summary>
    /// https://forums.xamarin.com/discussion/90257/application-context-accessible-from-a-self-maintained-portable-library
    /// </summary>
    public class AssetsHelper
    {
        public static Context ApplicationContext;

        /// <summary>
        /// Throws NullReferenceException until ApplicationContext has been set.
        /// </summary>
        public static AssetManager Assets => ApplicationContext.Assets;
     }
}
