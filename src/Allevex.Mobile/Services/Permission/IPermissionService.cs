/*
 * Declares a contract for checking and requesting location permission asynchronously, with each
 * returning a bool, plus a way to open permission settings.
 */
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Permission
{
    public interface IPermissionService
    {
        Task<bool> CheckLocationPermissions();
        /// <summary>
        /// Covers the when-in-use level, apart from CheckLocationPermissions.
        /// </summary>
        Task<bool> CheckLocationWhenInUsePermissions();
        Task<bool> RequestLocationPermissions();
        Task<bool> RequestWhenInUseThenAlwaysPermissions();
        /// <summary>
        /// Unlike the other members, this one is synchronous and returns no result.
        /// </summary>
        void OpenPermissionSettings();
    }
}
