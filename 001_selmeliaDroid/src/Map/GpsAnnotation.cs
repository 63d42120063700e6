/*
 * Map marker for the user's own position, built from a Coordinate with a fixed drawable icon.
 */
using Android.Gms.Maps.Model;
using selmelia.Core.Model;

namespace selmelia.Droid.Map
{
	public class GpsAnnotation : BaseAnnotation
	{
		public GpsAnnotation(Coordinate teaser) : base(
			latitude: teaser.Latitude,
			longitude: teaser.Longitude)
        {
			var resourceId = Droid.Resource.Drawable.icon_my_position;
			// The icon is built once, from the drawable resource id, when the marker is
			// constructed.
			Icon = BitmapDescriptorFactory.FromResource(resourceId);
		}
    }
}
