using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace com.brilavan.utils
{
    /// <summary>
    /// The app's Application class. AppContext is set once the application is created.
    /// </summary>
    [Application]
    public class MyApplication : Application
    {
        public static Context AppContext;

        public MyApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            AppContext = this;
        }
    }
}
