using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Allevex.Mobile.Controls
{
    /// <summary>
    /// A map that also keeps the custom pins, so the platform renderer can draw each with its colour and picture.
    /// </summary>
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; } = new List<CustomPin>();
    }
}
