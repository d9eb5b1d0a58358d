/*
 * Holds the sign-up screen logic. JoinNowTappedCommand checks the email and password locally,
 * posts them to the auth server, stores the returned id as ReferenceId and moves to PackagesPage.
 * If the post fails, it shows the server's message instead. CheckIfPreviouslyLoggedIn skips this
 * screen when an id is already stored, and SkipClickedCommand goes to JoinFamilyPage.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Allevex.Mobile.Config;
using Allevex.Mobile.Helpers;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Permission;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    /// <summary>
    /// Creates an account on the auth server, then goes on to the packages page.
    /// </summary>
    public class JoinNowViewModel : BaseViewModel
    {
        private const int MinPasswordLength = 7;
        private readonly IAllevexSettings _settings;
        private readonly IHttpService _http;
        private readonly IDialogService _dialog;
        private readonly IPermissionService _permission;
        private string _emailAddress;
        private string _password;
        private bool _invalidCredentials;

        public ICommand JoinNowTappedCommand { get; }
        public ICommand SkipClickedCommand { get; }

        public JoinNowViewModel()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _http = DependencyService.Get<IHttpService>();
            _dialog = DependencyService.Get<IDialogService>();
            _permission = DependencyService.Get<IPermissionService>();

            JoinNowTappedCommand = new Command(async () => await JoinNowAsync());
            SkipClickedCommand = new Command(async () => await Shell.Current.GoToAsync("JoinFamilyPage"));

            // FinishedLoading is computed from IsLoading, so it needs its own change notice each
            // time IsLoading changes. Without it, bindings to FinishedLoading would go stale.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsLoading))
                {
                    OnPropertyChanged(nameof(FinishedLoading));
                }
            };
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(ref _emailAddress, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool InvalidCredentials
        {
            get => _invalidCredentials;
            set => SetProperty(ref _invalidCredentials, value);
        }

        public bool FinishedLoading => !IsLoading;

        /// <summary>
        /// At least 7 characters, with at least one letter and one number (Join.InvalidPasswordBody).
        /// </summary>
        private static bool IsValidPassword(string password)
        {
            // For example, "abc1234" passes, "abc123" is too short and "abcdefg" has no digit.
            // char.IsLetter and char.IsDigit also accept non-ASCII letters and digits.
            return password != null
                && password.Length >= MinPasswordLength
                && password.Any(char.IsLetter)
                && password.Any(char.IsDigit);
        }

        private async Task JoinNowAsync()
        {
            if (!EmailAddressHelper.Validate(EmailAddress) || !IsValidPassword(Password))
            {
                // A failed check returns before anything is sent or IsLoading is set. The flag
                // then stays true until a later join succeeds.
                InvalidCredentials = true;
                return;
            }

            IsLoading = true;
            // AuthUrl is joined to "account" with no separator. The anonymous object is serialised
            // with Email and Password properties.
            var response = await _http.PostJson<string>($"{ConfigContainer.Instance.AuthUrl}account", new
            {
                Email = EmailAddress,
                Password
            });
            if (response.IsSuccess)
            {
                // PackagesPage and the purchase check find the account by this id.
                _settings.ReferenceId = response.Data.Trim();
                InvalidCredentials = false;
                await Shell.Current.GoToAsync("PackagesPage");
            }
            else
            {
                await _dialog.Alert(i18n.Join.LoginError, response.Message);
            }
            IsLoading = false;
        }

        public async Task CheckIfPreviouslyLoggedIn()
        {
            // Any stored id that is not blank or only whitespace counts as logged in.
            if (!string.IsNullOrWhiteSpace(_settings.ReferenceId))
            {
                await Shell.Current.GoToAsync("PackagesPage");
            }
        }

        /// <summary>
        /// Asks for location permission unless it is already granted.
        /// </summary>
        public async Task<bool> CheckLocationsPermissions()
        {
            // Only the when-in-use permission is checked, and the request's result is returned
            // unchanged.
            if (await _permission.CheckLocationWhenInUsePermissions())
            {
                return true;
            }
            return await _permission.RequestLocationPermissions();
        }
    }
}
