// Stands in for Xamarin.Forms.Maps.MapElement, Polyline and Polygon (shapes drawn over a map).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public abstract class MapElement : Element
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(MapElement), Color.Default);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(MapElement), 5f);

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }
    }

    public class Polyline : MapElement
    {
        public IList<Position> Geopath { get; } = new ObservableCollection<Position>();
    }

    public class Polygon : MapElement
    {
        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(Polygon), Color.Default);

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public IList<Position> Geopath { get; } = new ObservableCollection<Position>();
    }
}
