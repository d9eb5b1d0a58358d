/*
 * Edits this device's name, the group name and the profile photo. The constructor fills the
 * editable properties from stored settings. The pick and take commands replace PhotoPath only when
 * a path comes back. UpdateSettings sends the name edit to the server and uploads the photo if it
 * differs from the stored image. On success it copies the names back to settings and returns to
 * the home page.
 */
using Allevex.Mobile.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Allevex.Mobile.Settings;
using Allevex.Mobile.Services.DeviceGroup;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.Services.Dialog;
using Xamarin.Essentials;
using Allevex.Mobile.i18n;
using Allevex.Mobile.Services.Photo;
using Allevex.Mobile.Services.Firebase;

namespace Allevex.Mobile.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private readonly IAllevexSettings _settings;
        private readonly IDialogService _dialog;
        private readonly IDeviceService _device;
        private readonly IPhotoService _photoService;
        private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;
        private Guid _deviceId;
        private string _deviceName;
        private string _photoPath;
        private string _groupName;

        public ICommand UpdateSettingsCommand { get; }
        public ICommand SetProfilePictureCommand { get; }
        public ICommand TakeProfilePictureCommand { get; }

        public SettingsViewModel()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
            _dialog = DependencyService.Get<IDialogService>();
            _device = DependencyService.Get<IDeviceService>();
            _photoService = DependencyService.Get<IPhotoService>();

            SetProfilePictureCommand = new Command(async () => await SetPhotoAsync());
            TakeProfilePictureCommand = new Command(async () => await TakePhotoAsync());
            _firebaseAnalyticsService = DependencyService.Get<IFirebaseAnalyticsService>();
            UpdateSettingsCommand = new Command(async () => await UpdateSettings());
            GroupName = _settings.GroupName;
            DeviceName = _settings.DeviceName;
            PhotoPath = _settings.DeviceImage;
        }

        private async Task SetPhotoAsync()
        {
            var photoPath = await _photoService.PickPhotoAsync();

            // An empty or null path, such as from a cancelled picker, keeps the current photo.
            if (!string.IsNullOrEmpty(photoPath))
            {
                PhotoPath = photoPath;
            }
        }

        private async Task TakePhotoAsync()
        {
            var photoPath = await _photoService.TakePhotoAsync();

            if(!string.IsNullOrEmpty(photoPath))
            {
                PhotoPath = photoPath;
            }
        }

        public void OnAppearing()
        {
            _firebaseAnalyticsService.SetCurrentScreen("settings", nameof(SettingsViewModel));
        }

        private async Task UpdateSettings()
        {
            IsLoading = true;
            // The request reads the backing fields, so it sends the current names. Guid.Parse
            // throws FormatException if the stored DeviceId or FamilyId is not a valid GUID
            // string.
            var editResult = await _device.EditDevice(new DeviceEditModel { DeviceId = Guid.Parse(_settings.DeviceId), FamilyId = Guid.Parse(_settings.FamilyId), DeviceName = _deviceName, FamilyName = _groupName });

            // The photo upload and its confirmation alert run before the edit result is checked,
            // so they happen whether or not the name edit succeeded.
            if (PhotoPath != _settings.DeviceImage)
            {
                await _photoService.UploadPhotoAsync(PhotoPath);
                await _dialog.Alert(i18n.Settings.ProfilePictureUpdatedTitle, i18n.Settings.ProfilePictureUpdatedBody, "OK");
            }
            
            // Settings are updated only on success, and IsLoading is reset in both branches after
            // the navigation or alert completes.
            if (editResult.IsSuccess)
            {
                _settings.DeviceName = DeviceName;
                _settings.GroupName = GroupName;
                // The absolute route resets the Shell stack to HomePage, and passing false turns
                // off the transition animation.
                await Shell.Current.GoToAsync($"///HomePage", false);
                IsLoading = false;
            }
            else
            {
                await _dialog.Alert(i18n.Global.Error ,editResult.Message, "OK");
                IsLoading = false;
            }
        }

        public Guid DeviceId
        {
            get => _deviceId;
            set => SetProperty(ref _deviceId, value);
        }

        public string DeviceName
        {
            get => _deviceName;
            set => SetProperty(ref _deviceName, value);
        }

        public string PhotoPath
        {
            get => _photoPath;
            set => SetProperty(ref _photoPath, value);
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }
    }
}
