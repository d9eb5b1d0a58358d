/*
 * Contract for panic alerts: looking up the account email, sending and cancelling alerts by email,
 * and mapping a region to an emergency number.
 */
using Allevex.Mobile.Service.Location.Model;
using System.Globalization;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.PanicAlert
{
    public interface IPanicAlertService
    {
        Task<string> GetAccountHolderEmailAddress();
        Task<string> CancelPanicAlert(string email);
        Task<string> SendPanicAlert(string email, LocationsLatLngModel location);

        string RegionToEmergencyContactNumber(RegionInfo region);
    }
}
