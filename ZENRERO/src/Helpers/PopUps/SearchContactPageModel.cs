/*
 * Drives a contact-search popup. SearchCommand turns the typed words into a hidden SearchName
 * filter, or none at all, and hands it to LoadData. LoadData saves that filter list in a field and
 * loads the first page with its total. LoadMoreCommand reads the same field, so later pages follow
 * the last query. It appends pages while the total exceeds the rows shown. Show derives the count
 * text and the empty, result and load-more flags from the total and the rows on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using ZENRERO.ViewModels;
using Xamarin.Forms;

namespace ZENRERO.Helpers.PopUps
{
    /// <summary>
    /// Contact-search popup, as SearchUserPageModel does it for users: the typed words as a
    /// SearchName filter, the count of the matches and pages of 50. The contact picked is the
    /// page's Result.
    /// </summary>
    public class SearchContactPageModel : BaseViewModel
    {
        /// <summary>
        /// The collection is replaced as a whole on every load, so the binding sees one change per
        /// page.
        /// </summary>
        ObservableCollection<Contact> contacts;
        public ObservableCollection<Contact> Contacts
        {
            get => contacts;
            set
            {
                // Setters return early on an equal value, so the binding gets no redundant change
                // notifications.
                if (Equals(contacts, value))
                    return;
                contacts = value;
                RaisePropertyChanged(nameof(Contacts));
            }
        }

        string searchText;
        public string SearchText
        {
            get => searchText;
            set
            {
                if (string.Equals(searchText, value, StringComparison.Ordinal))
                    return;
                searchText = value;
                RaisePropertyChanged(nameof(SearchText));
            }
        }

        bool isResultAvailable;
        public bool IsResultAvailable
        {
            get => isResultAvailable;
            set
            {
                if (isResultAvailable == value)
                    return;
                isResultAvailable = value;
                RaisePropertyChanged(nameof(IsResultAvailable));
            }
        }

        bool isHeaderVisible;
        public bool IsHeaderVisible
        {
            get => isHeaderVisible;
            set
            {
                if (isHeaderVisible == value)
                    return;
                isHeaderVisible = value;
                RaisePropertyChanged(nameof(IsHeaderVisible));
            }
        }

        string countText;
        public string CountText
        {
            get => countText;
            set
            {
                if (string.Equals(countText, value, StringComparison.Ordinal))
                    return;
                countText = value;
                RaisePropertyChanged(nameof(CountText));
            }
        }

        /// <summary>
        /// The filters of the last load, null for the unfiltered list.
        /// </summary>
        List<FilterCategoryModel> filters;
        /// <summary>
        /// Set while a next page is being fetched, so a second trigger in that time returns at
        /// once. Without it, both requests would use the same Contacts.Count offset and add the
        /// same rows twice.
        /// </summary>
        bool loadingMore;

        /// <summary>
        /// Words lower-cased and split on spaces, each one to be found in the first or last name;
        /// an empty text gives the whole list.
        /// </summary>
        public Command SearchCommand => new Command<string>(async searchString =>
        {
            // Null or whitespace-only text gives null or 0, and the comparison fails, so the
            // unfiltered list loads.
            if (searchString?.Trim().Length > 0)
            {
                // For example, "  Jean  DUPONT " becomes ["jean", "dupont"]. RemoveEmptyEntries
                // drops the empty piece between the double spaces.
                var words = searchString.ToLower().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var items = words.Select(x => new FilterItemModel { PropertyName = x, IsSelected = true, IsActive = true }).ToList();
                await LoadData(new List<FilterCategoryModel>
                {
                    new FilterCategoryModel { CategoryName = "SearchName", IsVisible = false, SelectedFilters = items }
                });
            }
            else
                await LoadData();
        });

        /// <summary>
        /// A null filters argument takes the plain store path, and any list takes the filtered
        /// path.
        /// </summary>
        public async Task LoadData(List<FilterCategoryModel> filters = null)
        {
            IsLoading = true;
            IsHeaderVisible = true;
            // Stored before the await so LoadMoreCommand pages with the same query.
            this.filters = filters;
            IEnumerable<Contact> page;
            long total;
            if (filters == null)
            {
                page = await StoreManager.ContactStore.GetItemsAsync(false, false);
                // The total comes from the page's TotalCount. A page that is not an
                // IQueryResultEnumerable gives 0, so rows may show while IsEmpty is true and more
                // pages are never offered.
                total = (page as IQueryResultEnumerable<Contact>)?.TotalCount ?? 0;
            }
            else
            {
                var result = await StoreManager.ContactStore.GetItemsWithFiltersAsync(filters);
                page = result?.results;
                total = result?.count ?? 0;
            }
            Contacts = new ObservableCollection<Contact>(page ?? new List<Contact>());
            Show(total);
            IsLoading = false;
        }

        /// <summary>
        /// The next 50, while the total count is above what is shown.
        /// </summary>
        public Command LoadMoreCommand => new Command(async () =>
        {
            // IsLoadMore is set by Show, so nothing is fetched once the rows shown reach the
            // total.
            if (!IsLoadMore || loadingMore)
                return;
            loadingMore = true;
            IEnumerable<Contact> page;
            long total;
            if (filters == null)
            {
                // The number of rows already shown is the skip offset. For example, with 50 shown
                // the next call starts at the 51st contact.
                page = await StoreManager.ContactStore.GetNextItemsAsync(Contacts.Count);
                total = (page as IQueryResultEnumerable<Contact>)?.TotalCount ?? 0;
            }
            else
            {
                var result = await StoreManager.ContactStore.GetNextItemsWithFiltersAsync(Contacts.Count, filters);
                page = result?.results;
                total = result?.count ?? 0;
            }
            if (page != null)
            {
                // The combined list is built as a new collection, which fires one change instead
                // of one per added row.
                Contacts = new ObservableCollection<Contact>(Contacts.Concat(page));
                Show(total);
            }
            else
            {
                // A null page switches paging off so the failed request is not retried on every
                // trigger.
                IsLoadMore = false;
                await CoreMethods.DisplayAlert("Erreur", "Impossibilité de charger les données", "OK");
            }
            loadingMore = false;
        });

        void Show(long total)
        {
            // For example, a total of 120 with 50 shown sets IsLoadMore to true. After two more
            // pages bring the count to 120, it becomes false.
            IsResultAvailable = total > 0;
            IsEmpty = total == 0;
            CountText = string.Format("{0} {1}", total, ZENRERO.Resources.AppResources.ResultsContact);
            IsLoadMore = total > Contacts.Count;
        }
    }
}
