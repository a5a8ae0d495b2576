// Stand-in for Android.OS.Build: the device's build, a recent Android release on this machine's hardware.
using System.Runtime.InteropServices;

namespace Android.OS
{
    public partial class Build : Java.Lang.Object
    {
        public static string Hardware => RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();
        public static string Model => "OzQuake stand-in device";
        public static string Manufacturer => "AndroidHost";

        public partial class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.VanillaIceCream;
            public static string Release => "15";
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        VanillaIceCream = 35,
    }
}
