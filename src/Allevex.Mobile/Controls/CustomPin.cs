/*
 * A map pin that carries a colour, a link URL, an image URI and a subtitle on top of Pin's label
 * and position.
 */
using Xamarin.Forms.Maps;

namespace Allevex.Mobile.Controls
{
    public class CustomPin : Pin
    {
        public System.Drawing.Color Colour { get; set; }
        public string Url { get; set; }
        public string ImageUri { get; set; }
        public string Subtitle { get; set; }
    }
}
