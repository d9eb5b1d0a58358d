/*
 * Contract for checking and requesting location permission and for opening app settings.
 */
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Permission
{
    public interface IPermissionService
    {
        Task<bool> RequestLocationPermission();

        Task<bool> CheckLocationPermission();

        bool OpenAppSettings();
    }
}
