/*
 * Chooses a list cell template per reminder: a reminder whose DoneAt has a value gets the
 * terminated template, and any other gets the active one.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZENRERO.Helpers.Template
{
    public class ReminderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ActiveReminderTemplate { get; set; }
        public DataTemplate TerminatedReminderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item must be a RemindersModel with a non-null Reminder.
            if ((item as DataModels.RemindersModel).Reminder.DoneAt != null)
                return TerminatedReminderTemplate; //Reminder is terminated
            return ActiveReminderTemplate; // Reminder is still active
        }
    }
}
