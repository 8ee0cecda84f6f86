using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// A reminder date as "dddd, dd MMMM" (the format the opportunity form uses); no date gives an empty text.
    /// </summary>
    public class DateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("dddd, dd MMMM", culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
