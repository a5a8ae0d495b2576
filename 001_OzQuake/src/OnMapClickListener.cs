/*
 * A map tap away from markers clears the static selected quake, tensor bitmap and marker, so
 * MapWrapperLayout stops forwarding touches to the info window.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace OzQuake
{
    public class OnMapClickListener : Java.Lang.Object, GoogleMap.IOnMapClickListener
    {
        public void OnMapClick(LatLng point)
        {
            CustomInfoWindowAdapter.TensorBitmap = null;
            MapWrapperLayout.Marker = null;
            CustomInfoWindowAdapter.Quake = null;
        }
    }
}
