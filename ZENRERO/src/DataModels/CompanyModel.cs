/*
 * Wraps a Company data object in a bindable model. The constructor keeps the object and copies its
 * Name and Address into editable properties. Each setter raises PropertyChanged only when the
 * stored value actually changes, and Contacts holds a separately assigned observable list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataModels
{
    public class CompanyModel : INotifyPropertyChanged
    {
        private Company company;
        private string companyName;
        private string address;
        private ObservableCollection<ContactModel> contacts;

        /// <summary>
        /// Company must not be null, because reading its Name would throw; Contacts stays null
        /// until a caller assigns it.
        /// </summary>
        public CompanyModel(Company company)
        {
            Company = company;

            CompanyName = company.Name;
            Address = company.Address;
        }

        public Company Company
        {
            get { return company; }
            // Only the constructor sets Company; later edits to CompanyName and Address change
            // this model alone, not the wrapped Company.
            private set
            {
                if (Equals(company, value)) return;
                company = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Company)));
            }
        }

        public string CompanyName
        {
            get { return companyName; }
            set
            {
                if (string.Equals(companyName, value, StringComparison.Ordinal)) return;
                companyName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompanyName)));
            }
        }

        public string Address
        {
            get { return address; }
            set
            {
                if (string.Equals(address, value, StringComparison.Ordinal)) return;
                address = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Address)));
            }
        }

        public ObservableCollection<ContactModel> Contacts
        {
            get { return contacts; }
            set
            {
                // Notifies only when the collection reference is replaced; additions and removals
                // inside it surface through the collection's own CollectionChanged event.
                if (Equals(contacts, value)) return;
                contacts = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Contacts)));
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged == null) return;

            PropertyChanged(this, eventArgs);
        }
    }
}
