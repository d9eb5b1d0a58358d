/*
 * Contract for sending the locations held in storage, reporting the outcome as a bool.
 */
using Allevex.Mobile.Service.Location.Model;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Location
{
    public interface ILocationSendService
    {
        Task<bool> SendStoredLocationsAsync();
    }
}
