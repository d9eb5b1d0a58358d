/*
 * Loads the notification list for the device and family stored in settings and exposes a flag for
 * the empty state. Refresh runs on each appearance and from the refresh command. It sets IsBusy
 * while it runs and decides NoNotifications from whatever list is held after the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    public class NotificationsPageViewModel : BaseViewModel
    {
        private readonly IDeviceService _device = DependencyService.Get<IDeviceService>();
        private readonly IDeviceNotificationService _deviceNotification = DependencyService.Get<IDeviceNotificationService>();
        private readonly IAllevexSettings _settings = DependencyService.Get<IAllevexSettings>();
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
        private IEnumerable<NotificationModel> _notifications;

        private bool _noNotifications;
        private bool _isBusy;

        public ICommand RefreshAlertsCommand { get; }

        public NotificationsPageViewModel()
        {
            RefreshAlertsCommand = new Command(async () => await Refresh());
        }


        /// <summary>
        /// async void lets the page call this without awaiting; the refresh continues after
        /// OnAppearing returns.
        /// </summary>
        public async void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("Notifications", nameof(NotificationsPageViewModel));
            await Refresh();
        }

        public async Task Refresh()
        {
            IsBusy = true;
            // The empty state is assumed first and cleared only when a non-empty list is
            // confirmed. If a guid is missing, or the list is null or empty, the flag stays true.
            NoNotifications = true;
            // Both ids must parse from settings; if either is missing, no request is made and the
            // current list is left unchanged.
            if (_settings.GetDeviceGuid(out var deviceGuid) && _settings.GetFamilyGuid(out var familyId))
            {
                var result = await _deviceNotification.GetNotifications(familyId, deviceGuid);
                if (result.IsSuccess)
                {
                    // When the request fails, the earlier list is kept, and the check below
                    // decides the flag from that older data.
                    Notifications = result.Data;
                }

                if (Notifications != null && Notifications.Any())
                {
                    NoNotifications = false;
                }
            }
            IsBusy = false;
        }


        public IEnumerable<NotificationModel> Notifications { get => _notifications; private set => SetProperty(ref _notifications, value); }
        public bool NoNotifications { get => _noNotifications; set => SetProperty(ref _noNotifications, value); }
        public bool IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
    }
}
