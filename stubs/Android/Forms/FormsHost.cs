// Stands in for the Android UI thread and the Forms platform's view of the app: the shown page, open alerts and maps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.Gms.Maps;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;

namespace Xamarin.Forms.Platform.Android
{
    public static class FormsHost
    {
        static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        static readonly Thread _thread;
        static readonly List<AlertRequest> _alerts = new List<AlertRequest>();
        static readonly ConditionalWeakTable<Map, MapRenderer> _renderers = new ConditionalWeakTable<Map, MapRenderer>();
        static readonly ConditionalWeakTable<Page, object> _watched = new ConditionalWeakTable<Page, object>();
        static Context _activity;
        static volatile bool _running;
        static int _requests;

        static FormsHost()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
            // No dialog opens here: each alert or action sheet stays in _alerts until
            // AlertRequest.Answer closes it.
            MessagingCenter.Subscribe<Page, AlertArguments>(_alerts, "Xamarin.SendAlert", (page, alert) => Open(new AlertRequest(alert)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_alerts, "Xamarin.ShowActionSheet", (page, sheet) => Open(new AlertRequest(sheet)));
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref _requests);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref _requests);
                    }));
            }));
        }

        public static Application App { get; private set; }

        // The shown page: the top modal page, else the Shell's current page.
        public static Page CurrentPage
        {
            get
            {
                var main = App?.MainPage;
                if (main == null)
                    return null;
                var modals = main.Navigation.ModalStack;
                var page = modals.Count > 0 ? modals[modals.Count - 1] : main is Shell shell ? shell.CurrentPage : main;
                while (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                return page;
            }
        }

        public static AlertRequest Alert
        {
            get
            {
                lock (_alerts)
                    return _alerts.LastOrDefault();
            }
        }

        public static IEnumerable<(Map Map, GoogleMap Native)> Maps
        {
            get
            {
                foreach (var map in Descendants(CurrentPage).OfType<Map>())
                    if (_renderers.TryGetValue(map, out var renderer))
                        yield return (map, renderer.Native);
            }
        }

        internal static bool OnMainThread => Thread.CurrentThread == _thread;

        internal static void Post(Action action) => _queue.Add(action);

        public static void Invoke(Action action)
        {
            if (OnMainThread)
            {
                action();
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        // True once the main thread has had nothing to do and no HTTP request was in flight for 150 ms.
        public static bool WaitIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            var idleSince = TimeSpan.MinValue;
            while (clock.Elapsed < timeout)
            {
                if (_queue.Count == 0 && !_running && Volatile.Read(ref _requests) <= 0)
                {
                    if (idleSince == TimeSpan.MinValue)
                        idleSince = clock.Elapsed;
                    else if (clock.Elapsed - idleSince >= TimeSpan.FromMilliseconds(150))
                        return true;
                }
                else
                {
                    idleSince = TimeSpan.MinValue;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                _running = true;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone this would end the app.
                    Console.Error.WriteLine("[Android] unhandled exception on the main thread: " + e);
                }
                _running = false;
            }
        }

        // What the Forms platform does when an activity loads the app (FormsAppCompatActivity.LoadApplication).
        internal static void Load(Application application, Context activity)
        {
            App = application;
            _activity = activity;
            // A new app shows none of the dialogs of one loaded before it.
            lock (_alerts)
                _alerts.Clear();
            application.PageAppearing += (sender, page) => Shown(page);
            if (application.MainPage is Shell shell)
            {
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentItem) || e.PropertyName == nameof(Shell.CurrentState))
                        CreateShellContent(shell);
                };
                CreateShellContent(shell);
            }
            application.MainPage.IsPlatformEnabled = true;
            // Start is sent as soon as the app loads, whereas on a phone it waits for the activity
            // to start.
            application.SendStart();
            ((IPageController)application.MainPage).SendAppearing();
        }

        // As the Shell renderer does: the visible ShellContent gets its page.
        static void CreateShellContent(Shell shell)
        {
            var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
            if (content != null)
                ((IShellContentController)content).GetOrCreateContent().IsPlatformEnabled = true;
        }

        // A page is shown: it has a platform, and each of its maps a renderer, also when its content changes later.
        static void Shown(Page page)
        {
            page.IsPlatformEnabled = true;
            if (!_watched.TryGetValue(page, out _))
            {
                _watched.Add(page, null);
                page.DescendantAdded += (sender, e) => AttachMaps(page);
            }
            AttachMaps(page);
        }

        static void AttachMaps(Element root)
        {
            foreach (var map in Descendants(root).OfType<Map>())
            {
                if (_renderers.TryGetValue(map, out _))
                    continue;
                var renderer = (MapRenderer)Activator.CreateInstance(RendererType(map.GetType()), _activity);
                _renderers.Add(map, renderer);
                renderer.SetElement(map);
                // The map is handed over at once here, whereas on a phone the Google map comes
                // later through the map-ready callback.
                renderer.Ready(new GoogleMap());
            }
        }

        // The renderer exported for the type or its nearest base type, else the plain one.
        static Type RendererType(Type elementType)
        {
            var exports = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToList();
            for (var type = elementType; type != null; type = type.BaseType)
            {
                var export = exports.FirstOrDefault(e => e.ElementType == type && typeof(MapRenderer).IsAssignableFrom(e.RendererType));
                if (export != null)
                    return export.RendererType;
            }
            return typeof(MapRenderer);
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            if (element == null)
                yield break;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        static void Open(AlertRequest alert)
        {
            lock (_alerts)
                _alerts.Add(alert);
        }

        internal static void Close(AlertRequest alert)
        {
            lock (_alerts)
                _alerts.Remove(alert);
        }

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => FormsHost.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> _next;

            public Observer(Action<T> next)
            {
                _next = next;
            }

            public void OnNext(T value) => _next(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }

    // An open alert or action sheet, until one of its buttons is pressed.
    public class AlertRequest
    {
        readonly Action<string> _answer;

        internal AlertRequest(AlertArguments alert)
        {
            Title = alert.Title;
            Message = alert.Message;
            Buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToList();
            _answer = button => alert.SetResult(button == alert.Accept);
        }

        internal AlertRequest(ActionSheetArguments sheet)
        {
            Title = sheet.Title;
            Buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).ToList();
            _answer = sheet.SetResult;
        }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        public void Answer(string button)
        {
            if (!Buttons.Contains(button))
                throw new ArgumentException($"No button \"{button}\"");
            FormsHost.Close(this);
            _answer(button);
        }
    }
}
