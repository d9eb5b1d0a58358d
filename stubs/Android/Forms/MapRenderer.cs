// Stands in for Xamarin.Forms.Maps.Android.MapRenderer (keeps a Map's type and pins as markers on its GoogleMap; no drawing).
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>
    /// Unlike the Xamarin.Forms renderer, this class has no view base class and makes no MapView.
    /// The element arrives through SetElement and the map through Ready.
    /// </summary>
    public class MapRenderer
    {
        Map _element;

        public MapRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        protected GoogleMap NativeMap { get; private set; }

        internal GoogleMap Native => NativeMap;

        protected virtual void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
                ((INotifyCollectionChanged)e.OldElement.Pins).CollectionChanged -= OnPinsChanged;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
                ((INotifyCollectionChanged)e.NewElement.Pins).CollectionChanged += OnPinsChanged;
            }
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            UpdateMapType();
            UpdatePins();
        }

        protected virtual MarkerOptions CreateMarker(Pin pin)
        {
            var options = new MarkerOptions();
            options.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            options.SetTitle(pin.Label);
            options.SetSnippet(pin.Address);
            return options;
        }

        internal void SetElement(Map map)
        {
            var old = _element;
            _element = map;
            OnElementChanged(new ElementChangedEventArgs<Map>(old, map));
        }

        internal void Ready(GoogleMap map)
        {
            NativeMap = map;
            OnMapReady(map);
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Map.MapType))
                UpdateMapType();
        }

        void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e) => UpdatePins();

        void UpdateMapType()
        {
            if (NativeMap == null)
                return;
            switch (_element.MapType)
            {
                case MapType.Satellite:
                    NativeMap.MapType = GoogleMap.MapTypeSatellite;
                    break;
                case MapType.Hybrid:
                    NativeMap.MapType = GoogleMap.MapTypeHybrid;
                    break;
                default:
                    NativeMap.MapType = GoogleMap.MapTypeNormal;
                    break;
            }
        }

        void UpdatePins()
        {
            if (NativeMap == null)
                return;
            // Any pin change rebuilds every marker. The Xamarin.Forms renderer instead updates
            // markers one by one and passes marker taps back to the pins.
            NativeMap.Clear();
            foreach (var pin in _element.Pins)
                NativeMap.AddMarker(CreateMarker(pin));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }
}
