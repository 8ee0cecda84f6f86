using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// True when a date is set (a DateTime?, null when absent).
    /// </summary>
    public class DateTimeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
