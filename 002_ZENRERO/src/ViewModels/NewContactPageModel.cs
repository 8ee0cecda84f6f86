namespace ZENRERO.ViewModels
{
    /// <summary>
    /// Contact creation screen, pushed with a Tuple&lt;bool, bool, object&gt; (Item1: a professional
    /// contact). Empty for now: the form comes with the contact-creation work.
    /// </summary>
    public class NewContactPageModel : BaseViewModel
    {
    }
}
