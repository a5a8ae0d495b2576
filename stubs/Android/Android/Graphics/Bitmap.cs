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
            public static readonly Config Alpha8 = new Config("ALPHA_8");
            public static readonly Config Rgb565 = new Config("RGB_565");
            public static readonly Config Argb4444 = new Config("ARGB_4444");
            public static readonly Config Argb8888 = new Config("ARGB_8888");
            readonly string name;
            Config(string name) { this.name = name; }
            public override string ToString() => name;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Png = new CompressFormat("PNG");
            public static readonly CompressFormat Jpeg = new CompressFormat("JPEG");
            public static readonly CompressFormat Webp = new CompressFormat("WEBP");
            readonly string name;
            CompressFormat(string name) { this.name = name; }
            public override string ToString() => name;
        }

        Config config;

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
        public bool IsRecycled { get; private set; }
        public int ByteCount => Width * Height * 4;

        /// <summary>Where the pixels came from: a drawable name, a file name, "bytes", "snapshot"... (for screen dumps).</summary>
        public string Source { get; }

        public Config GetConfig() => config;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(width, height, config ?? Config.Argb8888, true, null);
        }

        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height, source.config, false, source.Source);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            return new Bitmap(dstWidth, dstHeight, src.config, true, src.Source);
        }

        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config ?? this.config, isMutable, Source);

        /// <summary>Writes a blank (transparent PNG, grey JPEG) image of this bitmap's size to the stream.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var bytes = format == CompressFormat.Jpeg ? ImageFiles.BlankJpeg(Width, Height) : ImageFiles.BlankPng(Width, Height);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            return true;
        }

        public void Recycle() => IsRecycled = true;

        public override string ToString() => "bitmap " + Width + "x" + Height + (Source != null ? " (" + Source + ")" : "");
    }

    public partial class BitmapFactory : Java.Lang.Object
    {
        public partial class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public bool InMutable { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        /// <summary>The drawable of that id, read from the installed app's Resources/drawable/&lt;name&gt;.png.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => DecodeResource(res, id, null);

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts)
        {
            string name = res.GetResourceEntryName(id);
            string path = ImageFiles.DrawablePath(name);
            if (path == null)
                return null;
            return Decode(File.ReadAllBytes(path), name, opts);
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            try
            {
                return Decode(File.ReadAllBytes(pathName), System.IO.Path.GetFileName(pathName), opts);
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

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, "bytes", opts);
        }

        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            if (stream == null)
                return null;
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return Decode(ms.ToArray(), "stream", opts);
        }

        static Bitmap Decode(byte[] bytes, string source, Options opts)
        {
            if (!ImageFiles.TryReadSize(bytes, out int w, out int h))
                return null;
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            w = Math.Max(1, w / sample);
            h = Math.Max(1, h / sample);
            if (opts != null)
            {
                opts.OutWidth = w;
                opts.OutHeight = h;
                if (opts.InJustDecodeBounds)
                    return null;
            }
            return new Bitmap(w, h, Bitmap.Config.Argb8888, opts?.InMutable ?? false, source);
        }
    }
}
