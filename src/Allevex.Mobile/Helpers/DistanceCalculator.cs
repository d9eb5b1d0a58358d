/*
 * Computes great-circle distances with the haversine formula and derives a map region (a centre
 * point plus a span in miles) that covers a set of positions. CalculateRegion takes the bounding
 * box of the positions and passes its opposite corners to CalcDistance, while ToRadian and
 * DiffRadian supply the degree-to-radian conversions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Maps;

namespace Allevex.Mobile.Helpers
{
    public static class DistanceCalculator
    {
        public const double EarthRadiusInMiles = 3956.0;
        public const double EarthRadiusInKilometers = 6367.0;

        public static double ToRadian(double val)
        {
            return (Math.PI / 180) * val;
        }

        public static double DiffRadian(double val1, double val2)
        {
            return ToRadian(val2) - ToRadian(val1);
        }

        public static (Position position, double distance) CalculateRegion(
            IEnumerable<Position> positions)
        {
            // With no positions, the region falls back to a centre at 0,0 and a span of 10000
            // miles.
            if (!positions.Any())
            {
                return (new Position(0,0), 10000);
            }

            double maxLatitude = positions.Max(x => x.Latitude);
            double minLatitude = positions.Min(x => x.Latitude);
            double maxLongitude = positions.Max(x => x.Longitude);
            double minLongitude = positions.Min(x => x.Longitude);

            // The centre is the box midpoint: latitudes 10 and 20 with longitudes 30 and 40 give
            // (15, 35).
            var selectedPosition = new Position((minLatitude + maxLatitude) / 2,
                                                (minLongitude + maxLongitude) / 2);
           
            // The span is the box diagonal from its minimum corner to its maximum corner, always
            // in miles.
            double distance = CalcDistance(minLatitude, minLongitude, maxLatitude, maxLongitude,
                                           GeoCodeCalcMeasurement.Miles);
            return (selectedPosition, distance);
        }

        public static double CalcDistance(
            double lat1,
            double lng1,
            double lat2, 
            double lng2,
            GeoCodeCalcMeasurement m)
        {
            // Any measurement other than Kilometers uses the mile radius.
            double radius = EarthRadiusInMiles;
            if (m == GeoCodeCalcMeasurement.Kilometers)
            {
                radius = EarthRadiusInKilometers;
            }

            // Haversine distance; the Min(1, ...) keeps Asin's argument in range when rounding
            // pushes it just above 1.
            return radius * 2 *
                Math.Asin(Math.Min(1, Math.Sqrt((Math.Pow(Math.Sin(DiffRadian(lat1, lat2) / 2.0), 2.0) +
                                                 Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) *
                                                 Math.Pow(Math.Sin(DiffRadian(lng1, lng2) / 2.0), 2.0)))));
        }
    }
}
