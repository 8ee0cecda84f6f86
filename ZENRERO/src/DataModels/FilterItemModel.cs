/*
 * One filter choice for binding. Each setter raises PropertyChanged only when its value changes,
 * and the string values are compared ordinally, so a change in case alone counts. IsSelected and
 * IsActive are separate flags. Nothing here ties them to each other or to a category's
 * SelectedFilters.
 */
using System;
using System.ComponentModel;

namespace ZENRERO.DataModels
{
    /// <summary>
    /// One choice of a filter category: PropertyName is the label (or the search word, or the
    /// postal code), Id the id of the tag, collect source, sales team or user it stands for.
    /// </summary>
    public class FilterItemModel : INotifyPropertyChanged
    {
        private string propertyName;
        private string id;
        private bool isSelected;
        private bool isActive;

        public string PropertyName
        {
            get { return propertyName; }
            set
            {
                // An ordinal comparison is case-sensitive: "Paris" and "paris" are different
                // values.
                if (string.Equals(propertyName, value, StringComparison.Ordinal)) return;
                propertyName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PropertyName)));
            }
        }

        public string Id
        {
            get { return id; }
            set
            {
                if (string.Equals(id, value, StringComparison.Ordinal)) return;
                id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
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

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive == value) return;
                isActive = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsActive)));
            }
        }

        /// <summary>
        /// Keeps the subscribed handlers out of binary serialization.
        /// </summary>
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
