/*
 * Pairs a Tag with a tick flag for one list row. Each setter raises PropertyChanged only on an
 * actual change, so a binding that writes back the same value causes no extra event.
 */
using System;
using System.ComponentModel;
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataModels
{
    /// <summary>
    /// A tag of the tag-picking list and whether it is ticked.
    /// </summary>
    public class TagListModel : INotifyPropertyChanged
    {
        private Tag tag;
        private bool isSelected;

        public Tag Tag
        {
            get { return tag; }
            set
            {
                // object.Equals is true for two nulls and otherwise uses Tag's own Equals, so
                // setting an equal tag again raises nothing.
                if (Equals(tag, value)) return;
                tag = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Tag)));
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscriber, nothing is raised.
            if (PropertyChanged == null) return;

            PropertyChanged(this, eventArgs);
        }
    }
}
