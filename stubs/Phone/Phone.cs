// Stands in for the phone: launches the app's main activity, shows its screens as text and takes touches and phone events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Map = Xamarin.Forms.Maps.Map;
using Xamarin.Forms.Platform.Android;

namespace Allevex.Phone
{
    public class Phone
    {
        static readonly TimeSpan IdleTimeout = TimeSpan.FromSeconds(20);
        // Commands that touch the screen; each closes the open info window.
        static readonly string[] Touches = { "tap", "type", "answer", "back", "pull", "move", "marker" };
        int _intentsSeen;
        // The info window of the touched marker, shown until the next touch.
        (GoogleMap Map, Marker Marker, string[] Texts) _window;

        public void Start(string dataFolder)
        {
            if (dataFolder != null)
                PhoneState.DataFolder = dataFolder;
            var activity = Assembly.Load("Allevex.Mobile.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            FormsHost.Invoke(() => PhoneSystem.Launch(activity));
            FormsHost.WaitIdle(IdleTimeout);
        }

        // The user leaves the app.
        public void Stop()
        {
            FormsHost.WaitIdle(IdleTimeout);
            FormsHost.Invoke(() => FormsHost.App?.SendSleep());
        }

        public string Run(string command)
        {
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            string result = null;
            try
            {
                if (verb == "screen")
                    FormsHost.WaitIdle(IdleTimeout);
                FormsHost.Invoke(() => result = Execute(verb, rest));
                // A touch whose target is not shown yet ("no ...", "nothing ...") waits for it, up to the idle timeout.
                var clock = Stopwatch.StartNew();
                while (Touches.Contains(verb) && result != null && result.StartsWith("no") && clock.Elapsed < IdleTimeout)
                {
                    FormsHost.WaitIdle(IdleTimeout - clock.Elapsed);
                    FormsHost.Invoke(() => result = Execute(verb, rest));
                }
            }
            catch (Exception e)
            {
                result = "error: " + e.GetBaseException().Message;
            }
            FormsHost.WaitIdle(IdleTimeout);
            return result ?? "";
        }

        string Execute(string verb, string rest)
        {
            var shown = Shown();
            if (Touches.Contains(verb))
                _window = default;
            switch (verb)
            {
                case "screen":
                    return Screen(shown);
                case "tap":
                    return Tap(shown, rest);
                case "type":
                    return Type(shown, rest);
                case "answer":
                    return Answer(rest);
                case "marker":
                    return TouchMarker(shown, rest);
                case "move":
                    var region = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    if (region.Length != 3)
                        return "usage: move LAT LNG METRES";
                    if (shown.Maps.Count == 0)
                        return "no map";
                    // What the map renderer does when the user's pan and pinch have moved the camera.
                    shown.Maps[0].Map.SetVisibleRegion(MapSpan.FromCenterAndRadius(new Position(region[0], region[1]), Distance.FromMeters(region[2])));
                    return null;
                case "back":
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        Watch(PopupNavigation.Instance.PopAsync());
                    else
                        Watch(Shell.Current.GoToAsync(".."));
                    return null;
                case "pull":
                    var list = shown.Lists.FirstOrDefault(l => l.IsPullToRefreshEnabled);
                    if (list == null)
                        return "no list to pull";
                    list.BeginRefresh();
                    return null;
                case "location":
                    var words = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length < 2)
                        return "usage: location LAT LNG [PLACE NAME]";
                    PhoneState.Fix = new Location(double.Parse(words[0], CultureInfo.InvariantCulture), double.Parse(words[1], CultureInfo.InvariantCulture));
                    PhoneState.PlaceName = words.Length > 2 ? words[2] : null;
                    return null;
                case "permission":
                    if (rest != "granted" && rest != "denied")
                        return "usage: permission granted|denied";
                    PhoneState.LocationPermission = rest == "granted" ? PermissionStatus.Granted : PermissionStatus.Denied;
                    return null;
                case "network":
                    if (rest != "on" && rest != "off")
                        return "usage: network on|off";
                    PhoneState.Online = rest == "on";
                    return null;
                case "photo":
                    CrossMedia.GivenPicturePath = rest.Length == 0 ? null : rest;
                    return null;
                case "push":
                    return Push(rest);
                case "token":
                    PhoneSystem.NewToken(rest);
                    return null;
                case "link":
                    PhoneSystem.SendIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest)));
                    return null;
                case "notifications":
                    var notifications = PhoneSystem.Notifications;
                    return notifications.Count == 0 ? "no notifications"
                        : string.Join("\n", notifications.Select((n, i) => $"{i + 1}. {n.Title}: {n.Text}"));
                case "open":
                    if (!int.TryParse(rest, out var number) || number < 1 || number > PhoneSystem.Notifications.Count)
                        return "no notification " + rest;
                    PhoneSystem.Open(PhoneSystem.Notifications[number - 1]);
                    return null;
                case "resume":
                    PhoneSystem.Resume();
                    return null;
                case "quit":
                    return null;
                default:
                    return "unknown command: " + verb;
            }
        }

        string Screen(Display shown)
        {
            var lines = shown.Lines;
            var alert = FormsHost.Alert;
            if (alert != null)
            {
                lines.Add("alert: " + alert.Title);
                if (!string.IsNullOrEmpty(alert.Message))
                    lines.Add("message: " + alert.Message);
                lines.Add("buttons: " + string.Join(" | ", alert.Buttons));
            }
            lines.AddRange(PhoneState.Asked.Select(a => "asked: " + a));
            PhoneState.ClearAsked();
            var intents = PhoneSystem.StartedIntents;
            lines.AddRange(intents.Skip(_intentsSeen).Select(i => $"asked: {(i.Action == Intent.ActionView ? "open" : i.Action)} {i.Data}"));
            _intentsSeen = intents.Count;
            lines.Add("notifications: " + PhoneSystem.Notifications.Count);
            return string.Join("\n", lines.Select(l => l.Replace("\r", "").Replace("\n", " ")));
        }

        string Tap(Display shown, string text)
        {
            if (FormsHost.Alert != null)
                return "an alert is open: answer it";
            var tap = Pick(shown.Taps, text);
            if (tap == null)
                return $"nothing to tap called \"{text}\"";
            tap();
            return null;
        }

        // The phone asks the map's info window adapter for the marker's window, as Android does; without one it shows title and snippet.
        string TouchMarker(Display shown, string title)
        {
            if (FormsHost.Alert != null)
                return "an alert is open: answer it";
            var markers = shown.Maps.Where(m => m.Native != null)
                .SelectMany(m => m.Native.Markers.Select(marker => (marker.Title ?? "", (m.Native, marker)))).ToList();
            var (map, marker) = Pick(markers, title);
            if (marker == null)
                return $"no marker \"{title}\"";
            var adapter = map.InfoWindowAdapter;
            var view = adapter?.GetInfoWindow(marker) ?? adapter?.GetInfoContents(marker);
            var texts = view == null ? new[] { marker.Title, marker.Snippet } : Texts(view);
            _window = (map, marker, texts.Where(t => !string.IsNullOrEmpty(t)).ToArray());
            return null;
        }

        static IEnumerable<string> Texts(Android.Views.View view) => view is Android.Widget.TextView text ? new[] { text.Text }
            : (view as Android.Views.ViewGroup)?.Children.SelectMany(Texts) ?? Enumerable.Empty<string>();

        // The item called text, else the first whose name contains it; "TEXT #N" picks the N-th of several alike, e.g. the details icon of the second row.
        static T Pick<T>(List<(string Text, T Item)> items, string text)
        {
            var skip = 0;
            var hash = text.LastIndexOf(" #", StringComparison.Ordinal);
            if (hash > 0 && int.TryParse(text.Substring(hash + 2), out var nth) && nth > 0)
            {
                skip = nth - 1;
                text = text.Substring(0, hash);
            }
            var exact = items.Where(t => t.Text == text).Skip(skip).ToList();
            return (exact.Count > 0 ? exact : items.Where(t => t.Text.Contains(text, StringComparison.OrdinalIgnoreCase)).Skip(skip)).FirstOrDefault().Item;
        }

        string Type(Display shown, string rest)
        {
            var parts = rest.Split('=', 2);
            if (parts.Length < 2)
                return "usage: type FIELD = TEXT";
            var name = parts[0].Trim();
            var fields = shown.Fields;
            var entry = fields.FirstOrDefault(f => f.Names.Contains(name)).Entry
                ?? fields.FirstOrDefault(f => f.Names.Any(n => n.Contains(name, StringComparison.OrdinalIgnoreCase))).Entry;
            if (entry == null)
                return $"no field \"{name}\"";
            entry.Text = parts[1].Trim();
            return null;
        }

        string Answer(string button)
        {
            var alert = FormsHost.Alert;
            if (alert == null)
                return "no alert is open";
            var choice = alert.Buttons.FirstOrDefault(b => b == button)
                ?? alert.Buttons.FirstOrDefault(b => b.Contains(button, StringComparison.OrdinalIgnoreCase));
            if (choice == null)
                return $"no button \"{button}\"";
            alert.Answer(choice);
            return null;
        }

        // title=/body= are the notification part, the rest is data; a value runs on until the next KEY=.
        string Push(string rest)
        {
            var data = new Dictionary<string, string>();
            string key = null;
            foreach (var word in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = word.Split('=', 2);
                if (pair.Length == 2)
                    data[key = pair[0]] = pair[1];
                else if (key != null)
                    data[key] += " " + word;
                else
                    return "usage: push KEY=VALUE...";
            }
            data.Remove("title", out var title);
            data.Remove("body", out var body);
            PhoneSystem.DeliverPush(data, title, body);
            return null;
        }

        static void Watch(System.Threading.Tasks.Task task)
        {
            task.ContinueWith(t => Console.Error.WriteLine("[Phone] " + t.Exception.GetBaseException().Message),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        // The shown page, and over it the open popup, which then takes the touches.
        Display Shown()
        {
            var view = new Display { Window = _window };
            var page = FormsHost.CurrentPage;
            if (page == null)
            {
                view.Lines.Add("(no page)");
                return view;
            }
            view.Lines.Add($"page: {page.Title} ({page.GetType().Name})");
            foreach (var item in page.ToolbarItems)
            {
                view.Lines.Add("toolbar: " + item.Text);
                view.Taps.Add((item.Text ?? "", ((IMenuItemController)item).Activate));
            }
            view.Walk(page, null);
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                popup.IsPlatformEnabled = true;
                view.Lines.Add("popup:");
                view.Taps.Clear();
                view.Fields.Clear();
                view.Lists.Clear();
                view.Maps.Clear();
                view.Walk(popup, null);
            }
            return view;
        }

        // What a screen shows, and what on it can be touched.
        class Display
        {
            public List<string> Lines = new List<string>();
            public List<(string Text, Action Act)> Taps = new List<(string, Action)>();
            public List<(string[] Names, InputView Entry)> Fields = new List<(string[], InputView)>();
            public List<ListView> Lists = new List<ListView>();
            public List<(Map Map, GoogleMap Native)> Maps = new List<(Map, GoogleMap)>();
            public (GoogleMap Map, Marker Marker, string[] Texts) Window;
            string _lastLabel = "";

            // tap: what touching this element does (a gesture of it or an ancestor, or its list row).
            public void Walk(Element element, Action tap)
            {
                if (element is VisualElement visual && !visual.IsVisible)
                    return;
                // Only the first tap recognizer counts, and a single tap fires it whatever its
                // NumberOfTapsRequired. On a real screen, a double-tap recognizer needs two taps.
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                    tap = () => gesture.SendTapped(view);
                switch (element)
                {
                    case Label label:
                        var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                        if (string.IsNullOrEmpty(text))
                            return;
                        Lines.Add("label: " + text);
                        _lastLabel = text;
                        if (tap != null)
                            Taps.Add((text, tap));
                        foreach (var span in label.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                            if (span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer spanGesture)
                                Taps.Add((span.Text ?? "", () => spanGesture.SendTapped(label)));
                        return;
                    case Button button:
                        Lines.Add("button: " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
                        Taps.Add((button.Text ?? "", button.SendClicked));
                        return;
                    case InputView input:
                        Lines.Add($"entry: {input.Text}" + (string.IsNullOrEmpty(input.Placeholder) ? "" : $" ({input.Placeholder})") + (input.IsEnabled ? "" : " (disabled)"));
                        Fields.Add((new[] { input.Placeholder ?? "", _lastLabel }.Where(n => n.Length > 0).ToArray(), input));
                        return;
                    case Image image:
                        var source = SourceName(image.Source);
                        if (source == null)
                            return;
                        Lines.Add("image: " + source);
                        if (tap != null)
                            Taps.Add((source, tap));
                        return;
                    case Map map:
                        var native = FormsHost.Maps.FirstOrDefault(m => m.Map == map).Native;
                        var centre = map.VisibleRegion == null ? "" : FormattableString.Invariant($", centre {map.VisibleRegion.Center.Latitude},{map.VisibleRegion.Center.Longitude}");
                        Lines.Add($"map: {map.MapType}{centre}");
                        Maps.Add((map, native));
                        foreach (var marker in native?.Markers ?? new List<Marker>())
                            Lines.Add($"marker: {marker.Title} | {marker.Snippet} | {marker.Icon?.Description ?? "default"}");
                        foreach (var line in map.MapElements.OfType<Polyline>())
                            Lines.Add($"line: {line.StrokeColor.ToHex()} | " + string.Join(" ", line.Geopath.Select(p => FormattableString.Invariant($"{p.Latitude},{p.Longitude}"))));
                        // A marker's window closes with its marker (pins are redrawn, or the page left).
                        if (native != null && Window.Map == native && native.Markers.Contains(Window.Marker))
                        {
                            Lines.Add("info window: " + string.Join(" | ", Window.Texts));
                            foreach (var windowText in Window.Texts)
                                Taps.Add((windowText, () => Window.Map.ClickInfoWindow(Window.Marker)));
                        }
                        return;
                    case ListView list:
                        Lists.Add(list);
                        if (list.HeaderElement != null)
                            Walk(list.HeaderElement, tap);
                        var cells = list.TemplatedItems;
                        for (var i = 0; i < cells.Count; i++)
                            Row(list, i, cells[i]);
                        if (list.FooterElement != null)
                            Walk(list.FooterElement, tap);
                        return;
                }
                foreach (var child in ((IElementController)element).LogicalChildren)
                    Walk(child, tap);
            }

            // A list row is one line of its texts; each of them taps the row.
            void Row(ListView list, int index, Cell cell)
            {
                Action tap = () => list.NotifyRowTapped(index, cell);
                var row = new Display();
                if (cell is ViewCell viewCell)
                    row.Walk(viewCell.View, tap);
                else if (cell is TextCell textCell)
                    foreach (var text in new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                    {
                        row.Lines.Add("label: " + text);
                        row.Taps.Add((text, tap));
                    }
                Lines.Add("row: " + string.Join(" | ", row.Lines.Select(l => l.StartsWith("label: ") ? l.Substring(7) : l)));
                Taps.AddRange(row.Taps);
                Fields.AddRange(row.Fields);
            }

            static string SourceName(ImageSource source)
            {
                switch (source)
                {
                    case FileImageSource file:
                        return file.File;
                    case UriImageSource uri:
                        return uri.Uri?.ToString();
                    case null:
                        return null;
                    default:
                        return source.GetType().Name;
                }
            }
        }
    }
}
