/*
 * Returns true for anything that is not the bool true. So true gives false, false gives true, and
 * null or any non-bool also gives true, in both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Allevex.Mobile.Converters
{
    /// <summary>
    /// Negates a bool, both ways.
    /// </summary>
    public class Not : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);
    }
}
