/*
 * Holds one filter category's state for binding. Each setter stores its value and raises
 * PropertyChanged only when the value really changes. Assigning SelectedFilters also raises
 * IsSelected, which is computed from it and has no field of its own. The choices live in
 * CategoryItemSource, which AddFilterItems fills.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ZENRERO.DataModels
{
    /// <summary>
    /// A filter category of the contact list ("Statut", "Check In", "Poids", "Tags", ...): its
    /// choices in CategoryItemSource and the chosen ones in SelectedFilters. The category counts
    /// as selected while SelectedFilters holds at least one item.
    /// </summary>
    public class FilterCategoryModel : INotifyPropertyChanged
    {
        private string categoryName;
        private bool isMultipleSelector;
        private bool isVisible = true;
        /// <summary>
        /// Starts null, and IsSelected treats null the same as an empty list.
        /// </summary>
        private List<FilterItemModel> selectedFilters;
        /// <summary>
        /// Starts as an empty collection, so AddFilterItems can add to it without setting it up
        /// first.
        /// </summary>
        private ObservableCollection<FilterItemModel> categoryItemSource = new ObservableCollection<FilterItemModel>();
        private FilterType filterType;

        public string CategoryName
        {
            get { return categoryName; }
            set
            {
                // The comparison is ordinal, so a name that differs only in case still counts as a
                // change.
                if (string.Equals(categoryName, value, StringComparison.Ordinal)) return;
                categoryName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CategoryName)));
            }
        }

        public bool IsMultipleSelector
        {
            get { return isMultipleSelector; }
            set
            {
                if (isMultipleSelector == value) return;
                isMultipleSelector = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultipleSelector)));
            }
        }

        /// <summary>
        /// False for the hidden search-by-name category.
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible == value) return;
                isVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        /// <summary>
        /// Adding to or removing from the current list raises nothing, so bindings see IsSelected
        /// change only when a new list is assigned to SelectedFilters.
        /// </summary>
        public bool IsSelected => SelectedFilters != null && SelectedFilters.Any();

        public List<FilterItemModel> SelectedFilters
        {
            get { return selectedFilters; }
            set
            {
                // List does not override Equals, so this compares references. Reassigning the same
                // list after changing its contents raises nothing, so callers must pass a new list
                // to refresh bindings.
                if (Equals(selectedFilters, value)) return;
                selectedFilters = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedFilters)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public ObservableCollection<FilterItemModel> CategoryItemSource
        {
            get { return categoryItemSource; }
            set
            {
                // Only replacing the collection raises this event; items added to it report
                // through the collection's own CollectionChanged.
                if (Equals(categoryItemSource, value)) return;
                categoryItemSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CategoryItemSource)));
            }
        }

        public FilterType FilterType
        {
            get { return filterType; }
            set
            {
                if (filterType == value) return;
                filterType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FilterType)));
            }
        }

        /// <summary>
        /// Adds one choice per label.
        /// </summary>
        public void AddFilterItems(string[] items)
        {
            // A null array throws. A label already present is added again, because duplicates are
            // not checked.
            foreach (var item in items)
                CategoryItemSource.Add(new FilterItemModel { PropertyName = item });
        }

        /// <summary>
        /// Adds one choice per (label, id) pair.
        /// </summary>
        public void AddFilterItems(List<Tuple<string, string>> items)
        {
            // Item1 becomes the label and Item2 the id.
            foreach (var item in items)
                CategoryItemSource.Add(new FilterItemModel { PropertyName = item.Item1, Id = item.Item2 });
        }

        /// <summary>
        /// Keeps the subscribed handlers out of binary serialization of the model.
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
