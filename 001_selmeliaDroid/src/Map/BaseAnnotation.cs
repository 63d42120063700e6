/*
 * Base type for map markers: it holds a position whose coordinates may be null, and an icon that
 * only subclasses assign through the protected setter.
 */
using Android.Gms.Maps.Model;
using selmelia.Core.Model;

namespace selmelia.Droid.Map
{
    public abstract class BaseAnnotation
    {
        public double? Latitude { get; }
        public double? Longitude { get; }
        public BitmapDescriptor Icon { get; protected set; }

        protected BaseAnnotation(double? latitude, double? longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }
    }
}
