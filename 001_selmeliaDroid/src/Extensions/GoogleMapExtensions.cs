/*
 * Moves the map camera to show a set of markers: with none nothing happens, a single marker is
 * centered at zoom 15, and several are fitted into their bounding box.
 */
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

namespace selmelia.Droid.Extensions
{
    public static class GoogleMapExtensions
    {
        public static void ShowAnnotations(this GoogleMap map, System.Collections.Generic.IEnumerable<Marker> markers)
        {
            if (!markers.Any())
            {
                return;
            }

            using (var builder = new LatLngBounds.Builder())
            {
                foreach (var marker in markers)
                {
                    builder.Include(marker.Position);
                }

                var bounds = builder.Build();

                // Count enumerates markers again, as Any and the loop already did, so a lazy
                // sequence is walked three times.
                if (markers.Count() == 1)
                {
                    map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(bounds.Center, 15));
                }
                else
                {
                    // Padding is 0 here.
                    map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 0));
                }
            }
        }
    }
}
