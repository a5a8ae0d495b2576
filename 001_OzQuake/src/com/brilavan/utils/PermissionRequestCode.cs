using Android.OS;
using Android.App;
using Android.Content;

using Manifest = Android.Manifest;
using Android;

namespace com.brilavan.utils
{
    //Permission request constants that identify the requesting intent back to the requesting activity
    public enum PermissionRequestCode
    {
        EXTERNAL_STORAGE = 175,
        /// <summary>
        /// These follow 175, so CAMERA_ACCESS is 176 and FINE_AND_COURSE_LOCATION is 177.
        /// </summary>
        CAMERA_ACCESS,
        FINE_AND_COURSE_LOCATION
    }

}
