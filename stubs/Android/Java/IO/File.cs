// Stand-in for java.io.File of Mono.Android: a path on the device (here under the device's data folder).
namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public File(File dir, string name) : this(System.IO.Path.Combine(dir.AbsolutePath, name)) { }
        public File(string dir, string name) : this(System.IO.Path.Combine(dir, name)) { }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || System.IO.Directory.Exists(AbsolutePath);
        public bool IsDirectory => System.IO.Directory.Exists(AbsolutePath);
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        public override string ToString() => AbsolutePath;
    }
}
