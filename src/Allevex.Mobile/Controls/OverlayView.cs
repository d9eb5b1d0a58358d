/*
 * A map overlay whose content is a uniformly stretched, blue-filled ellipse; the bindable
 * OverlayOpacity, 0.5 by default, sets the ellipse's opacity.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Allevex.Mobile.Controls
{
    /// <summary>
    /// A see-through circle laid over the middle of a map, marking the area a place covers.
    /// </summary>
    public class OverlayView : ContentView
    {
        /// <summary>
        /// The change callback copies the new value onto Content, so Content must not be null when
        /// it fires.
        /// </summary>
        public static readonly BindableProperty OverlayOpacityProperty = BindableProperty.Create(
            nameof(OverlayOpacity), typeof(double), typeof(OverlayView), 0.5,
            propertyChanged: (bindable, oldValue, newValue) => ((OverlayView)bindable).Content.Opacity = (double)newValue);

        public OverlayView()
        {
            // This reads OverlayOpacity here because the default value never fires the change
            // callback.
            Content = new Ellipse
            {
                Fill = new SolidColorBrush(Color.DodgerBlue),
                Aspect = Stretch.Uniform,
                Opacity = OverlayOpacity
            };
        }

        public double OverlayOpacity
        {
            get => (double)GetValue(OverlayOpacityProperty);
            set => SetValue(OverlayOpacityProperty, value);
        }
    }
}
