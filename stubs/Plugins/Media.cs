// Stands in for Plugin.Media: picking or taking a photo returns the picture the phone was given, or none.
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class PickMediaOptions
    {
    }

    public class StoreCameraMediaOptions
    {
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();

        // The picture file the phone was given (its "photo PATH" command); null when none.
        public static string GivenPicturePath { get; set; }
    }

    public class MediaImplementation
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(GivenPicture());

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(GivenPicture());

        static MediaFile GivenPicture()
        {
            return CrossMedia.GivenPicturePath == null ? null : new MediaFile(CrossMedia.GivenPicturePath);
        }
    }
}
