/*
 * Contract that takes an email and a collection of location models and asynchronously returns a
 * string result.
 */
using Allevex.Mobile.Service.Location.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.ShareLocation
{
    public interface IShareLocationService
    {
        Task<string> ShareLocations(string email, ICollection<LocationsLatLngModel> locations);
    }
}
