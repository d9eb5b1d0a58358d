using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Permission
{
    public class PermissionService : IPermissionService
    {
        /// <summary>
        /// Prompts only when the status is not already Granted. The dictionary returned by
        /// RequestPermissionsAsync is read by the Location key, so the requested and read
        /// permissions must stay the same.
        /// </summary>
        public async Task<bool> RequestLocationPermission()
        {
            var locationPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
            if (locationPermission != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                locationPermission = results[Plugin.Permissions.Abstractions.Permission.Location];
            }

            return (locationPermission == PermissionStatus.Granted);
        }

        /// <summary>
        /// Only reads the status and never prompts. Anything other than Granted, including Unknown
        /// or Restricted, returns false.
        /// </summary>
        public async Task<bool> CheckLocationPermission()
        {
            var locationPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
            return (locationPermission == PermissionStatus.Granted);
        }

        /// <summary>
        /// Returns the plugin's result for whether the settings page was opened.
        /// </summary>
        public bool OpenAppSettings()
        {
            return CrossPermissions.Current.OpenAppSettings();
        }
    }
}
