using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Allevex.Mobile.Config;
using Allevex.Mobile.Services.Http;
using Allevex.Mobile.Settings;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Photo
{
    public class PhotoService : IPhotoService
    {
        /// <summary>
        /// Image name of the blank profile picture shipped with the app.
        /// </summary>
        public const string DefaultProfilePicture = "defaultprofile.png";

        private static readonly HttpClient _client = new HttpClient();
        private readonly IAllevexSettings _settings;

        private IHttpService _http => DependencyService.Get<IHttpService>();

        public PhotoService()
        {
            _settings = DependencyService.Get<IAllevexSettings>();
        }

        public async Task<string> TakePhotoAsync()
        {
            await CrossMedia.Current.Initialize();
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            return file?.Path;
        }

        public async Task<string> PickPhotoAsync()
        {
            await CrossMedia.Current.Initialize();
            var file = await CrossMedia.Current.PickPhotoAsync();
            return file?.Path;
        }

        /// <summary>
        /// Sends the picture at path as this device's profile picture. The default picture is no
        /// file, so nothing is sent for it.
        /// </summary>
        public async Task<ApiResponse> UploadPhotoAsync(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return new ApiResponse { Status = HttpStatusCode.NoContent };
            }

            _settings.GetFamilyGuid(out Guid familyId);
            _settings.GetDeviceGuid(out Guid deviceId);
            var picture = Convert.ToBase64String(File.ReadAllBytes(path));

            return await _http.PostJson($"{ConfigContainer.Instance.DeviceUrl}Device/picture", new
            {
                FamilyId = familyId,
                DeviceId = deviceId,
                Picture = picture
            });
        }

        /// <summary>
        /// A member without a picture (empty uri, or none at the CDN) gets the default picture.
        /// </summary>
        public async Task<ImageSource> DownloadPhotoAsync(string uri)
        {
            if (!string.IsNullOrEmpty(uri))
            {
                try
                {
                    var response = await _client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var bytes = await response.Content.ReadAsByteArrayAsync();
                        return ImageSource.FromStream(() => new MemoryStream(bytes));
                    }
                }
                catch (HttpRequestException)
                {
                    // Unreachable CDN: the default picture is shown.
                }
            }
            return ImageSource.FromFile(DefaultProfilePicture);
        }
    }
}
