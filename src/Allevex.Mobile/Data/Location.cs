using System;
using SQLite;

namespace Allevex.Mobile.Data
{
    /// <summary>
    /// A fix kept on the device until it has been sent to the server.
    /// </summary>
    public class Location
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public int BatteryLevel { get; set; }
        public string Place { get; set; }
        public bool Sent { get; set; }
    }
}
