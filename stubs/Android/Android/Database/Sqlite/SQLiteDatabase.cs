// Stand-in for the Android.Database.Sqlite namespace; the app's own tables use SQLite-net, so only the type the namespace needs to exist.
namespace Android.Database.Sqlite
{
    public partial class SQLiteDatabase : Java.Lang.Object
    {
    }
}
