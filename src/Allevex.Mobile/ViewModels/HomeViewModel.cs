/*
 * Drives the home screen by loading the user's group, turning each member into a map-ready model
 * with colour, photo and pin, and handling panic alerts, navigation and a collapsible bottom
 * panel. GetDevices checks the stored device and family ids, starts a group-name refresh and
 * builds all members in parallel through BuildDeviceAsync before ordering them by last update. A
 * bad id, or the current device missing from the server list, sends the user through
 * LoggedOutLogic, which clears settings but keeps the family code for rejoining. PanicClicked
 * reads the Devices list that GetDevices fills, so it depends on a prior load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Dialog;
using Allevex.Mobile.Services.Locations;
using Allevex.Mobile.Services.Permission;
using Allevex.Mobile.Services.PushNotification;
using Allevex.Mobile.Settings;
using Allevex.Mobile.Views;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Services.Firebase;
using Allevex.Mobile.Services.Photo;
using System.Drawing;
using Map = Xamarin.Essentials.Map;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Locations.Messages;
using Allevex.Mobile.Controls;

namespace Allevex.Mobile.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// Every service is resolved once in the constructor from DependencyService and is never
        /// replaced afterwards.
        /// </summary>
        private readonly IAllevexSettings _settings;
        private readonly IDeviceService _device;
        private readonly IDeviceNotificationService _deviceNotification;
        private readonly IDeviceGroupService _deviceGroup;
        private readonly IDialogService _dialog;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private readonly ILocationTrackerService _locationTracker;
        private readonly ILocationSyncService _locationSync;
        private readonly IPermissionService _permission;
        private readonly IPhotoService _photo;

        /// <summary>
        /// Backing field for Devices. It is null until the first successful GetDevices and then
        /// holds members newest LastUpdate first.
        /// </summary>
        private IEnumerable<DeviceModel> _devices;
        /// <summary>
        /// Backing field for GroupName. GetGroupName sets it from settings after each call, whether
        /// or not the server call succeeded.
        /// </summary>
        private string _groupName;

        public HomeViewModel()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _device = DependencyService.Get<IDeviceService>();
            _deviceGroup = DependencyService.Get<IDeviceGroupService>();
            _deviceNotification = DependencyService.Get<IDeviceNotificationService>();
            _dialog = DependencyService.Get<IDialogService>();
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            _locationTracker = DependencyService.Get<ILocationTrackerService>();
            _locationSync = DependencyService.Get<ILocationSyncService>();
            _permission = DependencyService.Get<IPermissionService>();
            _photo = DependencyService.Get<IPhotoService>();

            Title = AppName;

            // These relative Shell routes push each page on top of home instead of replacing the
            // navigation stack.
            SettingsPageClickedCommand = new Command(async () => await Shell.Current.GoToAsync(nameof(SettingsPage)));
            NotificationsPageClickedCommand = new Command(async () => await Shell.Current.GoToAsync(nameof(NotificationsPage)));
            PlacesPageClickedCommand = new Command(async () => await Shell.Current.GoToAsync(nameof(PlacesPage)));
            PanicClickedCommand = new Command(async () => await PanicClicked());
            ShareCodeClickedCommand = new Command(async () => await Shell.Current.GoToAsync(nameof(ShareFamilyCodePage)));
            ToggleBottomPanelCommand = new Command(() => ToggleBottomPanel());

            // The panel starts at the default star weight, which ToggleBottomPanel compares
            // against to decide the current state.
            BottomPanelHeight = new GridLength(DefaultBottomPanelHeight, GridUnitType.Star);
        }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("home", "HomeViewModel");
        }

        public async Task GetDevices()
        {
            // A call made while a load is running returns at once, so overlapping fetches cannot
            // race to set Devices.
            if (IsLoading) { return; }
            IsLoading = true;

            // Both ids come from settings, and a value that does not parse as a Guid is treated as
            // a logged-out state.
            var groupId = Guid.Empty;
            var deviceId = Guid.Empty;
            if (!_settings.GetDeviceGuid(out deviceId))
            {
                // IsLoading is cleared before the dialog is awaited so the screen does not stay in
                // its loading state while the user reads the message.
                IsLoading = false;
                await LoggedOutLogic(i18n.Home.YouLoggedOut, $"DeviceId is not a GUID: {_settings.DeviceId}");
                return;
            }
            if (!_settings.GetFamilyGuid(out groupId))
            {
                IsLoading = false;
                await LoggedOutLogic(i18n.Home.YouLoggedOut, $"FamilyId is not a GUID: {_settings.FamilyId}");
                return;
            }
            _deviceNotification.NotifyGroup(deviceId, NotificationAction.GetLocations);

            // The group-name refresh runs alongside the device fetch and is not awaited, so
            // GroupName may update after Devices.
            GetGroupName(groupId).ConfigureAwait(false);

            var response = await _device.GetDevices(groupId);
            if (response.IsSuccess)
            {
                // Members are built concurrently, and the index picks each colour, so colours
                // follow the server's order and not the later sort. For example, with 3 colours
                // the member at index 4 gets colour 1.
                var deviceTasks = response.Data
                    .Select((device, index) => BuildDeviceAsync(device, index));
                var results = await Task.WhenAll(deviceTasks);
                // Members that failed to build come back as the server's model.
                Devices = results.OrderByDescending(p => p.LastUpdate);
                IsLoading = false;

                // If the server list lacks this device, the device has been taken out of the group
                // and the user is logged out with the removal message.
                if (!Devices.Any(x => x.Id == deviceId))
                {
                    await LoggedOutLogic(i18n.Home.YouRemoved, $"DeviceId not returned from server: {deviceId.ToString()}");
                }
            }
            else
            {
                IsLoading = false;
                await _dialog.Alert("Error", i18n.Home.SomethingWentWrong);
            }
            // This makes IsLoading end false on every path that reaches here, including the
            // success path after LoggedOutLogic.
            IsLoading = false;
        }

        /// <summary>
        /// Starts the photo download first so it overlaps the location work, then fills a new model
        /// from the server values. For the phone's own entry it prefers a live fix when permission
        /// is granted. Members whose location is over a day old come back as the server's model
        /// unchanged, without the list colour or the downloaded photo.
        /// </summary>
        private async Task<DeviceModel> BuildDeviceAsync(DeviceModel device, int index)
        {
            try
            {
                var photoTask = _photo.DownloadPhotoAsync(device.ImageUrl);
                var deviceLocation = new DeviceLocationModel
                {
                    Lat = device.Lat.GetValueOrDefault(),
                    Lng = device.Lng.GetValueOrDefault(),
                    BatteryLevel = device.BatteryLevel.GetValueOrDefault(),
                    Place = device.Place,
                    ReadTime = device.LocationReadTime ?? DateTime.MinValue,
                };

                // Only the current device gets a live fix, and every other member keeps the
                // server's last reported position.
                if (_settings.DeviceId == device.Id.ToString())
                {
                    if (await _permission.CheckLocationWhenInUsePermissions())
                    {
                        var currentLocation = await _locationTracker.GetLocationAsync(GeolocationAccuracy.Best);
                        if (currentLocation != null)
                        {
                            // The live fix replaces the whole server location, including its read
                            // time, so this device normally passes the one-day age check below.
                            deviceLocation = currentLocation;
                            _locationSync.SyncLocationsAsync();
                        }
                    }
                }

                // The pin built here uses the server's colour. It is replaced further down by one
                // that uses the assigned list colour.
                var deviceModel = new DeviceModel
                {
                    Color = ColourList.Colours[index % ColourList.Colours.Count],
                    Image = await photoTask,
                    Id = device.Id,
                    LastestAppVersion = device.LastestAppVersion,
                    CustomPin = new CustomPin
                    {
                        Type = PinType.Place,
                        Colour = device.Color,
                        Label = $"{device.Name ?? i18n.Home.Unknown}",
                        Position = new Position((double)deviceLocation.Lat, (double)deviceLocation.Lng),
                        Address = device.Place,
                        Url = "",
                        ImageUri = device.ImageUrl
                    },
                    IsMe = _settings.DeviceId == device.Id.ToString()
                };

                // The stale cutoff is 24 hours before UtcNow. A missing LocationReadTime became
                // DateTime.MinValue above, so such a member always counts as stale and gets the
                // server model back.
                if (deviceLocation.ReadTime < DateTime.UtcNow.AddDays(-1))
                {
                    return device;
                }

                deviceModel.Name = device.Name;
                deviceModel.SystemVendor = device.SystemVendor;
                deviceModel.SystemVersion = device.SystemVersion;
                deviceModel.LocationReadTime = deviceLocation.ReadTime;
                deviceModel.Lat = deviceLocation.Lat;
                deviceModel.Lng = deviceLocation.Lng;
                deviceModel.BatteryLevel = deviceLocation.BatteryLevel;
                deviceModel.Place = deviceLocation.Place;
                // LastUpdate is the key for the descending sort in GetDevices.
                deviceModel.LastUpdate = deviceLocation.ReadTime;
                // The pin is rebuilt with the list colour and the position, which may be live.
                deviceModel.CustomPin = new CustomPin
                {
                    Type = PinType.Place,
                    Colour = deviceModel.Color,
                    Label = $"{device.Name ?? i18n.Home.Unknown}",
                    Position = new Position((double)deviceLocation.Lat, (double)deviceLocation.Lng),
                    Address = device.Place,
                    Url = "",
                    ImageUri = device.ImageUrl
                };

                return deviceModel;
            }
            catch (Exception ex)
            {
                // Any failure is reported and yields the server's model, so one bad member does
                // not fail the whole Task.WhenAll.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "BuildDeviceAsync" },
                    { "DeviceId", device.Id.ToString() }
                });
                return device;
            }
        }

        /// <summary>
        /// Reports the reason, shows the message, wipes all settings and routes to the landing
        /// page. The family code is read before Clear and written back afterwards, so a user who
        /// had a code lands on JoinFamilyPage with that code passed in the query instead of
        /// starting over.
        /// </summary>
        private async Task LoggedOutLogic(string errorMessage, string debugMessage)
        {
            var familyCode = _settings.FamilyCode;
            var trackException = new Exception(debugMessage);
            Crashes.TrackError(trackException, new Dictionary<string, string>
                {
                    { "Where", "Home.GetDevices" },
                    { "FamilyCode", familyCode },
                    { "DeviceName", _settings.DeviceName }
                });

            await _dialog.Alert(i18n.Home.Sorry, errorMessage);
            _settings.Clear();

            if (string.IsNullOrWhiteSpace(familyCode))
            {
                // The absolute route (///) resets the Shell navigation stack to the landing page.
                await Shell.Current.GoToAsync($"///{nameof(LandingPage)}");
            }
            else
            {
                _settings.FamilyCode = familyCode;
                await Shell.Current.GoToAsync($"///{nameof(LandingPage)}/{nameof(JoinFamilyPage)}?familyCode={familyCode}");
            }
        }

        /// <summary>
        /// Stored values change only when they differ from the server's, and an empty invitation
        /// link from the server never overwrites a stored one. On failure the previously stored
        /// name is still published.
        /// </summary>
        private async Task GetGroupName(Guid groupId)
        {
            var result = await _deviceGroup.GetDeviceGroupAsync(new DeviceGroupQueryModel
            {
                Id = groupId,
            });

            if (result.IsSuccess)
            {
                if (_settings.GroupName != result.Data.Name)
                {
                    _settings.GroupName = result.Data.Name;
                }
                if (_settings.InvitationLink != result.Data.InvitationLink && !string.IsNullOrWhiteSpace(result.Data.InvitationLink))
                {
                    _settings.InvitationLink = result.Data.InvitationLink;
                }
            }
            
            GroupName = _settings.GroupName;
        }

        public ICommand NotificationsPageClickedCommand { get; }
        public ICommand SettingsPageClickedCommand { get; }
        public ICommand PlacesPageClickedCommand { get; }
        public ICommand ShareCodeClickedCommand { get; }

        public ICommand PanicClickedCommand { get; }
        public async Task PanicClicked()
        {
            try
            {
                _firebaseAnalyticsService.SendEvent("panic tapped");
                // A group of one has nobody to alert. If Devices is still null because no load has
                // run, this throws and ends in the catch below.
                if (Devices.Count() <= 1)
                {
                    await _dialog.Alert(i18n.Home.PanicWasntSend, i18n.Home.PanicAloneInGroup);
                    return;
                }
                // Check permissions
                if (!await _permission.CheckLocationWhenInUsePermissions())
                {
                    await _dialog.Alert(i18n.Home.PanicFailed, i18n.Home.PanicGrantPerm);
                    await _permission.RequestLocationPermissions();
                }
                
                var lastknownLoc = await _locationTracker.GetLocationAsync(GeolocationAccuracy.Best);
                // A null fix leads to a second prompt and one retry, and a fix that is still null
                // aborts without sending.
                if (lastknownLoc == null)
                {
                    await _dialog.Alert(i18n.Home.PanicFailed, i18n.Home.PanicGrantPermOrActivate);
                    var permissionGranted = await _permission.RequestLocationPermissions();
                    if (permissionGranted)
                    {
                        lastknownLoc = await _locationTracker.GetLocationAsync(GeolocationAccuracy.Best);
                    }
                }
                if (lastknownLoc == null)
                {
                    await _dialog.Alert(i18n.Home.PanicFailed, i18n.Home.PanicGrantPermOrActivate);
                    return;
                }

                // The localised body template receives the device name, the place and the read
                // time of the fix, in that argument order.
                var sent = await _deviceNotification.NotifyGroup(new DeviceGroupNotificationModel
                {
                    SourceDeviceId = _settings.DeviceId,
                    TargetFamilyId = _settings.FamilyId,
                    Title = i18n.Home.PanicNotificationTitle,
                    Body = string.Format(i18n.Home.PanicNotificationBody, _settings.DeviceName, lastknownLoc.Place, lastknownLoc.ReadTime)
                });
                // When the server rejects the alert, the user sees the server's own message.
                if (!sent.IsSuccess)
                {
                    await _dialog.Alert(i18n.Home.PanicWasntSend, sent.Message);
                    return;
                }
                await _dialog.Alert(i18n.Home.PanicSentTitle, i18n.Home.PanicSentBody);
            }
            catch (Exception ex)
            {
                // Any exception is reported to App Center and shown as a generic failure, so the
                // command never throws into the UI.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Where", "Home.PanicClicked" }
                });
                await _dialog.Alert(i18n.Home.PanicWasntSend, i18n.Global.SomethingWentWrong);
            }
        }
        public async Task AlternatePermissionFlow()
        {
            _firebaseAnalyticsService.SendEvent("permission tutorial tapped");
            await Shell.Current.GoToAsync(nameof(PermissionRequestPage));
        }

        public async Task ViewDevice(DeviceModel device)
        {
            _firebaseAnalyticsService.SendEvent("view device tapped");
            // The colour is passed as eight uppercase hex digits of its ARGB value, so opaque red
            // becomes FFFF0000.
            await Shell.Current.GoToAsync($"{nameof(LocationHistoryPage)}?deviceId={device.Id}&deviceName={device.Name}&colour={device.Color.ToArgb():X8}");
        }

        public async Task OpenDirections(DeviceModel device)
        {
	        // Opens the platform maps app with driving directions to the member's last known
	        // position.
	        var location = new Location((double)device.Lat, (double)device.Lng);
            var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving };
	
	        await Map.OpenAsync(location, options);
        }

        public IEnumerable<DeviceModel> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public async Task StartLocationTracking()
        {
            // Android starts tracking through a MessagingCenter message picked up by platform
            // code, and other platforms start the tracker directly.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                MessagingCenter.Send(new StartServiceMessage(), "ServiceStarted");
            }
            else
            {
                await _locationTracker.StartTracking();
            }
        }

        public async Task<bool> HasInternetConnection()
        {
            // Only full internet access counts. ConstrainedInternet, Local or None show the alert
            // and return false.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            await _dialog.Alert(i18n.Home.NoInternetTitle, i18n.Home.NoInternetBody);
            return false;
        }
        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        /// <summary>
        /// Star weight of the expanded panel. ToggleBottomPanel treats any other height as
        /// collapsed.
        /// </summary>
        private const double DefaultBottomPanelHeight = 4000;

        private GridLength _bottomPanelHeight;
        private bool _bottomPanelHidden = false;  
        public GridLength BottomPanelHeight
        {
            get => _bottomPanelHeight;
            set => SetProperty(ref _bottomPanelHeight, value);
        }
        public bool BottomPanelHidden
        {
            get => _bottomPanelHidden;
            set => SetProperty(ref _bottomPanelHidden, value);
        }

        public ICommand ToggleBottomPanelCommand { get; }
        public void ToggleBottomPanel()
        {
            // An expanded panel (4000*) collapses to 1*, and any other height, including one set
            // elsewhere, expands back to 4000*.
            if (BottomPanelHeight.Value == DefaultBottomPanelHeight)
            {
                BottomPanelHeight = new GridLength(1, GridUnitType.Star);
                BottomPanelHidden = true;
            }
            else
            {
                BottomPanelHeight = new GridLength(DefaultBottomPanelHeight, GridUnitType.Star);
                BottomPanelHidden = false;
            }
        }
    }
}
