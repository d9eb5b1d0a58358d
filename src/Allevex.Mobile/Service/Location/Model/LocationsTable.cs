using System;
using SQLite;

namespace Allevex.Mobile.Service.Location.Model
{
    /// <summary>
    /// SQLite row of a stored location; Sent marks the rows already uploaded.
    /// </summary>
    public class LocationsTable
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public DateTime ReadTime { get; set; }
        public bool Sent { get; set; }
    }
}
