/*
 * Converts a list of model coordinates into a list of map LatLng points, one per coordinate and in
 * the same order.
 */
using selmelia.Core.Model;
using MvvmCross.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;

using Android.Gms.Maps.Model;


namespace selmelia.Droid.Converter
{
    public class CoordinateValueToLatLng : MvxValueConverter<List<Coordinate>, List<LatLng>>
    {
        protected override List<LatLng> Convert(List<Coordinate> value, Type targetType, object parameter, CultureInfo culture)
        {
            List<LatLng> latLngList = new List<LatLng>();

            // An empty list gives an empty result list; a null list throws when it is enumerated.
            foreach (var element in value)
            {
                latLngList.Add(new LatLng(element.Latitude, element.Longitude));
            }

            return latLngList;
        }
    }
}
