/*
 * Drives the contact filter page: it builds the list of filter categories, opens a page for the
 * category the user picks, and hands the list back to the previous page model when the user
 * applies or backs out. Init fills Filters either from a list passed in or from LoadFilter, which
 * reads tags, collection sources, sales teams and coworkers from StoreManager stores. Init also
 * records the positions of the last two visible categories, and does all of this only when
 * ContactListTab2PageModel.TabIndex is 0. When a category comes back, ReverseInit uses those
 * positions to narrow the coworker list to the chosen teams, or the team list to the chosen
 * coworkers' shared teams. ResetFilters clears every selection and refills the full team and
 * coworker lists before BackCommand returns.
 */
using FreshMvvm;
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CustomControls;
using Xamarin.Forms;

namespace ZENRERO.ViewModels
{
    public class FilterListPageModel : BaseViewModel
    {
        #region Public 
        /// <summary>
        /// Every category in display order, hidden ones included. The setter compares by reference,
        /// since ObservableCollection does not override Equals, so assigning the same collection
        /// raises no notification; adding or removing items does not go through this setter.
        /// </summary>
        public ObservableCollection<FilterCategoryModel> Filters
        {
            get => filters;
            set
            {
                if (Equals(filters, value))
                    return;

                filters = value;
                RaisePropertyChanged(nameof(Filters));
            }
        }
        /// <summary>
        /// A snapshot of the categories whose IsVisible was true when Init built it. It is a new
        /// collection, so later changes to IsVisible or to Filters do not show here until Init runs
        /// again.
        /// </summary>
        public ObservableCollection<FilterCategoryModel> FiltersVisible
        {
            get => filtersVisible;
            set
            {
                if (Equals(filtersVisible, value))
                    return;

                filtersVisible = value;
                RaisePropertyChanged(nameof(FiltersVisible));
            }
        }

        /// <summary>
        /// Does nothing, not even base.Init, unless ContactListTab2PageModel.TabIndex is 0.
        /// initData picks the source: a list of two or more categories is used as it is, and a list
        /// of exactly one is appended after the default categories from LoadFilter. Anything else
        /// builds the defaults alone. For example, passing one category whose IsVisible is false,
        /// after a default build of 8 categories, gives 9 in Filters and 8 in FiltersVisible.
        /// </summary>
        public override async void Init(object initData)
        {
            if (ContactListTab2PageModel.TabIndex == 0)
            {
                IsLoading = true;
                base.Init(initData);

                // An empty list (a name search that was cleared) builds the default categories.
                if (initData is List<FilterCategoryModel> passed && passed.Any())
                {
                    // Two or more categories are taken as the full list: no store is read, and the
                    // items are copied into a new collection.
                    if (passed.Count > 1)
                    {
                        Filters = new ObservableCollection<FilterCategoryModel>(passed);
                        FiltersVisible = new ObservableCollection<FilterCategoryModel>(Filters.Where(x => x.IsVisible));
                        // lastVisibleIndex and secondLastVisibleIndex mark the last and second-to-last
                        // visible categories. For example, 8 visible categories give 7 and 6.
                        // ReverseInit uses them as the positions of "Suivi par" and "Equipe de
                        // vente".
                        lastVisibleIndex = FiltersVisible.Count() - 1;
                        // Both indices count positions in FiltersVisible, but ReverseInit applies
                        // them to Filters. They point at the same categories only while every
                        // hidden category sits after all visible ones, as the appended single
                        // category below does.
                        secondLastVisibleIndex = lastVisibleIndex - 1;
                    }
                    else if (passed.Count == 1)
                    {
                        // The passed category is added after the defaults, so it lands at the end
                        // of Filters, behind "Suivi par" when that category exists.
                        var list = await LoadFilter();

                        Filters = new ObservableCollection<FilterCategoryModel>(list);
                        Filters.Add(passed.First());
                        FiltersVisible = new ObservableCollection<FilterCategoryModel>(Filters.Where(x => x.IsVisible));
                        lastVisibleIndex = FiltersVisible.Count() - 1;
                        secondLastVisibleIndex = lastVisibleIndex - 1;
                    }
                }
                else
                {
                    var list = await LoadFilter();

                    // LoadFilter always adds Statut, Check In, Poids and Code Postal, so a list it
                    // returns is never empty and this branch assigns Filters.
                    if (list != null && list.Any())
                    {
                        Filters = new ObservableCollection<FilterCategoryModel>(list);
                        FiltersVisible = new ObservableCollection<FilterCategoryModel>(Filters.Where(x => x.IsVisible));
                        lastVisibleIndex = FiltersVisible.Count() - 1;
                        secondLastVisibleIndex = lastVisibleIndex - 1;
                    }
                }
                // IsLoading is reset only on this path; for other tabs the method returns without
                // having set it.
                IsLoading = false;


            }
        }

        /// <summary>
        /// Builds the default categories. Fixed-choice categories get literal labels; the others
        /// get (Name, Id) pairs read from StoreManager stores. A store-backed category is left out
        /// when its source is empty. The team and coworker categories also need more than one entry
        /// before they are added.
        /// </summary>
        async Task<List<FilterCategoryModel>> LoadFilter()
        {
            List<FilterCategoryModel> filterList = new List<FilterCategoryModel>();

            // Statut allows one choice at a time, unlike the multiple-selector categories that
            // follow.
            FilterCategoryModel ftStatut = new FilterCategoryModel()
            {
                CategoryName = "Statut",
                IsMultipleSelector = false
            };

            ftStatut.AddFilterItems(new[] { "Tous", "Lead", "Prospect", "Client", "Autres" });


            FilterCategoryModel ftCheckIn = new FilterCategoryModel()
            {
                CategoryName = "Check In",
                IsMultipleSelector = true
            };

            ftCheckIn.AddFilterItems(new[] { "Tous", "Rouge", "Orange", "Vert", "Noir" });

            FilterCategoryModel ftWeight = new FilterCategoryModel()
            {
                CategoryName = "Poids",
                IsMultipleSelector = true
            };

            ftWeight.AddFilterItems(new[] { "0", "1", "2", "3", "4", "5" });

            FilterCategoryModel ftTag = null;
            // Tags appear only when the store returns at least one tag, each paired with its Id.
            var tags = await StoreManager.TagStore.GetItemsAsync(false, false);

            if (tags != null && tags.Any())
            {
                ftTag = new FilterCategoryModel()
                {
                    CategoryName = "Tags",
                    IsMultipleSelector = true
                };

                List<Tuple<string, string>> listTag = new List<Tuple<string, string>>();

                foreach (var item in tags)
                {
                    listTag.Add(new Tuple<string, string>(item.Name, item.Id));
                }
                ftTag.AddFilterItems(listTag);
            }

            // Code Postal gets no items here. Its FilterType of SearchCode makes
            // ItemSelectedCommand open SearchPostalPageModel instead of the detail page.
            FilterCategoryModel ftPostalCode = new FilterCategoryModel()
            {
                CategoryName = "Code Postal",
                FilterType = FilterType.SearchCode,
                IsMultipleSelector = true
            };

            FilterCategoryModel ftCollectSource = null;
            var collectSourceList = await StoreManager.CollectSourceStore.GetItemsAsync(false, false);

            if (collectSourceList != null && collectSourceList.Any())
            {
                ftCollectSource = new FilterCategoryModel()
                {
                    CategoryName = "Source de Collecte",
                    IsMultipleSelector = true
                };

                List<Tuple<string, string>> collectSourceTuple = new List<Tuple<string, string>>();

                foreach (var item in collectSourceList)
                {
                    collectSourceTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                }
                ftCollectSource.AddFilterItems(collectSourceTuple);
            }

            // Team ids for the user id stored in Helpers.Settings. The same sequence drives both
            // the team and the coworker category.
            IEnumerable<string> salesTeamIds = await StoreManager.UserSalesTeamStore.GetSalesTeamIdsByUserIdAsync(Helpers.Settings.UserId);

            FilterCategoryModel ftSaleTeam = null;
            
            // The team category is created only for a user in two or more teams, since a single
            // team leaves nothing to choose. Teams are fetched one at a time, in the order the ids
            // came back.
            if (salesTeamIds != null && salesTeamIds.Count() > 1)
            {

                List<SalesTeam> salesteams = new List<SalesTeam>();

                foreach (var id in salesTeamIds)
                {
                    salesteams.Add(await StoreManager.SalesTeamStore.GetItemAsync(id));
                }


                ftSaleTeam = new FilterCategoryModel()
                {
                    CategoryName = "Equipe de vente",
                    IsMultipleSelector = false
                };
                
                List<Tuple<string, string>> salesTeamTuple = new List<Tuple<string, string>>();

                foreach (var item in salesteams)
                {
                    salesTeamTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                }
                ftSaleTeam.AddFilterItems(salesTeamTuple);
            }

            FilterCategoryModel ftCoworker = null;
            // Coworkers are gathered from every one of the user's teams, even when there is only
            // one team.
            if(salesTeamIds != null && salesTeamIds.Any())
            {
                List<User> users = new List<User>();

                foreach (var teamId in salesTeamIds)
                {
                    var userlist = await StoreManager.UserStore.GetUsersBySalesTeamId(teamId);
                    if(userlist != null && userlist.Any())
                    {
                        users.AddRange(userlist);
                    }
                }

                // Users in several teams are listed once. For example, team A with u1, u2 and team
                // B with u2, u3 gives u1, u2, u2, u3; grouping on Id and keeping the first of each
                // group leaves u1, u2, u3 in first-seen order.
                var distinctUsers = users.GroupBy(x => x.Id).Select(g => g.First()).ToList();

                // At least two distinct users are needed, so a single distinct user gives no
                // "Suivi par" category.
                if (users != null && distinctUsers.Count() > 1)
                {
                    ftCoworker = new FilterCategoryModel()
                    {
                        CategoryName = "Suivi par",
                        IsMultipleSelector = false
                    };

                    List<Tuple<string, string>> coworkerTuple = new List<Tuple<string, string>>();

                    foreach (var item in distinctUsers)
                    {
                        coworkerTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                    }
                    ftCoworker.AddFilterItems(coworkerTuple);
                }
            }

            
            

            // The order of categories is fixed. When both are present, "Suivi par" is last and
            // "Equipe de vente" comes right before it. ReverseInit relies on this through
            // lastVisibleIndex and secondLastVisibleIndex.
            filterList.Add(ftStatut);
            filterList.Add(ftCheckIn);
            filterList.Add(ftWeight);
            if(ftTag != null)
            {
                filterList.Add(ftTag);
            }            
            filterList.Add(ftPostalCode);
            if (ftCollectSource != null)
            {
                filterList.Add(ftCollectSource);
            }            
            
            if (ftSaleTeam != null)
            {
                filterList.Add(ftSaleTeam);
            }
            if (ftCoworker != null)
            {
                filterList.Add(ftCoworker);
            }
            
            return filterList;
        }

        /// <summary>
        /// Receives the category returned by a page model popped back to this one; returnedData
        /// must be a FilterCategoryModel. While "Suivi par" is the last visible category, a
        /// returned "Equipe de vente" rebuilds the coworker list, and a returned "Suivi par"
        /// rebuilds the team list, so each choice narrows the other.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            IsLoading = true;
            base.ReverseInit(returnedData);
            var filter = (FilterCategoryModel)returnedData;

            if (Filters != null)
            {
                // Cross-narrowing runs only when "Suivi par" was added as the last visible category
                // (the hidden name search, when there is one, comes after it).
                if(Filters.Last(x => x.IsVisible).CategoryName == "Suivi par")
                {
                    if (filter.CategoryName == "Equipe de vente")
                    {
                        // With no team selected, the coworker list goes back to everyone in all of
                        // the user's teams, built the same way as in LoadFilter.
                        if (filter.SelectedFilters.Count() == 0)
                        {
                            IEnumerable<string> salesTeamIds = await StoreManager.UserSalesTeamStore.GetSalesTeamIdsByUserIdAsync(Helpers.Settings.UserId);
                            
                            if (salesTeamIds != null && salesTeamIds.Any())
                            {
                                List<User> users = new List<User>();

                                foreach (var teamId in salesTeamIds)
                                {
                                    var userlist = await StoreManager.UserStore.GetUsersBySalesTeamId(teamId);
                                    if (userlist != null && userlist.Any())
                                    {
                                        users.AddRange(userlist);
                                    }
                                }
                                
                                var distinctUsers = users.GroupBy(x => x.Id).Select(g => g.First()).ToList();

                                // Clearing first keeps items from an earlier narrowing out of the
                                // rebuilt list.
                                Filters[lastVisibleIndex].CategoryItemSource.Clear();
                                List<Tuple<string, string>> coworkerTuple = new List<Tuple<string, string>>();

                                foreach (var item in distinctUsers)
                                {
                                    coworkerTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                                }
                                Filters[lastVisibleIndex].AddFilterItems(coworkerTuple);
                            }
                        }
                        else
                        {
                            // With teams selected, only their members are listed. For example, T1
                            // with u1, u2 and T2 with u2, u3 give u1, u2, u2, u3. Grouping on the
                            // id in Item2 then leaves u1, u2, u3.
                            Filters[lastVisibleIndex].CategoryItemSource.Clear();
                            List<Tuple<string, string>> coworkerTuple = new List<Tuple<string, string>>();

                            foreach (var team in filter.SelectedFilters)
                            {
                                var users = await StoreManager.UserStore.GetUsersBySalesTeamId(team.Id);
                                if (users != null && users.Any())
                                {
                                    foreach (var item in users)
                                    {
                                        coworkerTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                                    }
                                }
                            }
                            var distinctCoworkers = coworkerTuple.GroupBy(x => x.Item2).Select(g => g.First()).ToList();

                            Filters[lastVisibleIndex].AddFilterItems(distinctCoworkers);
                        }

                    }

                    if (filter.CategoryName == "Suivi par")
                    {
                        // The team list is narrowed only while no team category is selected. This
                        // keeps an explicit team choice from being overwritten by the coworker
                        // choice. Without a team category (one team only) there is nothing to narrow.
                        if(Filters[secondLastVisibleIndex].CategoryName == "Equipe de vente" && !Filters[secondLastVisibleIndex].IsSelected)
                        {
                            Filters[secondLastVisibleIndex].CategoryItemSource.Clear();
                            List<Tuple<string, string>> salesTeamTuple = new List<Tuple<string, string>>();
                            // With no coworker selected, the team list goes back to all of the
                            // current user's own teams.
                            var coworkerIds = filter.SelectedFilters.Any() ? filter.SelectedFilters.Select(x => x.Id) : new[] { Helpers.Settings.UserId };
                            foreach (var id in coworkerIds)
                            {
                                var salesTeamsOfUserSelected = await StoreManager.UserSalesTeamStore.GetItemsByUserIdAsync(id);
                                var mySalesTeams = await StoreManager.UserSalesTeamStore.GetItemsByUserIdAsync(Helpers.Settings.UserId);
                                
                                // Keeps only the teams the selected coworker shares with the
                                // current user. For example, a coworker in T1 and T2 and a user in
                                // T2 and T3 give T2. A second coworker in T2 and T3 adds T2 and
                                // T3, and grouping on the team id in Item2 below leaves T2, T3.
                                var salesTeamFilter = salesTeamsOfUserSelected.Where(n => mySalesTeams.Select(n1 => n1.SalesTeamId).Contains(n.SalesTeamId));
                                
                                if (salesTeamFilter != null && salesTeamFilter.Any())
                                {
                                    foreach (var item in salesTeamFilter)
                                    {
                                        salesTeamTuple.Add(new Tuple<string, string>(item.SalesTeamName, item.SalesTeamId));
                                    }
                                }
                            }
                            var distinctSalesTeams = salesTeamTuple.GroupBy(x => x.Item2).Select(g => g.First()).ToList();

                            Filters[secondLastVisibleIndex].AddFilterItems(distinctSalesTeams);
                        }
                    }
                }
            }
            IsLoading = false;
        }

        /// <summary>
        /// A new Command is created on every read of this property. On tab 0, selections are
        /// cleared before Filters is handed back, so backing out returns a list with nothing
        /// selected; on other tabs Filters goes back untouched. PopPageModel passes Filters as data
        /// to the previous page model's ReverseInit, here as a modal, animated pop.
        /// </summary>
        public Command BackCommand =>
            new Command(async () =>
            {
                if (ContactListTab2PageModel.TabIndex == 0)
                {
                    await ResetFilters();
                }

                await CoreMethods.PopPageModel(Filters, true, true);
            });

        /// <summary>
        /// Returns Filters with the current selections kept, unlike BackCommand, and whatever the
        /// tab.
        /// </summary>
        public Command ApplyCommand =>
        new Command(async () =>
        {
            await CoreMethods.PopPageModel(Filters, true, true);
        });

        /// <summary>
        /// Categories of type Standart open FilterDetailPageModel. Every other type, such as the
        /// SearchCode of Code Postal, opens SearchPostalPageModel. The category itself becomes the
        /// init data of the pushed page model.
        /// </summary>
        public Command ItemSelectedCommand =>
            new Command<object>(async obj =>
            {
                if ((obj as FilterCategoryModel).FilterType == FilterType.Standart)
                {
                    await CoreMethods.PushPageModel<FilterDetailPageModel>(obj, true, true);
                }
                else
                {
                    await CoreMethods.PushPageModel<SearchPostalPageModel>(obj, true, true);
                }
            });

        /// <summary>
        /// Works in two passes: first every selection is dropped, then the team and coworker lists
        /// are refilled in full, since ReverseInit may have narrowed them.
        /// </summary>
        private async Task ResetFilters()
        {
            if (Filters != null)
            {
                foreach (var filter in Filters)
                {
                    // The category named "SearchName" keeps its selection. Every other category
                    // has SelectedFilters set to null and each of its items unmarked.
                    if (filter.CategoryName != "SearchName")
                    {
                        filter.SelectedFilters = null;
                        foreach (var item in filter.CategoryItemSource)
                        {
                            item.IsActive = false;
                            item.IsSelected = false;
                        }
                    }
                }
            }

            if (Filters != null)
            {
                // The lists are rebuilt only when both the team and the coworker category exist,
                // which is the case where ReverseInit narrows them. Positions are found here by
                // name rather than taken from lastVisibleIndex.
                if (Filters.ToList().Exists(x => x.CategoryName == "Equipe de vente"))
                {
                    if (Filters.ToList().Exists(x => x.CategoryName == "Suivi par"))
                    {
                        IEnumerable<string> salesTeamIds = await StoreManager.UserSalesTeamStore.GetSalesTeamIdsByUserIdAsync(Helpers.Settings.UserId);

                        // The team list is refilled only for a user in two or more teams, the same
                        // condition under which LoadFilter created the category.
                        if (salesTeamIds != null && salesTeamIds.Count() > 1)
                        {
                            List<SalesTeam> salesteams = new List<SalesTeam>();

                            foreach (var id in salesTeamIds)
                            {
                                salesteams.Add(await StoreManager.SalesTeamStore.GetItemAsync(id));
                            }

                            List<Tuple<string, string>> salesTeamTuple = new List<Tuple<string, string>>();

                            foreach (var item in salesteams)
                            {
                                salesTeamTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                            }
                            var indexToClean = Filters.ToList().FindIndex(x => x.CategoryName == "Equipe de vente");
                            Filters[indexToClean].CategoryItemSource.Clear();
                            Filters[indexToClean].AddFilterItems(salesTeamTuple);
                        }
                        // The coworker list is refilled from all of the user's teams and
                        // deduplicated by user id, as in LoadFilter.
                        if (salesTeamIds != null && salesTeamIds.Any())
                        {
                            List<User> users = new List<User>();

                            foreach (var teamId in salesTeamIds)
                            {
                                var userlist = await StoreManager.UserStore.GetUsersBySalesTeamId(teamId);
                                if (userlist != null && userlist.Any())
                                {
                                    users.AddRange(userlist);
                                }
                            }

                            var distinctUsers = users.GroupBy(x => x.Id).Select(g => g.First()).ToList();

                            List<Tuple<string, string>> coworkerTuple = new List<Tuple<string, string>>();

                            foreach (var item in distinctUsers)
                            {
                                coworkerTuple.Add(new Tuple<string, string>(item.Name, item.Id));
                            }


                            var indexToCleanCoWork = Filters.ToList().FindIndex(x => x.CategoryName == "Suivi par");
                            Filters[indexToCleanCoWork].CategoryItemSource.Clear();
                            Filters[indexToCleanCoWork].AddFilterItems(coworkerTuple);
                        }
                    }
                }
            }
        }
        #endregion

        #region Private
        private ObservableCollection<FilterCategoryModel> filters;
        private ObservableCollection<FilterCategoryModel> filtersVisible;

        /// <summary>
        /// Positions of the last and the second-to-last visible category, set by Init and read by
        /// ReverseInit. Both are 0 until Init has built a list.
        /// </summary>
        int lastVisibleIndex;
        int secondLastVisibleIndex;
        #endregion
    }
}
