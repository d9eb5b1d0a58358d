using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Allevex.Mobile.Config
{
    /// <summary>
    /// Colours handed out to family members on the map, and to the segments of a route.
    /// </summary>
    public static class ColourList
    {
        public static readonly List<Color> Colours = new List<Color>
        {
            Color.DodgerBlue, Color.Crimson, Color.ForestGreen, Color.DarkOrange, Color.MediumPurple,
            Color.DeepPink, Color.Teal, Color.Goldenrod, Color.SaddleBrown, Color.SlateGray
        };

        /// <summary>
        /// Hex strings ("#AARRGGBB") of well spread hues; one per route segment, and a day has fewer
        /// segments than entries.
        /// </summary>
        public static readonly List<string> RandomColours = Enumerable.Range(0, 64)
            .Select(i => Xamarin.Forms.Color.FromHsla(i * 0.618034 % 1, 0.75, 0.45).ToHex())
            .ToList();
    }
}
