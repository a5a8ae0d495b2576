// Stand-in for Android.Content.Context: the app's handle on its host. Members live in partial files by area.
namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
    }
}
