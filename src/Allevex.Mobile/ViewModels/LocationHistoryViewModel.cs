/*
 * Loads one device's location history, groups its entries by day and exposes the selected day's
 * entries to the page. Setting Date replaces Locations, and every Locations assignment raises
 * LocationsUpdated. So the map redraws after GetLocations, after a day is picked, or when the same
 * day is picked again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Settings;
using Xamarin.Forms;

namespace Allevex.Mobile.ViewModels
{
    /// <summary>
    /// One member's stays, grouped by local day. DeviceId, DeviceName and Color come from the
    /// route.
    /// </summary>
    public class LocationHistoryViewModel : BaseViewModel
    {
        private readonly IAllevexSettings _settings;
        private readonly IDeviceLocationService _deviceLocation;
        private readonly IDeviceService _device;
        private readonly IDialogService _dialog;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private IEnumerable<IGrouping<string, LocationHistoryEntryModel>> _dates
            = new List<IGrouping<string, LocationHistoryEntryModel>>();
        private IGrouping<string, LocationHistoryEntryModel> _date;
        private IEnumerable<LocationHistoryEntryModel> _locations = new List<LocationHistoryEntryModel>();
        private Color _color;
        private string _deviceName;
        private Guid _deviceId;

        /// <summary>
        /// Raised whenever Locations changes, so the page redraws the map.
        /// </summary>
        public event EventHandler LocationsUpdated;

        public LocationHistoryViewModel()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _deviceLocation = DependencyService.Get<IDeviceLocationService>();
            _device = DependencyService.Get<IDeviceService>();
            _dialog = DependencyService.Get<IDialogService>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
        }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("location_history", nameof(LocationHistoryViewModel));
        }

        /// <summary>
        /// Loads the history and selects the newest day. A failed load keeps what was shown.
        /// </summary>
        public async Task GetLocations()
        {
            IsLoading = true;
            // Without a stored family id, nothing is requested and only the loading flag changes.
            if (_settings.GetFamilyGuid(out Guid familyId))
            {
                var response = await _deviceLocation.GetGroupedLocationHistory(familyId, DeviceId);
                // The day keys come from ToString with the current culture. ToLocalTime treats a
                // FromTime of unspecified kind as UTC.
                if (response.IsSuccess)
                {
                    // Newest first; a stay with no start time is the current one, so it counts as
                    // today.
                    Dates = response.Data
                        .OrderByDescending(x => x.FromTime ?? DateTime.MaxValue)
                        .GroupBy(x => (x.FromTime?.ToLocalTime() ?? DateTime.Now).ToString("ddd d MMM"))
                        .ToList();
                    // GroupBy keeps the order in which each key first appears, and the sorted
                    // order within a group, so the first group is the newest day. For example, a
                    // stay with no start, one started at 10:00 today and one started at 08:00
                    // yesterday give two groups, with today's holding the first two. An empty
                    // result makes Date null and Locations an empty list.
                    Date = Dates.FirstOrDefault();
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// Asks first, then removes the member from the family and goes back to Home.
        /// </summary>
        public async Task DeleteDevice()
        {
            // Query uses the default OK and Cancel labels from IDialogService, and a false answer
            // stops here.
            if (!await _dialog.Query(i18n.Global.Remove, string.Format(i18n.Global.RemoveDeviceQuestion, DeviceName)))
            {
                return;
            }

            // With no stored family id, a confirmed delete does nothing and shows no message.
            if (_settings.GetFamilyGuid(out Guid familyId))
            {
                var response = await _device.DeleteDevice(familyId, DeviceId);
                if (response.IsSuccess)
                {
                    // ".." goes back one level in Shell navigation.
                    await Shell.Current.GoToAsync("..");
                }
                else
                {
                    await _dialog.Alert(i18n.Global.Error, response.Message);
                }
            }
        }

        public IEnumerable<IGrouping<string, LocationHistoryEntryModel>> Dates
        {
            get => _dates;
            set => SetProperty(ref _dates, value);
        }

        public IGrouping<string, LocationHistoryEntryModel> Date
        {
            get => _date;
            set
            {
                // Locations is reassigned even when SetProperty finds the same group, so picking
                // the same day again still redraws. A null group gives an empty list rather than
                // null.
                SetProperty(ref _date, value);
                Locations = value?.ToList() ?? new List<LocationHistoryEntryModel>();
            }
        }

        public IEnumerable<LocationHistoryEntryModel> Locations
        {
            get => _locations;
            set
            {
                // The event fires after the field is set, whether or not SetProperty saw a change.
                SetProperty(ref _locations, value);
                LocationsUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        /// <summary>
        /// GetLocations and DeleteDevice both send this id together with the stored family id.
        /// </summary>
        public Guid DeviceId
        {
            get => _deviceId;
            set => SetProperty(ref _deviceId, value);
        }
    }
}
