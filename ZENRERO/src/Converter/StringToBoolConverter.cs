using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// True when the text is neither null nor empty, so an empty field hides its row.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
