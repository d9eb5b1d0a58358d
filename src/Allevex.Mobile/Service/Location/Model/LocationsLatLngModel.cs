using System;

namespace Allevex.Mobile.Service.Location.Model
{
    /// <summary>
    /// One location fix as the older screens keep and send it.
    /// </summary>
    public class LocationsLatLngModel
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
        public DateTime ReadTime { get; set; }
    }
}
