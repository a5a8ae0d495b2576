// Stand-in for Android.App.Application (UI part): the binding constructor Xamarin app classes chain to.
using System;
using Android.Runtime;

namespace Android.App
{
    public partial class Application
    {
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }
    }
}
