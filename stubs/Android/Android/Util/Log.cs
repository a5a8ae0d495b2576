// Stand-in for Android.Util.Log: logcat lines go to the app's console output.
using System;

namespace Android.Util
{
    public static partial class Log
    {
        static int Write(string level, string tag, string msg)
        {
            Console.WriteLine(level + "/" + tag + ": " + msg);
            // Returns 0, where Android returns the bytes written.
            return 0;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
    }
}
