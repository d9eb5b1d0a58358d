using System.Security.Principal;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Device
{
    /// <summary>
    /// Register and Activate report their outcome as bool. Unregister returns nothing, so callers
    /// get no result from it.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Register the device via API.
        /// </summary>
        Task<bool> Register();

        /// <summary>
        /// Unregister the device
        /// </summary>
        void Unregister();

        /// <summary>
        /// Activate the device via server. 
        /// The server call may fail only on connectivity issues - never because of wrong PIN or CUID. 
        /// Wrong PIN or CUID may be treated as a possible security risk and should silently disable the device.
        /// </summary>
        /// <param name="pin">The device service provider can set this 4digit PIN.</param>
        Task<bool> Activate(string pin);

        /// <summary>
        /// Register the device for notificaions at our server. Required to accept Push notifications 
        /// from our server. The device is identified by its CUID. This call may return True, False or throw
        /// an exception depending on the current device status and connectivity. Failure to register is usually 
        /// caused by: Expired CUID (We reject all registrations 12h after the initial creation of the CUID), 
        /// device is not activated or revoked (The service provider has to intervene), and server connectivity issues.
        /// </summary>
        Task<bool> RegisterForNotifications();
    }
}
