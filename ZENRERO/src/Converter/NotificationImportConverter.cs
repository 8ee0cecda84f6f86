using System;
using System.Globalization;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Converter
{
    /// <summary>
    /// True for an import notification (kind "import"), whose row shows its text without a tag.
    /// </summary>
    public class NotificationImportConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsImport(value as Notification);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static bool IsImport(Notification notification)
        {
            return notification?.Kind == "import";
        }
    }
}
