/*
 * Carries one position reading for a device to the device API. It is built either empty or from a
 * stored Location.
 */
using System;
using Allevex.Mobile.Config;
using Allevex.Mobile.Data;
using Allevex.Mobile.Helpers;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
   public class DeviceLocationModel
    {
        public DeviceLocationModel()
        {
        }

        /// <summary>
        /// Latitude and longitude are cast to decimal, and Timestamp and ReadTime both take the
        /// location's timestamp; DeviceId and AppVersion stay at their defaults for the caller to
        /// fill.
        /// </summary>
        public DeviceLocationModel(Location location)
        {
            Lat = (decimal)location.Latitude;
            Lng = (decimal)location.Longitude;
            Timestamp = location.Timestamp;
            ReadTime = location.Timestamp;
            BatteryLevel = location.BatteryLevel;
            Place = location.Place;
        }
        public Guid DeviceId { get; set; }
        public decimal Lat { get; set; }
        public decimal Lng { get; set; }
        public DateTime Timestamp { get; set; }
        public DateTime ReadTime { get; set; }
        public int BatteryLevel { get; set; }
        public string Place { get; set; }
        public string AppVersion { get; set; }        
    }
}
