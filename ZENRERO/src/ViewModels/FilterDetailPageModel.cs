using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using ZENRERO.DataModels;

namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Item list of a filter category, pushed modally by FilterListPageModel with the
    /// FilterCategoryModel. Valid returns the category with the ticked items as SelectedFilters;
    /// Cancel returns without a change.
    /// </summary>
    public class FilterDetailPageModel : BaseViewModel
    {
        FilterCategoryModel category;

        public ObservableCollection<FilterItemModel> Items => category?.CategoryItemSource;

        public override void Init(object initData)
        {
            base.Init(initData);
            category = initData as FilterCategoryModel;
            Title = category?.CategoryName;
        }

        /// <summary>
        /// Ticks or unticks the item; a single-choice category keeps one item only.
        /// </summary>
        public Command ItemSelectedCommand =>
            new Command<object>(obj =>
            {
                var item = (FilterItemModel)obj;
                if (!item.IsSelected && !category.IsMultipleSelector)
                    foreach (var other in Items.Where(x => x != item))
                        other.IsSelected = false;
                item.IsSelected = !item.IsSelected;
            });

        /// <summary>
        /// SelectedFilters keep the items' order, so "Tous" comes first.
        /// </summary>
        public Command ValidateCommand =>
            new Command(async () =>
            {
                category.SelectedFilters = Items.Where(x => x.IsSelected).ToList();
                await CoreMethods.PopPageModel(category, true, true);
            });

        /// <summary>
        /// The ticks go back to the category's SelectedFilters.
        /// </summary>
        public Command BackCommand =>
            new Command(async () =>
            {
                foreach (var item in Items)
                    item.IsSelected = category.SelectedFilters?.Contains(item) == true;
                await CoreMethods.PopPageModel(true, true);
            });
    }
}
