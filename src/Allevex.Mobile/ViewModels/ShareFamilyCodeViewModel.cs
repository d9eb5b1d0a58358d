/*
 * Shows the stored family code and lets the user share an invitation through the system share
 * sheet. It also provides commands that open the terms and privacy pages. Sharing first logs an
 * analytics event carrying the code, then builds a localized message from settings and
 * configuration.
 */
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Allevex.Mobile.ViewModels
{
    public class ShareFamilyCodeViewModel : BaseViewModel
    {
        private readonly IAllevexSettings _settings;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

        public ICommand TermsClickedCommand { get; }
        public ICommand PrivacyClickedCommand { get; }
        public ICommand ShareCodeCommand { get; }

        public ShareFamilyCodeViewModel()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            ShareCodeCommand = new Command(async () => await ShareCode());
            TermsClickedCommand = new Command(async () => await Launcher.OpenAsync(new Uri(ConfigContainer.Instance.WebUrl + "terms")));
            PrivacyClickedCommand = new Command(async () => await Launcher.OpenAsync(new Uri(ConfigContainer.Instance.WebUrl + "policy")));
        }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("share_family_code", nameof(ShareFamilyCodeViewModel));
        }

        /// <summary>
        /// The code is read from settings and upper-cased on every access, and no change
        /// notification is raised. A null stored code makes ToUpper throw NullReferenceException.
        /// </summary>
        public string FamilyCode => _settings.FamilyCode.ToUpper();

        async Task ShareCode()
        {
            // The upper-cased code is sent as the "code" parameter of the event.
            _firebaseAnalyticsService.SendEvent("shared_code", new Dictionary<string, string> { { "code", FamilyCode } });

            // The text is built as: intro line, blank line, invitation link, then a line built with
            // the ShareText2 format from the code and one with the ShareText3 format from the
            // support email.
            var message = new ShareTextRequest
            {
                Title = string.Format(i18n.Global.ShareTitle, AppName),
                Subject = string.Format(i18n.Global.ShareTitle, AppName),
                Text = string.Format(i18n.Global.ShareText1, AppName) + "\n\n " + _settings.InvitationLink + "\n" + string.Format(i18n.Global.ShareText2, FamilyCode) + " \n" + string.Format(i18n.Global.ShareText3, ConfigContainer.Instance.SupportEmail)
            };

            // Title and Subject use the same formatted string. The platform share UI decides which
            // fields it displays.
            await Share.RequestAsync(message);
        }
    }
}
