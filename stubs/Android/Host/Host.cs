// Part of the stand-in Android host: where the installed app and its data live on this machine.
using System;
using System.IO;

namespace AndroidHost
{
    public static partial class Host
    {
        /// <summary>The installed app: its Resources/, Assets/ and Properties/AndroidManifest.xml (ANDROID_APP_DIR, else beside the program).</summary>
        public static string AppDir =>
            Environment.GetEnvironmentVariable("ANDROID_APP_DIR") ?? AppContext.BaseDirectory;

        /// <summary>The device's data folder for the app: preferences, Personal folder, external storage (ANDROID_DATA_DIR, else ./data).</summary>
        public static string DataDir
        {
            get
            {
                var dir = Path.GetFullPath(Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? "data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>A line of the device's own output, set apart from the app's logging.</summary>
        public static Action<string> Output = line => Console.WriteLine("[device] " + line);

        public static void Print(string line) => Output(line);
    }
}
