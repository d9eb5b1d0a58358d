using System;
using System.Globalization;
using Xamarin.Forms;

namespace Allevex.Mobile.Converters
{
    /// <summary>
    /// True when the value is neither null nor an empty string.
    /// </summary>
    public class IsNotNullOrEmpty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !string.IsNullOrEmpty(value?.ToString());

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
