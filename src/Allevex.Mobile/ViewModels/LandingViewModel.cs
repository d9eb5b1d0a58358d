/*
 * Landing screen view model: sets the page title, records the screen for analytics and exposes two
 * commands. One command opens the page for joining an existing family and the other opens the page
 * for signing up, both as animated relative Shell routes.
 */
using System;
using System.Windows.Input;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    public class LandingViewModel : BaseViewModel
    {
        private readonly IAllevexSettings _settings
            = DependencyService.Get<IAllevexSettings>();
        private readonly IDialogService _dialog
            = DependencyService.Get<IDialogService>();
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService
            = DependencyService.Get<IFirebaseAnalyticsService>();

        public ICommand JoinNowCommand { get; }
        public ICommand JoinFamilyCommand { get; }

        public LandingViewModel()
        {
            // The title comes from the AppName value inherited from BaseViewModel.
            Title = AppName;

            JoinFamilyCommand = new Command(async () => await Shell.Current.GoToAsync("JoinFamilyPage", true));
            JoinNowCommand = new Command(async () => await Shell.Current.GoToAsync("JoinNowPage", true));
        }

        public void OnAppearing()
        {
            // OnAppearing must be called by the page on each appearance for the screen view to be
            // logged.
            _firebaseAnalyticsService.SetCurrentScreen("landing_page", nameof(LandingViewModel));
        }
    }
}
