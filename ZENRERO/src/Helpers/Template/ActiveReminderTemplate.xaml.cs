/*
 * A list cell that holds an extra bindable object, BaseContext, beside its own item, so its
 * bindings can reach outside data.
 */
using System;
using Xamarin.Forms;

namespace ZENRERO.Helpers.Template
{
    public partial class ActiveReminderTemplate : ViewCell
    {
        public readonly static BindableProperty BaseContextProperty = BindableProperty.Create(
            "BaseContext",
            typeof(object),
            typeof(ActiveReminderTemplate),
            null,
            BindingMode.OneWay,
            propertyChanged: OnParentContextPropertyChanged);

        public object BaseContext
        {
            get { return GetValue(BaseContextProperty); }
            set
            {
                // Returning when the value is unchanged also stops a loop when the change callback
                // below writes back a value already stored.
                if (Object.Equals(BaseContext, value))
                    return;

                SetValue(BaseContextProperty, value);

                OnPropertyChanged("BaseContext");
            }
        }

        public ActiveReminderTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after the new value is stored, so the setter call it makes meets the equality guard
        /// and returns.
        /// </summary>
        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != oldValue && newValue != null)
            {
                (bindable as ActiveReminderTemplate).BaseContext = newValue;
            }
        }
    }
}
