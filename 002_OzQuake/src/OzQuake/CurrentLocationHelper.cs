/*
 * Returns the current position as a MyPlace labelled with MyPlace.CurrentLocationLabel.
 */
using System;
using Android.OS;
using OzQuake;

namespace OzQuake
{
    public class CurrentLocationHelper
    {
        public static MyPlace GetCurrentLocation()
        {
            double latitude = 0;
            double longitude = 0;
            // When the hardware name contains either string, fixed coordinates replace the
            // QuakeInfo values; the else branch is the one the code marks as a real device.
            if (Build.Hardware.Contains("golfdish") || Build.Hardware.Contains("vbox86"))
            {
                latitude = -35.398773193359375;
                longitude = 149.07601928710938;
            }
            else // real device
            {
                latitude = QuakeInfo.CurrentLatitude;
                longitude = QuakeInfo.CurrentLongitude;
            }
            var locationLabel = MyPlace.CurrentLocationLabel;
            return new MyPlace(locationLabel, latitude, longitude);
        }
    }
}
