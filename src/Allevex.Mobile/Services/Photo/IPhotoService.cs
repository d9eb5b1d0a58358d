/*
 * Declares photo operations; taking or picking yields a string, the same type UploadPhotoAsync
 * accepts as its path.
 */
using Allevex.Mobile.Services.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Allevex.Mobile.Services.Photo
{
    public interface IPhotoService
    {
        Task<string> TakePhotoAsync();
        Task<string> PickPhotoAsync();
        Task<ApiResponse> UploadPhotoAsync(string path);
        Task<ImageSource> DownloadPhotoAsync(string uri);
    }
}
