using System.Collections.ObjectModel;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Company detail screen, opened with the Company to show. Only what the page's code needs for
    /// now; the contact list and its paging come with the company-detail work.
    /// </summary>
    public class CompanyDetailPageModel : BaseViewModel
    {
        Company company;
        public Company Company
        {
            get => company;
            set
            {
                if (Equals(company, value))
                    return;
                company = value;
                RaisePropertyChanged(nameof(Company));
            }
        }

        ObservableCollection<ObservableCollection<Contact>> contacts;
        public ObservableCollection<ObservableCollection<Contact>> Contacts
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

        public Command ContactDetailCommand => new Command<Contact>(async (contact) =>
        {
            await CoreMethods.PushPageModel<ContactListDetailPageModel>(contact);
        });

        public Command LoadMoreCommand => new Command(() => { });

        public override void Init(object initData)
        {
            base.Init(initData);
            Company = initData as Company;
        }
    }
}
