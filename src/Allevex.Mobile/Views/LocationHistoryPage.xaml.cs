/*
 * Shows one device's location history as map pins, coloured route lines and a list. Navigation
 * query values set the device id, colour and name on the view model taken from the XAML binding
 * context. On appearing, the view model loads locations, the empty-state banner is updated, and
 * the map is fitted around whatever custom pins it holds. The map is redrawn whenever the view
 * model raises LocationsUpdated, and tapping a list entry zooms to that spot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Allevex.Mobile.Controls;
using Allevex.Mobile.Helpers;
using Allevex.Mobile.Services.DeviceGroup.Model;
using Allevex.Mobile.ViewModels;
using global::Allevex.Mobile.Config;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Views
{
    [QueryProperty(nameof(DeviceId), "deviceId")]
    [QueryProperty(nameof(Colour), "colour")]
    [QueryProperty(nameof(DeviceName), "deviceName")]
    [DesignTimeVisible(false)]
    public partial class LocationHistoryPage : ContentPage
    {
        /// <summary>
        /// Stays null when the binding context is not a LocationHistoryViewModel; the query
        /// property setters then ignore their values.
        /// </summary>
        private readonly LocationHistoryViewModel _viewModel;

        public LocationHistoryPage()
        {
            InitializeComponent();

            if (BindingContext is LocationHistoryViewModel viewModel)
            {
                _viewModel = viewModel;
                viewModel.LocationsUpdated += ViewModel_LocationsUpdated;
            }
        }

        /// <summary>
        /// Rebuilds the map from the view model's locations: every location gets a custom pin, only
        /// some get visible pins, and the route is split into differently coloured polylines at
        /// long stays.
        /// </summary>
        private void ViewModel_LocationsUpdated(object sender, EventArgs e)
        {
            // Clearing first stops repeated loads from stacking pins and lines.
            map.CustomPins.Clear();
            map.Pins.Clear();
            map.MapElements.Clear();

            var colorIndex = 0;
            var polyline = new Polyline
            {
                StrokeColor = Color.FromHex(ColourList.RandomColours[colorIndex]), StrokeWidth = 8
            };
            var pinIndex = 0;
            var totalPins = _viewModel.Locations.Count();
            // Sorting by FromTime makes each polyline follow the visits in time order.
            foreach (var location in _viewModel.Locations.OrderBy(x => x.FromTime))
            {
                var pin = new CustomPin
                {
                    Colour = _viewModel.Color,
                    Position = new Position((double) location.Lat, (double) location.Lng),
                    Type = PinType.Generic,
                    Address = $"{location.Place}\nFrom {location.FromTime?.ToLocalTime():dd/MM/yyyy HH:mm} to {location.ToTimeLabel}",
                    Label = _viewModel.DeviceName
                };

                // Each entry records the colour of the segment it falls in.
                location.RouteColor = polyline.StrokeColor;
                map.CustomPins.Add(pin);

                // The first location always gets a visible pin.
                if (pinIndex == 0)
                {
                    map.Pins.Add(pin);
                }
                
                polyline.Geopath.Add(new Position((double) location.Lat, (double) location.Lng));

                // A stay longer than 30 minutes ends a segment; for example, 09:00 to 09:45 is 45
                // minutes, so this stop gets a pin and the current line is closed if it has more
                // than two points.
                if (location.FromTime != null && location.ToTime != null &&
                    Math.Abs((location.ToTime.Value - location.FromTime.Value).TotalMinutes) > 30)
                {
                    if (polyline.Geopath.Count > 2)
                    {
                        map.MapElements.Add(polyline);
                        colorIndex++;
                        // The new line starts empty, so the next segment begins at the following
                        // location rather than at this stop.
                        polyline = new Polyline
                        {
                            StrokeColor = Color.FromHex(ColourList.RandomColours[colorIndex]),
                            StrokeWidth = 8
                        };
                    }
                    
                    // The first location already got its pin above, so it is not added twice.
                    if (pinIndex != 0)
                    {
                        map.Pins.Add(pin);
                    }
                }

                pinIndex++;

                // The last location gets a pin too, unless the long-stay branch already placed it.
                if (pinIndex == totalPins && !map.Pins.Contains(pin))
                {
                    //Add the last pin unless it is already placed
                    map.Pins.Add(pin);
                }
            }
            
            // The final open segment is added however few points it has.
            map.MapElements.Add(polyline);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();

            await ReloadHistory();
        }

        private async System.Threading.Tasks.Task ReloadHistory()
        {
            await _viewModel.GetLocations();

            noLocationsBanner.IsVisible = !_viewModel.Dates.Any();
            
            // Falls back to an empty list when CustomPins is null.
            var pins = map.CustomPins?.Select(x => x.Position).ToList() ?? new List<Position>();
            var (centre, distance) = DistanceCalculator.CalculateRegion(pins);
            
            map.MoveToRegion(MapSpan.FromCenterAndRadius(centre, Distance.FromMiles(distance)));
        }

        private async void ListView_Refreshing(object sender, EventArgs e)
        {
            await ReloadHistory();
        }

        public string DeviceId
        {
            set
            {
                if (_viewModel != null)
                {
                    // Query values arrive URL-escaped; Guid.Parse throws if the unescaped text is
                    // not a GUID.
                    var id = Uri.UnescapeDataString(value);
                    _viewModel.DeviceId = Guid.Parse(id);
                }
            }
        }

        public string Colour
        {
            set
            {
                if (_viewModel != null)
                {
                    var colourDecoded = Uri.UnescapeDataString(value);
                    // The colour is passed without its leading '#', so one is prepended before
                    // parsing.
                    _viewModel.Color = Color.FromHex("#" + colourDecoded);
                }
            }
        }

        public string DeviceName
        {
            set
            {
                if (_viewModel != null)
                {
                    _viewModel.DeviceName = Uri.UnescapeDataString(value);
                }
            }
        }

        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is LocationHistoryEntryModel location)
            {
                // Zooms tightly to the tapped entry with a fixed 0.02-mile radius.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position((double) location.Lat, (double) location.Lng), Distance.FromMiles(0.02)));
            }
        }

        private async void RemoveDevice_Clicked(object sender, EventArgs e)
        {
            await _viewModel.DeleteDevice();
        }
    }
}
