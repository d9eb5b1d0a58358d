// Stands in for Xamarin.Forms.Maps.Map (the map view's model: type, pins, shapes and shown region; no drawing).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty TrafficEnabledProperty =
            BindableProperty.Create(nameof(TrafficEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        MapSpan _visibleRegion;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool TrafficEnabled
        {
            get => (bool)GetValue(TrafficEnabledProperty);
            set => SetValue(TrafficEnabledProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public bool MoveToLastRegionOnLayoutChange { get; set; } = true;

        // Observable collections, so a renderer can follow changes.
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        // Null until the map has been moved to a region.
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            private set
            {
                _visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }

        // What the platform renderer calls once the user has moved the map.
        public void SetVisibleRegion(MapSpan value)
        {
            VisibleRegion = value;
        }
    }
}
