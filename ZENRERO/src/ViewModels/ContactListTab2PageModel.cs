/*
 * Drives a two-tab list screen where tab 0 shows contacts and tab 1 shows companies, with the
 * static TabIndex telling every command which tab it acts on. LoadData fetches the first page of
 * both lists from the StoreManager stores. LoadMoreCommand then appends further pages for the
 * current tab, using the number of rows already shown as the offset and the store's total count to
 * set IsLoadMore. Filters is shared state: the filter page returns it through ReverseInit, and
 * SearchCommand adds or replaces a hidden "SearchName" category built from the search words.
 * IsFilterActive decides whether contact queries use the filtered store calls, while company
 * search text lives in _companySearchText, which LoadData sets or clears and paging reads.
 */
using FreshMvvm;
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.DataModels;
using ZENRERO.DataStore.Implementation.Stores;
using ZENRERO.Models.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Each list keeps two things: the last fetched page (_contacts, _companies) and the
    /// accumulated list (contactsList, companiesList). Paging appends to the accumulated list
    /// before copying it into the bound collection.
    /// </summary>
    public class ContactListTab2PageModel : BaseViewModel
    {
        #region Variables

        private bool _isFilterIconVisible;
        private IEnumerable<Contact> _contacts;
        /// <summary>
        /// Holds every contact loaded so far. LoadData replaces it only when a first page comes
        /// back non-null, and LoadMoreCommand appends each later page to it.
        /// </summary>
        private List<Contact> contactsList;
        private ObservableCollection<Contact> _contactList;

        private IEnumerable<Company> _companies;
        /// <summary>
        /// Holds every company loaded so far; it is rebuilt by LoadData and extended by the
        /// companies branch of LoadMoreCommand.
        /// </summary>
        private List<Company> companiesList;
        private ObservableCollection<Company> _companyList;
        private string _searchText;
        /// <summary>
        /// Company search currently in force for paging. Only LoadData writes it: a non-empty
        /// search sets it and an empty one sets it to null.
        /// </summary>
        private string _companySearchText;

        /// <summary>
        /// Set for the duration of one LoadMoreCommand run so that overlapping scroll events do not
        /// request the same offset twice.
        /// </summary>
        private bool loadingMore = false;

        /// <summary>
        /// Categories handed to and returned from the filter page, possibly including one hidden
        /// "SearchName" category added by SearchCommand.
        /// </summary>
        private List<FilterCategoryModel> _filters;
        private bool _isFilterActive;
        private bool _isFilterActiveDisplay;

        #endregion

        #region Properties

        /// <summary>
        /// Static, so the value is shared by every instance of this page model. In every branch
        /// below, 0 selects contacts and 1 selects companies.
        /// </summary>
        public static int TabIndex { get; set; }

        public bool IsFilterIconVisible
        {
            get { return _isFilterIconVisible; }
            set
            {
                if (_isFilterIconVisible != value)
                {
                    _isFilterIconVisible = value;
                    RaisePropertyChanged("IsFilterIconVisible");
                }
            }
        }

        public ObservableCollection<Contact> Contacts
        {
            get { return _contactList; }
            set
            {
                if (!Equals(_contactList, value))
                {
                    _contactList = value;
                    RaisePropertyChanged("Contacts");
                }
            }
        }

        public ObservableCollection<Company> Companies
        {
            get { return _companyList; }
            set
            {
                if (!Equals(_companyList, value))
                {
                    _companyList = value;
                    RaisePropertyChanged("Companies");
                }
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The comparison is ordinal, so a change in letter case alone still raises a
                // notification.
                if (!string.Equals(_searchText, value, StringComparison.Ordinal))
                {
                    _searchText = value;
                    RaisePropertyChanged("SearchText");
                }
            }
        }

        private List<FilterCategoryModel> Filters
        {
            get { return _filters; }
            set
            {
                if (!Equals(_filters, value))
                {
                    _filters = value;
                    RaisePropertyChanged("Filters");
                }
            }
        }

        public bool IsFilterActive
        {
            get
            {
                return _isFilterActive;
            }
            // This setter raises IsFilterActive even when the value is unchanged, and it also
            // updates IsFilterActiveDisplay from the selected categories other than "SearchName".
            // For example, with only a search category selected, IsFilterActive can be true while
            // IsFilterActiveDisplay is false.
            set
            {
                _isFilterActive = value;
                // When Filters is null or empty, IsFilterActiveDisplay keeps whatever value it had
                // before.
                if (Filters != null && Filters.Any())
                {
                    var selected = Filters.Where(x => x.IsSelected == true && x.CategoryName != "SearchName");
                    if (selected != null && selected.Any())
                    {
                        IsFilterActiveDisplay = true;
                    }
                    else
                    {
                        IsFilterActiveDisplay = false;
                    }
                }

                RaisePropertyChanged("IsFilterActive");
            }
        }
        public bool IsFilterActiveDisplay
        {
            get { return _isFilterActiveDisplay; }
            set
            {
                if (_isFilterActiveDisplay != value)
                {
                    _isFilterActiveDisplay = value;
                    RaisePropertyChanged("IsFilterActiveDisplay");
                }
            }
        }

        #endregion

        #region Command

        /// <summary>
        /// Each read of the property builds a new Command instance.
        /// </summary>
        public Command SelectedCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    // The tapped item is passed as the detail page's init data; an object that is
                    // not a Contact arrives there as null.
                    await CoreMethods.PushPageModel<ContactListDetailPageModel>(obj as Contact);

                    // The subscription is added once the detail page has been pushed, in place of
                    // the one an earlier tap added. When that page sends back an edited contact, it
                    // replaces the entry with the same Id in place; a contact that is not in
                    // Contacts (IndexOf gives -1) changes nothing.
                    MessagingCenter.Unsubscribe<ContactListDetailPageModel, Contact>(this, "ReloadContacts");
                    MessagingCenter.Subscribe<ContactListDetailPageModel, Contact>(this, "ReloadContacts", (sender, arg) =>
                    {
                        var contactObj = Contacts.FirstOrDefault(c => c.Id == arg.Id);
                        var contactIndex = Contacts.IndexOf(contactObj);
                        if (contactIndex >= 0) Contacts[contactIndex] = arg;
                    });
                });
            }
        }
        public Command CompanySelectedCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    await CoreMethods.PushPageModel<CompanyDetailPageModel>(obj as Company);
                });
            }
        }

        public Command FilterCommand

        {
            get
            {
                return new Command(async () =>
                {
                    // Passes the current Filters list, search category included, to the filter
                    // page. Whatever list that page returns comes back through ReverseInit.
                    await CoreMethods.PushPageModel<FilterListPageModel>(Filters, true);
                });
            }
        }

        public Command AddCommand

        {
            get
            {
                return new Command(async () =>
                {
                    if (TabIndex == 0)
                    {
                        // Only the first account's DisplayPreference is consulted. If there are no
                        // accounts, or the preference matches none of the three values, the button
                        // does nothing.
                        var accounts = await StoreManager.AccountStore.GetItemsAsync();
                        if (accounts != null && accounts.Any())
                        {
                            var account = accounts.FirstOrDefault();
                            var displayPref = account.DisplayPreference;

                            if (!string.IsNullOrEmpty(displayPref) && displayPref == DisplayPreference.BtoB)
                            {
                                // The first tuple item is true for BtoB and for the
                                // "Professionnel" choice, and false for BtoC and "Particulier".
                                // The other two items are the same (true, null) in all four
                                // pushes.
                                await CoreMethods.PushPageModel<NewContactPageModel>(new Tuple<bool, bool, object>(true, true, null));
                            }
                            else if (!string.IsNullOrEmpty(displayPref) && displayPref == DisplayPreference.BtoC)
                            {
                                await CoreMethods.PushPageModel<NewContactPageModel>(new Tuple<bool, bool, object>(false, true, null));
                            }
                            else if (!string.IsNullOrEmpty(displayPref) && displayPref == DisplayPreference.BtoBBtoC)
                            {
                                // Any result other than the two labels, such as the "Annuler"
                                // button, leaves the page without pushing anything.
                                var confirmation = await ToastService.ShowActionSheet("Ajouter",
                                    new List<Tuple<string, string>>
                                    {
                                        new Tuple<string, string>("iconparticulier.png", "Particulier"),
                                        new Tuple<string, string>("iconpro.png", "Professionnel")
                                    }, "Annuler");

                                if (confirmation == "Particulier")
                                {
                                    await CoreMethods.PushPageModel<NewContactPageModel>(new Tuple<bool, bool, object>(false, true, null));
                                }
                                else if (confirmation == "Professionnel")
                                {
                                    await CoreMethods.PushPageModel<NewContactPageModel>(new Tuple<bool, bool, object>(true, true, null));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every TabIndex other than 0, including values other than 1, opens the
                        // new-company page.
                        await CoreMethods.PushPageModel<NewCompanyPageModel>();
                    }
                });
            }
        }


        public Command RefreshCommand
        {
            get
            {
                return new Command(
                    async () =>
                    {
                        IsRefreshing = true;

                        // The company search in force is passed back in, so a refresh of the
                        // companies tab stays within that search. Whether contacts are filtered is
                        // decided inside LoadData by IsFilterActive, not by the list passed here.
                        if (Filters != null && Filters.Any())
                        {
                            var filters = Filters.Where(x => x.IsSelected);
                            await LoadData(filters.ToList(), _companySearchText);
                        }
                        else
                        {
                            await LoadData(null, _companySearchText);
                        }

                        IsRefreshing = false;
                    });
            }
        }

        public Command SearchCommand
        {
            get
            {
                // The search string comes from the command parameter, not from SearchText.
                return new Command<string>(async (searchString) =>
                {
                    if (TabIndex == 0)
                    {
                        // Null or empty input takes the else branch, but whitespace-only input
                        // still goes through word splitting.
                        if (searchString?.Length > 0)
                        {
                            searchString = searchString.ToLower();
                            // For example, "Ana Smith " becomes "ana smith " after lowering, then
                            // "ana smith" after Trim, then the words "ana" and "smith". A double
                            // space inside the text yields an empty word, which also becomes a
                            // filter item.
                            string[] words = searchString.Trim().Split(' ');

                            var searchNameFilter = CreateSearchEngineFilter(words, "SearchName");
                            if (Filters == null)
                            {
                                Filters = new List<FilterCategoryModel>();
                            }
                            else
                            {
                                // The previous search category is removed before the new one is
                                // added, so repeated searches replace each other instead of piling
                                // up.
                                RemoveSearchEngineFilter();
                            }

                            Filters.Add(searchNameFilter);

                            if (Filters != null)
                            {
                                // Recomputed from the category-level IsSelected flags. If none is
                                // selected, the else branch drops the search category again and
                                // loads unfiltered data.
                                IsFilterActive = Filters.Any(arg => arg.IsSelected == true);
                            }

                            if (IsFilterActive)
                            {
                                var filters = Filters.Where(x => x.IsSelected == true);
                                // The null company search makes LoadData clear _companySearchText.
                                await LoadData(filters.ToList(), null);
                            }
                            else
                            {
                                RemoveSearchEngineFilter();
                                await LoadData();
                            }
                        }
                        else
                        {
                            // An empty search drops only the search category; any other selected
                            // categories still filter the reload.
                            RemoveSearchEngineFilter();

                            if (Filters != null)
                            {
                                IsFilterActive = Filters.Any(arg => arg.IsSelected == true);
                            }

                            if (IsFilterActive)
                            {
                                var filters = Filters.Where(x => x.IsSelected == true);
                                await LoadData(filters.ToList());
                            }
                            else
                            {
                                await LoadData();
                            }
                        }
                    }
                    else if (TabIndex == 1)
                    {
                        if (searchString?.Length > 0)
                        {
                            // The companies tab uses the raw text, with no lowering or splitting,
                            // and LoadData stores it as _companySearchText. Whitespace-only text
                            // is stored, but paging treats it as no search because of
                            // IsNullOrWhiteSpace.
                            await LoadData(null, searchString);
                        }
                        else
                        {
                            await LoadData();
                        }
                    }
                });
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Loads the first page of both lists on initialisation. Because this override is async
        /// void, the caller does not wait for the load to finish.
        /// </summary>
        public async override void Init(object initData)
        {
            base.Init(initData);
            await LoadData();
        }

        public async override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            // Only a returned sequence of filter categories is handled; any other returned data is
            // ignored.
            if (returnedData is IEnumerable<FilterCategoryModel>)
            {
                Filters = ((IEnumerable<FilterCategoryModel>)returnedData).ToList();
                // An empty returned list leaves IsFilterActive as it was, so the branch below
                // follows the previous state.
                if (Filters != null && Filters.Any())
                {
                    IsFilterActive = Filters.Any(arg => arg.IsSelected == true);
                }

                if (IsFilterActive)
                {
                    var filters = Filters.Where(x => x.IsSelected == true);
                    await LoadData(filters.ToList());
                }
                else
                {
                    await LoadData();
                }
            }
        }

        /// <summary>
        /// Removes the first "SearchName" category found and reports whether one was removed. Null
        /// or empty Filters returns false.
        /// </summary>
        private bool RemoveSearchEngineFilter()
        {
            if (Filters != null && Filters.Any())
            {
                if (Filters.Any(item => item.CategoryName == "SearchName"))
                {
                    var searchName = Filters.Where(x => x.CategoryName == "SearchName");
                    if (searchName != null && searchName.Any())
                    {
                        var search = searchName.First();
                        Filters.Remove(search);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a hidden, single-choice category named by type, with one selected and active item
        /// per word and the word held in PropertyName. SelectedFilters is a separate list that
        /// references the same item objects.
        /// </summary>
        private FilterCategoryModel CreateSearchEngineFilter(string[] words, string type)
        {
            var filterModel = new FilterCategoryModel
            {
                CategoryName = type,
                IsMultipleSelector = false,
                IsVisible = false
            };

            var filterItemList = new ObservableCollection<FilterItemModel>();
            foreach (var w in words)
            {
                filterItemList.Add(new FilterItemModel
                {
                    PropertyName = w,
                    IsSelected = true,
                    IsActive = true
                });
            }
            filterModel.CategoryItemSource = filterItemList;
            filterModel.SelectedFilters = new List<FilterItemModel>(filterItemList);

            return filterModel;
        }

        /// <summary>
        /// Reloads both lists from the first page. A non-empty companySearch is kept in
        /// _companySearchText so later pages stay within it; none clears it.
        /// </summary>
        public async Task LoadData(List<FilterCategoryModel> filters = null, string companySearch = null)
        {
            IsLoading = true;

            // Clearing the bound list first leaves the view empty while the fetch runs.
            _contacts = null;
            Contacts = null;

            long contactsCount;

            // Contacts are filtered only when IsFilterActive is true and the contacts tab is
            // shown; the filters argument is read only in that branch.
            if (!IsFilterActive || TabIndex == 1)
            {
                _contacts = await StoreManager.ContactStore.GetItemsAsync();
                // The store result is cast to IQueryResultEnumerable to read TotalCount, the
                // number of rows on the server rather than in this page. A result of any other
                // type throws InvalidCastException.
                contactsCount = ((IQueryResultEnumerable<Contact>)_contacts).TotalCount;
            }
            else
            {
                var result = await StoreManager.ContactStore.GetItemsWithFiltersAsync(filters);
                if (result != null)
                {
                    _contacts = result.results;
                    contactsCount = result.count;
                }
                else
                {
                    // On a null result, _contacts stays null: Contacts is set to an empty
                    // collection and IsLoadMore keeps its previous value.
                    contactsCount = 0;
                }
            }
            

            if (_contacts != null)
            {
                IsEmpty = false;

                contactsList = new List<Contact>(_contacts);

                // With a total of 57 and a first page of 20, 57 - 20 = 37 > 0, so IsLoadMore
                // becomes true. With a total of 20, the result is 0 and IsLoadMore is false.
                if (Convert.ToInt32(contactsCount) - _contacts.Count() > 0)
                {
                    IsLoadMore = true;
                }
                else
                {
                    IsLoadMore = false;
                }
            }

            Contacts = new ObservableCollection<Contact>(_contacts ?? new List<Contact>());

            // On the companies tab, IsLoadMore is set from the company result instead.
            _companies = null;
            Companies = null;

            // A null or empty search fetches the unsearched company list and clears the stored
            // search text.
            if (string.IsNullOrEmpty(companySearch))
            {
                _companySearchText = null;
                _companies = await StoreManager.CompanyStore.GetItemsAsync();
                // contactsCount is reused here to hold the company total.
                contactsCount = ((IQueryResultEnumerable<Company>)_companies).TotalCount;
            }
            else
            {
                _companySearchText = companySearch;
                _companies = await StoreManager.CompanyStore.SearchCompany(companySearch);
                contactsCount = ((IQueryResultEnumerable<Company>)_companies).TotalCount;
            }

            if (_companies != null || !_companies.Any())
            {
                IsEmpty = false;

                companiesList = new List<Company>(_companies);

                // Only tab 1 changes IsLoadMore here, so on tab 0 the value set from the contact
                // total stands.
                if (TabIndex == 1 && Convert.ToInt32(contactsCount) - _companies.Count() > 0)
                {
                    IsLoadMore = true;
                }
                else if (TabIndex == 1)
                {
                    IsLoadMore = false;
                }
            }

            Companies = new ObservableCollection<Company>(_companies);

            IsLoading = false;
        }

        public Command LoadMoreCommand
        {
            get
            {
                return new Command(
                    async () =>
                    {
                        // loadingMore blocks a second page request while one is in flight. Nothing
                        // is fetched once the last page is known to be loaded.
                        if (!IsLoadMore || loadingMore) return;
                        loadingMore = true;

                        // Tab 0 follows the same IsFilterActive choice as LoadData, using the
                        // number of contacts already shown as the offset.
                        if (TabIndex == 0)
                        {
                            long contactCount;

                            if (!IsFilterActive)
                            {
                                _contacts = await StoreManager.ContactStore.GetNextItemsAsync(Contacts.Count);
                                contactCount = ((IQueryResultEnumerable<Contact>)_contacts).TotalCount;
                            }
                            else
                            {
                                // Filters is read again at this point, so selection changes made
                                // since the last load apply to the next page.
                                var filters = Filters.Where(x => x.IsSelected);
                                var result = await StoreManager.ContactStore.GetNextItemsWithFiltersAsync(Contacts.Count, filters.ToList());
                                if (result != null)
                                {
                                    _contacts = result.results;
                                    contactCount = result.count;
                                }
                                else
                                {
                                    _contacts = null;
                                    contactCount = 0;
                                }
                            }

                            // A missing or empty page shows the error instead of appending the
                            // previous one again.
                            if (_contacts != null && _contacts.Any())
                            {
                                IsEmpty = false;

                                // For example, 20 loaded plus a page of 20 gives 40 shown. With a
                                // total of 57, 57 - 40 = 17 > 0, so IsLoadMore stays true.
                                contactsList.AddRange(_contacts);

                                Contacts = new ObservableCollection<Contact>(contactsList);

                                if (Convert.ToInt32(contactCount) - Contacts.Count() > 0)
                                {
                                    IsLoadMore = true;
                                }
                                else
                                {
                                    IsLoadMore = false;
                                }
                            }
                            else
                            {
                                IsLoadMore = false;

                                await CoreMethods.DisplayAlert("Erreur", "Impossibilité de charger les données", "OK");
                            }
                        }

                        // This is a separate check rather than an else, so only the branch for the
                        // current TabIndex runs.
                        if (TabIndex == 1)
                        {
                            long companyCount;

                            // Uses the search stored by LoadData, so later pages come from the
                            // same search as the first one.
                            if (String.IsNullOrWhiteSpace(_companySearchText))
                            {
                                _companies = await StoreManager.CompanyStore.GetNextItemsAsync(Companies.Count);
                                companyCount = ((IQueryResultEnumerable<Company>)_companies).TotalCount;
                            }
                            else
                            {
                                _companies = await StoreManager.CompanyStore.SearchCompanyNext(Companies.Count, _companySearchText);
                                companyCount = ((IQueryResultEnumerable<Company>)_companies).TotalCount;
                            }

                            if (_companies != null || !_companies.Any())
                            {
                                IsEmpty = false;

                                // New companies are appended to the list built by LoadData, and
                                // the bound collection is rebuilt from it.
                                companiesList.AddRange(_companies);

                                Companies = new ObservableCollection<Company>(companiesList);

                                if (Convert.ToInt32(companyCount) - Companies.Count() > 0)
                                {
                                    IsLoadMore = true;
                                }
                                else
                                {
                                    IsLoadMore = false;
                                }
                            }
                            else
                            {
                                IsLoadMore = false;

                                await CoreMethods.DisplayAlert("Erreur", "Impossibilité de charger les données", "OK");
                            }
                        }

                        // The flag is cleared only after both tab branches have finished.
                        loadingMore = false;
                    });
            }

        }

        #endregion

        #region Others

        /// <summary>
        /// Switching tabs clears the search text and reloads. When filters are active, it first
        /// deselects every filter item. Choosing the current tab again reloads with the selected
        /// filters.
        /// </summary>
        public async Task TabSelectedChanged(Int32 index)
        {
            // A different tab resets the search and, when needed, the filters before reloading.
            if (index != TabIndex)
            {
                TabIndex = index;

                SearchText = null;

                if (IsFilterActive)
                {
                    // IsEmpty is set to true before filters are reset. LoadData sets it back to
                    // false once it gets a non-null result.
                    IsEmpty = true;

                    // Every category keeps its place in Filters, including any "SearchName"
                    // category. Its SelectedFilters is nulled and each of its items is deactivated
                    // and deselected.
                    foreach (var item in Filters)
                    {
                        item.SelectedFilters = null;
                        foreach (var subItem in item.CategoryItemSource)
                        {
                            subItem.IsActive = false;
                            subItem.IsSelected = false;
                        }
                    }

                    // LoadData runs before IsFilterActive is cleared. When the new tab is 0,
                    // contacts are therefore fetched through GetItemsWithFiltersAsync with a null
                    // filter list.
                    await LoadData();

                    IsFilterActive = false;
                }
                else
                {
                    await LoadData();
                }
            }
            else
            {
                // Reselecting the same tab reloads with the selected categories and no company
                // search, which clears _companySearchText.
                if (Filters != null && Filters.Any())
                {
                    var filters = Filters.Where(x => x.IsSelected == true);
                    await LoadData(filters.ToList());
                }
                else
                {
                    await LoadData();
                }
            }
        }

        #endregion
    }
}
