// Stand-in for Android.Graphics.Bitmap and BitmapFactory of Mono.Android: a bitmap knows its size (read from the
// PNG/JPEG/GIF header) and where it came from; no pixel is kept. Compress writes a valid blank image of that size.
using System;
using System.IO;

namespace Android.Graphics
{
    public partial class Bitmap : Java.Lang.Object
    {
        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config("ARGB_8888");
            readonly string name;
            Config(string name) { this.name = name; }
            public override string ToString() => name;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            readonly string name;
            CompressFormat(string name) { this.name = name; }
            public override string ToString() => name;
        }

        readonly Config config;

        internal Bitmap(int width, int height, Config config, bool mutable, string source)
        {
            Width = width;
            Height = height;
            this.config = config;
            IsMutable = mutable;
            Source = source;
        }

        public int Width { get; }
        public int Height { get; }
        public bool IsMutable { get; }

        /// <summary>Where the pixels came from: a drawable or file name, "bytes", "map snapshot"... (for screen dumps).</summary>
        internal string Source { get; }

        public Config GetConfig() => config;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(dstWidth, dstHeight, src.config, true, src.Source);
        }

        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config ?? this.config, isMutable, Source);

        /// <summary>Writes a blank image (transparent PNG, grey JPEG) of this bitmap's size to the stream.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var bytes = format == CompressFormat.Jpeg ? ImageFiles.BlankJpeg(Width, Height) : ImageFiles.BlankPng(Width, Height);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            return true;
        }

        public override string ToString() => "bitmap " + Width + "x" + Height + (Source != null ? " (" + Source + ")" : "");
    }

    public partial class BitmapFactory : Java.Lang.Object
    {
        /// <summary>The drawable of that id, read from the installed app's Resources/drawable/&lt;name&gt;.png.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            string name = res.GetResourceEntryName(id);
            string path = ImageFiles.DrawablePath(name);
            return path == null ? null : Decode(File.ReadAllBytes(path), name);
        }

        /// <summary>The image file's bitmap, or null when it cannot be read or decoded (as Android's).</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            try
            {
                return Decode(File.ReadAllBytes(pathName), System.IO.Path.GetFileName(pathName));
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, "bytes");
        }

        static Bitmap Decode(byte[] bytes, string source) =>
            ImageFiles.TryReadSize(bytes, out int w, out int h) ? new Bitmap(w, h, Bitmap.Config.Argb8888, false, source) : null;
    }
}
