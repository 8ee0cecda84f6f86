/*
 * Negates a boolean value in both binding directions; any non-bool input, including null, counts
 * as false and so converts to true.
 */
using System;
using CyvoVia.Interfaces;

namespace CyvoVia.Converters
{
    public sealed class NotBooleanConverter: CyvoVia.Interfaces.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool ret = false;
            if (value is bool)
            {
                ret = (bool)value;
            }
            return !ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Negation undoes itself, so the same logic serves both ways: true becomes false, and
            // false converts back to true.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
