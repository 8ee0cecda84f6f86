using System;
using System.Globalization;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// The text colour of a contact's weight button: white on a check-in colour, grey on the grey
    /// background of a contact without check-in (see ContactCheckInConverter).
    /// </summary>
    public class WeightTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ContactCheckInConverter.GetCheckInState(value as Contact) == ContactCheckInConverter.CheckInState.None
                ? Color.FromHex("656565")
                : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
