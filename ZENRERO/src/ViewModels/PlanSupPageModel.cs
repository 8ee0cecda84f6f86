namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Represents a view model for plan sup page.
    /// </summary>
    public class PlanSupPageModel : BaseViewModel
    {
    }
}
