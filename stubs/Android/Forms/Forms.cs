// Stands in for Xamarin.Forms.Platform.Android's Forms.Init, FormsMaps.Init and ExportRendererAttribute (the platform services of a headless phone).
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !FormsHost.OnMainThread;

            /// <summary>
            /// Always Light here, whereas on a phone it follows the system's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => FormsHost.Post(action);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public Ticker CreateTicker() => new TimerTicker();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }

            public Color GetNamedColor(string name) => Color.Default;

            // Android's sizes in sp.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // The element type and useOldSizes are ignored here, whereas Forms on Android
                // gives smaller Micro, Small, Medium and Large sizes when old sizes are asked for.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            // Nothing is drawn, so nothing has a size.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore(IsolatedStorageFile.GetUserStoreForApplication());

            public void OpenUriAction(Uri uri)
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString()));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }

            public void QuitApplication()
            {
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => FormsHost.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }
        }

        // The app's isolated storage, as the Android platform gives it (UriImageSource keeps its cache there).
        class IsolatedStore : IIsolatedStorageFile
        {
            readonly IsolatedStorageFile _store;

            public IsolatedStore(IsolatedStorageFile store) => _store = store;

            public Task CreateDirectoryAsync(string path)
            {
                _store.CreateDirectory(path);
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(_store.DirectoryExists(path));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(_store.FileExists(path));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(_store.GetLastWriteTime(path));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access, share));
        }

        // Animation frames, about 60 a second, on the main thread.
        class TimerTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer() => _timer = new Timer(_ => FormsHost.Post(() => SendSignals(-1)), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            ElementType = handler;
            RendererType = target;
        }

        internal Type ElementType { get; }

        internal Type RendererType { get; }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        // The maps stand-in needs no map services set up.
        public static void Init(Context activity, Bundle bundle)
        {
        }
    }
}
