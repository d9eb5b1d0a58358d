/*
 * Wraps Xamarin.Essentials location permission calls and returns true from the status checks and
 * most requests only when the platform reports Granted. The check methods only read the status and
 * never prompt. RequestLocationPermissions uses a stored preference flag to choose between showing
 * the system dialog and opening the app's settings page. RequestWhenInUseThenAlwaysPermissions
 * asks for foreground access first and asks for background access only once that is granted.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Allevex.Mobile.Services.Permission
{
    public class PermissionService : IPermissionService
    {
        public async Task<bool> CheckLocationPermissions()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();

            if (status == PermissionStatus.Granted) return true;
            return false;
        }

        public async Task<bool> CheckLocationWhenInUsePermissions()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status == PermissionStatus.Granted) return true;
            return false;
        }

        public async Task<bool> RequestLocationPermissions()
        {
            // The preference defaults to true when unset, so the first call always reaches the
            // dialog; after that the dialog shows only when the platform says a rationale should
            // be shown.
            if (Permissions.ShouldShowRationale<Permissions.LocationAlways>() || Preferences.Get("UserBlockedPermissionDialog", true))
            {
                var status = await Permissions.RequestAsync<Permissions.LocationAlways>();

                // Cleared whatever the user chose, so later calls depend on ShouldShowRationale
                // alone.
                Preferences.Set("UserBlockedPermissionDialog", false);
                if (status == PermissionStatus.Granted) return true;
                return false;
            }
            else
            {
                OpenPermissionSettings();
                // True is returned here without reading the status, so it only means the settings
                // page was opened.
                return true;
            }
        }

        public void OpenPermissionSettings()
        {
            AppInfo.ShowSettingsUI();
        }

        public async Task<bool> RequestWhenInUseThenAlwaysPermissions()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            if(status != PermissionStatus.Granted)
            {
                return false;
            }

            // Reached only with WhenInUse granted; a denial at either step yields false.
            var alwaysStatus = await Permissions.RequestAsync<Permissions.LocationAlways>();

            if (alwaysStatus == PermissionStatus.Granted) 
                return true;
            return false;
        }
    }
}
