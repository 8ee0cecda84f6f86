/*
 * Holds a placeholder, text and keyboard for one data-entry field, and raises PropertyChanged
 * whenever a setter stores a different value, so bound views can follow edits.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace ZENRERO.DataModels
{
    public class CompanyDynamicEntry : INotifyPropertyChanged
    {
        private string placeholder;
        private string text;
        private Keyboard keyboard;

        public string Placeholder
        {
            get { return placeholder; }
            set
            {
                // Ordinal comparison is case-sensitive: changing "abc" to "ABC" raises the event,
                // while assigning "abc" again, or null over null, returns without notifying.
                if (string.Equals(placeholder, value, StringComparison.Ordinal)) return;
                placeholder = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Placeholder)));
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (string.Equals(text, value, StringComparison.Ordinal)) return;
                text = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        public Keyboard Keyboard
        {
            get { return keyboard; }
            set
            {
                if (Equals(keyboard, value)) return;
                keyboard = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Keyboard)));
            }
        }

        /// <summary>
        /// Applies NonSerialized to the event's backing field so that subscriber delegates are left
        /// out of serialized field data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged == null) return;

            PropertyChanged(this, eventArgs);
        }
    }
}
