using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// True when an amount is set and not zero; an absent and a zero amount both count as empty.
    /// </summary>
    public class LongToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is long amount && amount != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
