/*
 * Thins a location history for display by keeping only the last 24 hours, newest first, and
 * dropping readings that fall closer than the given interval to the last one kept.
 */
using Allevex.Mobile.Service.Location.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Allevex.Mobile.Infrastructure
{
    public static class UiFriendlyLocationsHelper
    {
        public static IList<LocationsLatLngModel> ReduceNumLocations(IEnumerable<LocationsLatLngModel> locations, int intervalInSecs)
        {
            // Each reading is compared with the last reading kept, not the one just before it:
            // with a 60-second interval and readings 0, 30, 60 and 70 seconds older than the
            // newest, the result holds the 0 and 60 readings. An empty input gives an empty list.
            return locations
                .Where(x => x.ReadTime > DateTime.Now.AddHours(-24))
                .OrderByDescending(x => x.ReadTime)
                .Aggregate(new List<LocationsLatLngModel>(), (locationList, location) =>
                {
                    // The newest reading is always kept, so any input with a reading from the last
                    // 24 hours gives at least one item.
                    if (locationList.Count == 0)
                    {
                        locationList.Add(location);
                        return locationList;
                    }
                    // The descending order makes this difference zero or positive, so an interval
                    // of zero or less keeps every reading.
                    if ((locationList.Last().ReadTime - location.ReadTime).TotalSeconds >= intervalInSecs)
                    {
                        locationList.Add(location);
                        return locationList;
                    }

                    return locationList;
                });
        }
    }
}
