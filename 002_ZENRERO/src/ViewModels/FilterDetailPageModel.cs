namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Item list of a filter category, pushed with the FilterCategoryModel. Empty for now: the
    /// list comes with the filters work.
    /// </summary>
    public class FilterDetailPageModel : BaseViewModel
    {
    }
}
