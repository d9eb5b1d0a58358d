/*
 * Pairs a collection of recipient strings with the location readings to share with them.
 */
using Allevex.Mobile.Service.Location.Model;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Allevex.Mobile.Models
{
    public class ShareLocationModel
    {
        public ICollection<string> Recipients { get; set; }
        public ICollection<LocationsLatLngModel> Locations { get; set; }
    }
}
