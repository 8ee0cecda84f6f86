/*
 * Backs a pop-up that searches users and returns the one tapped. SearchCommand turns typed text
 * into a hidden "SearchName" filter category in Filters and calls LoadData, which fetches the
 * first page, either unfiltered or filtered, and restarts usersList. LoadMoreCommand then requests
 * further pages, using Users.Count as the offset and choosing the filtered call whenever Filters
 * is not empty, and appends each page to usersList. IsLoadMore, derived from the reported total,
 * gates paging, and ItemTapCommand hands the tapped User to the page and closes the pop-ups.
 */
using Microsoft.WindowsAzure.MobileServices;
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using ZENRERO.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZENRERO.Helpers.PopUps
{
    /// <summary>
    /// View model for the user search pop-up; the search filter lives in Filters, and the loaded
    /// page and the next-page state live in _users, usersList and IsLoadMore.
    /// </summary>
    public class SearchUserPageModel : BaseViewModel
    {
        private ObservableCollection<User> itemSource;

        public ObservableCollection<User> ItemSource
        {
            get { return itemSource; }

            set
            {
                // Each setter in this class returns early on an equal value, so bindings get
                // PropertyChanged only on a real change.
                if (Equals(itemSource, value))
                {
                    return;
                }
                else
                {
                    itemSource = value;
                    RaisePropertyChanged();
                }
            }
        }

        bool isResultAvailable;

        public bool IsResultAvailable
        {
            get { return isResultAvailable; }

            set
            {
                if (isResultAvailable == value)
                {
                    return;
                }
                else
                {
                    isResultAvailable = value;
                    RaisePropertyChanged();
                }
            }
        }

        bool isHeaderVisible;

        public bool IsHeaderVisible
        {
            get { return isHeaderVisible; }

            set
            {
                if (isHeaderVisible == value)
                {
                    return;
                }
                else
                {
                    isHeaderVisible = value;
                    RaisePropertyChanged();
                }
            }
        }

        string countText;

        public string CountText
        {
            get { return countText; }

            set
            {
                // Ordinal comparison, so text that differs only by case counts as a change and
                // notifies.
                if (String.Equals(countText, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    countText = value;
                    RaisePropertyChanged();
                }
            }
        }


        string searchText;

        public string SearchText
        {
            get { return searchText; }

            set
            {
                if (String.Equals(searchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    searchText = value;
                    RaisePropertyChanged();
                }
            }
        }

        List<FilterCategoryModel> filters = new List<FilterCategoryModel>();
        /// <summary>
        /// Private, so bindings do not read it; it holds the categories a search builds, and
        /// LoadMoreCommand checks whether it is empty to pick the filtered or unfiltered next-page
        /// call.
        /// </summary>
        private List<FilterCategoryModel> Filters
        {
            get { return filters; }

            set
            {
                if (Equals(filters, value))
                {
                    return;
                }
                else
                {
                    filters = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Replaced as a whole, never edited in place, by LoadData and LoadMoreCommand; after
        /// LoadData completes it is never null, and its Count is the offset for the next page.
        /// </summary>
        public ObservableCollection<User> Users
        {
            get { return users; }

            set
            {
                if (Equals(users, value))
                {
                    return;
                }
                else
                {
                    users = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Removes the first category named "SearchName", so a new search replaces the old term
        /// instead of stacking a second one; returns true only when one was removed.
        /// </summary>
        private bool RemoveSearchEngineFilter()
        {
            if (Filters != null && Filters.Any())
            {
                // Where is lazy; First finishes reading the query before Remove runs, so the list
                // is not changed while it is being enumerated.
                var result = Filters.Where(x => x.CategoryName == "SearchName");
                if (result != null && result.Any())
                {
                    var item = result.First();
                    Filters.Remove(item);
                    return true;
                }
                else
                    return false;
            }
            return false;
        }

        public Command SearchCommand
        {
            get
            {
                // Each read of the property builds a new Command; its parameter is the text to
                // search for.
                return new Command<string>(async (string searchString) =>
                {
                    // A null string gives a null length, which compares as false, so null and
                    // empty text both take the else branch.
                    if (searchString?.Length > 0)
                    {
                        searchString = searchString.ToLower();
                        // Example: " Red Car" becomes "red car" after ToLower and Trim, then
                        // splits on spaces into "red" and "car", one filter item per word.
                        string[] words = searchString.Trim().Split(' ');
                        var searchNameFilter = CreateSearchEngineFilter(words, "SearchName");
                        //if existe
                        RemoveSearchEngineFilter();

                        Filters.Add(searchNameFilter);
                        // Only categories with IsSelected set are sent to the store;
                        // LoadMoreCommand applies the same selection for later pages.
                        await LoadData(Filters.Where(x => x.IsSelected).ToList());
                    }
                    else
                    {
                        RemoveSearchEngineFilter();
                        // With no text, the search category is dropped and an unfiltered first
                        // page is loaded.
                        await LoadData();
                    }
                });
            }
        }

        private FilterCategoryModel CreateSearchEngineFilter(string[] words, string type)
        {
            // CategoryName is the key RemoveSearchEngineFilter matches when the next search
            // replaces this category.
            var searchFilter = new FilterCategoryModel()
            {
                CategoryName = type,
                IsMultipleSelector = false,
                IsVisible = false
            };
            var items = new ObservableCollection<FilterItemModel>();
            foreach (var item in words)
            {
                // Each word becomes an item that is already selected and active, carrying the word
                // in PropertyName.
                items.Add(new FilterItemModel
                {
                    PropertyName = item,
                    IsSelected = true,
                    IsActive = true
                });
            }
            searchFilter.CategoryItemSource = items;

            // A separate list holding the same item objects, so every word counts as a selected
            // filter.
            searchFilter.SelectedFilters = new List<FilterItemModel>(items);

            return searchFilter;
        }

        /// <summary>
        /// A null argument means an unfiltered load.
        /// </summary>
        public async Task LoadData(List<FilterCategoryModel> searchFilters = null)
        {
            // Clearing _users and Users first empties the bound list while the request runs.
            IsLoading = true;
            _users = null;
            Users = null;
            IsHeaderVisible = true;

            long total;

            if (searchFilters == null)
            {
                _users = await StoreManager.UserStore.GetItemsAsync(false, false);
                // The result is read as IQueryResultEnumerable to get the server-side TotalCount,
                // which can exceed the number of rows in this page.
                total = (_users as IQueryResultEnumerable<User>).TotalCount;
                if (total > 0)
                {
                    IsResultAvailable = true;
                    CountText = string.Format("{0} {1}", total, ZENRERO.Resources.AppResources.ResultsContact);
                }
                else
                {
                    IsResultAvailable = false;
                }
            }
            else
            {
                // A non-null response counts as results available even when its count is 0; only a
                // null response sets IsResultAvailable false.
                var filtered = await StoreManager.UserStore.GetItemsWithFiltersAsync(searchFilters);
                if (filtered != null)
                {
                    _users = filtered.results;
                    total = filtered.count;
                    IsResultAvailable = true;
                    CountText = string.Format("{0} {1}", total, ZENRERO.Resources.AppResources.ResultsContact);
                }
                else
                {
                    total = 0;
                    IsResultAvailable = false;
                }
            }

            if (_users != null)
            {
                IsEmpty = false;
                // usersList restarts from this page; LoadMoreCommand appends to it.
                usersList = new List<User>(_users);

                // More pages exist while the total exceeds what was fetched. Example: total 45
                // with 20 rows returned gives 25 > 0, so IsLoadMore is true; total 20 with 20 rows
                // gives 0 and paging stops.
                if (Convert.ToInt32(total) - _users.Count() > 0)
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
                // Nothing is loaded, so there is no page to follow.
                IsLoadMore = false;
            }

            // The fallback to an empty list keeps Users non-null, which LoadMoreCommand relies on
            // when it reads Users.Count as the offset.
            Users = new ObservableCollection<User>(_users ?? new List<User>());
            IsLoading = false;
        }

        /// <summary>
        /// Every user loaded since the last LoadData. It is assigned before IsLoadMore can first
        /// become true, so LoadMoreCommand, gated on IsLoadMore, finds it set.
        /// </summary>
        List<User> usersList;
        bool loadingMore;

        public Command LoadMoreCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // loadingMore blocks a second request while one is running, because the list
                    // view can fire this command repeatedly while scrolling.
                    if (IsLoadMore && !loadingMore)
                    {
                        loadingMore = true;
                        long total;
                        // An empty Filters list means no search term is active, so paging
                        // continues unfiltered; otherwise the selected categories are sent again
                        // with the offset.
                        if (Filters == null || !Filters.Any())
                        {
                            // Users.Count is the number of rows already shown, used as the skip
                            // offset for the next page.
                            _users = await StoreManager.UserStore.GetNextItemsAsync(Users.Count);
                            total = (_users as IQueryResultEnumerable<User>).TotalCount;
                            if (total > 0)
                            {
                                IsResultAvailable = true;
                                CountText = string.Format("{0} {1}", total, ZENRERO.Resources.AppResources.ResultsContact);
                            }
                            else
                            {
                                IsResultAvailable = false;
                            }
                        }
                        else
                        {
                            var filtered = await StoreManager.UserStore.GetNextItemsWithFiltersAsync(Users.Count, Filters.Where(x => x.IsSelected).ToList());
                            if (filtered != null)
                            {
                                _users = filtered.results;
                                total = filtered.count;
                                IsResultAvailable = true;
                                CountText = string.Format("{0} {1}", total, ZENRERO.Resources.AppResources.ResultsContact);
                            }
                            else
                            {
                                // Clearing _users stops the previous page from being appended
                                // again and sends control to the error alert below.
                                _users = null;
                                total = 0;
                                IsResultAvailable = false;
                            }
                        }

                        if (_users != null)
                        {
                            IsEmpty = false;
                            usersList.AddRange(_users);
                            // Rebuilding Users from usersList replaces the bound collection in one
                            // assignment instead of adding rows one by one.
                            Users = new ObservableCollection<User>(usersList);

                            // Compares against the accumulated count: total 45 after pages of 20,
                            // 20 and 5 gives 45 - 45 = 0, which ends paging.
                            if (Convert.ToInt32(total) - Users.Count() > 0)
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
                            // A missing page also turns paging off, so further scrolling does not
                            // retry after the alert.
                            await CoreMethods.DisplayAlert("Erreur", "Impossibilité de charger les données", "OK");
                        }
                        // Cleared only after the awaited alert and all state updates, so no second
                        // request overlaps this one.
                        loadingMore = false;
                    }
                });
            }
        }

        /// <summary>
        /// Only the most recent page fetched; the accumulated list is usersList.
        /// </summary>
        IEnumerable<User> _users;
        ObservableCollection<User> users;

        public Command ItemTapCommand
        {
            get
            {
                // Stores the tapped item on the current page's Result, as a User or null if it is
                // another type, then closes every open pop-up, so the page already holds the
                // choice when the pop-ups go away.
                return new Command<object>(async (obj) =>
                {
                        (CurrentPage as SearchUserPage).Result = obj as User;
                        await PopupNavigation.Instance.PopAllAsync();
                });
            }
        }
    }
}
