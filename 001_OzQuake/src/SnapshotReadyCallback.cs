/*
 * Saves a map snapshot as a JPEG in external storage and records the result in
 * ShareHelperAndroid.ScreenShot. On success that holds the path with true; on any exception it
 * holds null with false.
 */
using System;
using Android.Gms.Maps;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using OzQuake.Helpers;

namespace OzQuake
{
    public class SnapshotReadyCallback : Java.Lang.Object, GoogleMap.ISnapshotReadyCallback
    {
        public void OnSnapshotReady(Bitmap snapshot)
        {
            try
            {
                // The name is local time to the second, so two snapshots in one second share a
                // file, and FileMode.Create overwrites the first.
                var screenShotFile = Android.OS.Environment.ExternalStorageDirectory + "/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
				var outStream = new System.IO.FileStream(screenShotFile, System.IO.FileMode.Create);

				// Quality 100 is the highest JPEG quality.
				snapshot.Compress (Bitmap.CompressFormat.Jpeg, 100, outStream);
				outStream.Close ();

                ShareHelperAndroid.ScreenShot = new Tuple<string, bool>(screenShotFile, true);
            }
            catch
            {
                ShareHelperAndroid.ScreenShot = new Tuple<string, bool>(null, false);
            }
        }
    }
}
