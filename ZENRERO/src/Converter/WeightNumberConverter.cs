using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// The contact's weight as the text of its round button; no weight gives an empty text.
    /// </summary>
    public class WeightNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
