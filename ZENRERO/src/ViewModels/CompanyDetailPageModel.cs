using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Company detail screen, opened with the Company to show: its fields, and its contacts as one
    /// group, by pages of 50.
    /// </summary>
    public class CompanyDetailPageModel : BaseViewModel
    {
        /// <summary>
        /// A group of the contact list: its header (Key) and its contacts.
        /// </summary>
        public class ContactGroup : ObservableCollection<Contact>
        {
            public string Key { get; set; }
        }

        Company company;
        public Company Company
        {
            get => company;
            set
            {
                // Not compared: the company form gives back the same instance, changed.
                company = value;
                RaisePropertyChanged(nameof(Company));
                RaisePropertyChanged(nameof(MobileIconeDisplay));
                RaisePropertyChanged(nameof(MobileBarDisplay));
            }
        }

        ObservableCollection<ContactGroup> contacts;
        public ObservableCollection<ContactGroup> Contacts
        {
            get => contacts;
            set
            {
                if (Equals(contacts, value))
                    return;
                contacts = value;
                RaisePropertyChanged(nameof(Contacts));
            }
        }

        /// <summary>
        /// The phone icon, when the company has a number.
        /// </summary>
        public bool MobileIconeDisplay => !string.IsNullOrEmpty(Company?.Mobile) || !string.IsNullOrEmpty(Company?.Phone);

        /// <summary>
        /// The bar between the mobile and the office numbers, when both are there.
        /// </summary>
        public bool MobileBarDisplay => !string.IsNullOrEmpty(Company?.Mobile) && !string.IsNullOrEmpty(Company?.Phone);

        public Command ContactDetailCommand => new Command<Contact>(async (contact) =>
        {
            await CoreMethods.PushPageModel<ContactListDetailPageModel>(contact);
        });

        /// <summary>
        /// Adds the next page of contacts while the first pages did not hold them all.
        /// </summary>
        public Command LoadMoreCommand => new Command(async () =>
        {
            if (!IsLoadMore)
                return;
            IsLoadMore = false;
            var group = Contacts.First();
            var next = await StoreManager.ContactStore.GetNextItemsByCompanyId(group.Count, Company.Id);
            foreach (var contact in next ?? Enumerable.Empty<Contact>())
                group.Add(contact);
            IsLoadMore = next is IQueryResultEnumerable<Contact> page && page.TotalCount > group.Count;
        });

        public Command EmailCommand => new Command(() =>
        {
            if (!string.IsNullOrEmpty(Company?.Email))
                Device.OpenUri(new Uri("mailto:" + Company.Email));
        });

        public Command CallCommand => new Command<string>((number) =>
        {
            if (!string.IsNullOrEmpty(number))
                Device.OpenUri(new Uri("tel:" + number.Replace(" ", "")));
        });

        public Command MapCommand => new Command(() =>
        {
            if (!string.IsNullOrEmpty(Company?.Address))
                Device.OpenUri(new Uri("geo:0,0?q=" + Uri.EscapeDataString(Company.Address)));
        });

        /// <summary>
        /// The company form, modal; it comes back with the company saved (ReverseInit).
        /// </summary>
        public Command ModifyCommand => new Command(async () =>
        {
            await CoreMethods.PushPageModel<NewCompanyPageModel>(Company, true, true);
        });

        public override async void Init(object initData)
        {
            base.Init(initData);
            Company = initData as Company;
            var first = await StoreManager.ContactStore.GetItemsByCompanyId(Company?.Id);
            Contacts = new ObservableCollection<ContactGroup> { new ContactGroup { Key = "Contacts" } };
            foreach (var contact in first ?? Enumerable.Empty<Contact>())
                Contacts[0].Add(contact);
            IsLoadMore = first is IQueryResultEnumerable<Contact> page && page.TotalCount > Contacts[0].Count;
        }

        /// <summary>
        /// The company form gives back the same Company, changed: it is shown again.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            if (returnedData is Company modified)
                Company = modified;
        }
    }
}
