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
            switch (notification.Kind)
            {
                case "checkin": Tag = "Check-in"; TagColor = Color.FromHex("#F5A623"); break;
                case "contact": Tag = "Contact"; TagColor = Color.FromHex("#008489"); break;
                case "opportunity": Tag = "Opportunité"; TagColor = Color.FromHex("#7ED321"); break;
                default: Tag = notification.Kind; TagColor = Color.FromHex("#9B9B9B"); break;
            }
            Content = notification.Content;
            DateTime = notification.CreatedAt?.ToLocalTime().ToString("dd/MM/yyyy HH:mm");
        }

        public Notification Notification { get; }

        public string Tag { get; }

        public Color TagColor { get; }

        public string Content { get; }

        public string DateTime { get; }
    }
}
