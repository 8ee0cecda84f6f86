using System;
using System.Globalization;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// Background of a reminder's date: red once the date is past, orange on the day, green
    /// before; grey for a reminder already done. Takes the reminder date (a DateTime?) or the
    /// reminder note itself.
    /// </summary>
    public class ReminderBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var note = value as Note;
            if (note?.DoneAt != null)
                return Color.FromHex("CCCCCC");

            var reminderAt = note != null ? note.ReminderAt : value as DateTime?;
            if (reminderAt == null)
                return Color.FromHex("CCCCCC");
            if (reminderAt.Value.Date < DateTime.Today)
                return Color.FromHex("FF6565");
            if (reminderAt.Value.Date == DateTime.Today)
                return Color.FromHex("F5A623");
            return Color.FromHex("7ED321");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
