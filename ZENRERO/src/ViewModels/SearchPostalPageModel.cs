using System.Collections.Generic;
using Xamarin.Forms;
using ZENRERO.DataModels;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Postal-code filter, pushed modally with the "Code Postal" FilterCategoryModel. Valid returns
    /// the category with the typed code as its only selected item (none when the text is blank);
    /// Cancel returns without a change.
    /// </summary>
    public class SearchPostalPageModel : BaseViewModel
    {
        FilterCategoryModel category;
        string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    RaisePropertyChanged("SearchText");
                }
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            category = initData as FilterCategoryModel;
            Title = category?.CategoryName;
            SearchText = category?.SelectedFilters?.Count > 0 ? category.SelectedFilters[0].PropertyName : null;
        }

        public Command ValidateCommand =>
            new Command(async () =>
            {
                category.SelectedFilters = string.IsNullOrWhiteSpace(SearchText) ? new List<FilterItemModel>()
                    : new List<FilterItemModel> { new FilterItemModel { PropertyName = SearchText.Trim(), IsSelected = true, IsActive = true } };
                await CoreMethods.PopPageModel(category, true, true);
            });

        public Command BackCommand =>
            new Command(async () =>
            {
                await CoreMethods.PopPageModel(true, true);
            });
    }
}
