using Xamarin.Forms;
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataModels
{
    /// <summary>
    /// A row of the notifications list, built from one notification: its kind as a label with a
    /// colour, its text and its date.
    /// </summary>
    public class NotificationModel
    {
        public NotificationModel(Notification notification)
        {
            Notification = notification;
            Tag = notification.Kind;
            TagColor = Color.FromHex("#F5A623");
            Content = notification.Content;
            DateTime = notification.CreatedAt?.ToString("dd/MM/yyyy HH:mm");
        }

        public Notification Notification { get; }

        public string Tag { get; }

        public Color TagColor { get; }

        public string Content { get; }

        public string DateTime { get; }
    }
}
