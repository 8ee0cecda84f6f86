namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Postal-code filter, pushed with the "Code Postal" FilterCategoryModel. Empty for now:
    /// the search and its commands come with the filters work.
    /// </summary>
    public class SearchPostalPageModel : BaseViewModel
    {
    }
}
