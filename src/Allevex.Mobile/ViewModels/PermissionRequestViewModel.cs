/*
 * Backs the location permission screen. Each time the screen appears, it logs the screen and
 * requests location permissions. The single command opens the platform settings so the user can
 * grant them there.
 */
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Permission;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    public class PermissionRequestViewModel : BaseViewModel
    {
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly IPermissionService _permissionService;

        public ICommand OpenSettingsCommand { get; }

        public PermissionRequestViewModel()
        {
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            _permissionService = DependencyService.Get<IPermissionService>();
            // The command runs synchronously, and nothing is awaited.
            OpenSettingsCommand = new Command(() => _permissionService.OpenPermissionSettings());
        }

        public  async Task OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("permission_request", nameof(PermissionRequestViewModel));
            await _permissionService.RequestLocationPermissions();
        }
    }
}
