/*
 * A view cell for terminated reminders that adds a bindable BaseContext property, held as any
 * object and bound one-way by default, whose change callback passes each new non-null value back
 * through the property setter.
 */
using System;

using Xamarin.Forms;

namespace ZENRERO.Helpers.Template {
    public partial class TerminatedReminderTemplate : ViewCell {
        public static readonly BindableProperty BaseContextProperty =
            BindableProperty.Create(
                propertyName: "BaseContext",
                returnType: typeof(object),
                declaringType: typeof(TerminatedReminderTemplate),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnParentContextPropertyChanged);

        public object BaseContext {
            get {
                return GetValue(BaseContextProperty);
            }
            set {
                // Equal values are skipped, so setting the same object raises no PropertyChanged.
                if (object.Equals(this.BaseContext, value))
                    return;
                SetValue(BaseContextProperty, value);
                OnPropertyChanged("BaseContext");
            }
        }

        public TerminatedReminderTemplate() {
            InitializeComponent();
        }

        static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            if (newValue == oldValue)
                return;
            // A null new value is ignored; for any other value the setter returns at once, because
            // the bindable store already holds that value when this callback runs.
            if (newValue != null) {
                (bindable as TerminatedReminderTemplate).BaseContext = newValue;
            }
        }
    }
}
