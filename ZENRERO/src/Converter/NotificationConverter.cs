using System;
using System.Globalization;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// True for every notification but an import one: its row shows the kind's tag beside the
    /// text (NotificationImportConverter chooses the other layout).
    /// </summary>
    public class NotificationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Notification notification && !NotificationImportConverter.IsImport(notification);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
