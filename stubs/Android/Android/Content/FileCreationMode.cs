// Stand-in for Android.Content.FileCreationMode: the mode of a context's files and preferences.
namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }
}
