using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using ZENRERO.ViewModels;
using Xamarin.Forms;

namespace ZENRERO.Helpers.PopUps
{
    /// <summary>
    /// Contact-search popup. Only what the popup's code calls for now; the search and the paging
    /// come with the opportunity work.
    /// </summary>
    public class SearchContactPageModel : BaseViewModel
    {
        ObservableCollection<Contact> contacts;
        public ObservableCollection<Contact> Contacts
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

        public Command SearchCommand => new Command<string>((searchString) => { });

        public Command LoadMoreCommand => new Command(() => { });

        public Task LoadData(List<FilterCategoryModel> filters = null)
        {
            return Task.CompletedTask;
        }
    }
}
