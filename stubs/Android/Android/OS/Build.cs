// Stand-in for Android.OS.Build: the device's build, a recent Android release on this machine's hardware.
using System.Runtime.InteropServices;

namespace Android.OS
{
    public partial class Build : Java.Lang.Object
    {
        public static string Hardware => RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();

        public partial class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.VanillaIceCream;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        VanillaIceCream = 35,
    }
}
