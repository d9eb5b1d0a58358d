using System;
using System.Globalization;
using Xamarin.Forms;

namespace Allevex.Mobile.Converters
{
    /// <summary>
    /// True when the value is a number above zero; null gives false.
    /// </summary>
    public class IsGreaterThanZero : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && System.Convert.ToDouble(value, culture) > 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
