/*
 * Describes one stay of a device at a place in its location history and builds the text shown for
 * it. Times are stored as given and converted to local time only when they are formatted.
 */
using System;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class LocationHistoryEntryModel
    {
        public Guid DeviceId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public DateTime? FromTime { get; set; }
        public DateTime? ToTime { get; set; }

        /// <summary>
        /// A missing ToTime means the stay is still going on, so the end shows the Now text instead
        /// of a clock time.
        /// </summary>
        public string ToTimeLabel => ToTime.HasValue ? ToTime.Value.ToLocalTime().ToString("HH:mm") : i18n.Global.Now;
        public string Label
        {
            get
            {
                if(IsLatest)
                {
                    // A start on today's local date shows only the time, an earlier start shows
                    // the weekday and time, such as Tuesday 14:05, and no start uses the
                    // since-today text.
                    if(FromTime.HasValue)
                    {
                        // Today is the local day, as shown.
                        if (FromTime.Value.ToLocalTime().Date == DateTime.Now.Date)
                            return string.Format(i18n.Global.NearSince, Place, FromTime.Value.ToLocalTime().ToString("HH:mm"));
                        return string.Format(i18n.Global.NearSince, Place, FromTime.Value.ToLocalTime().ToString("dddd HH:mm"));

                    }
                    return string.Format(i18n.Global.NearSinceToday, Place);
                } else
                {
                    return string.Format(i18n.Global.NearFromTo,
                        Place, 
                        FromTime.Value.ToLocalTime().ToString("HH:mm"),
                        ToTime.Value.ToLocalTime().ToString("HH:mm"));
                }
            }
        }
        public int BatteryLevel { get; set; }
        public string Place { get; set; }
        public bool IsLatest { get; set; }
        public Xamarin.Forms.Color RouteColor { get; set; }
    }
}
