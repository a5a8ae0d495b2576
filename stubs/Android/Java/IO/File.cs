// Stand-in for java.io.File of Mono.Android: a path on the device (here under the device's data folder).
namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

        public string AbsolutePath { get; }
        public override string ToString() => AbsolutePath;
    }
}
