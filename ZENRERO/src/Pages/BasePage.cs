using Xamarin.Forms;

namespace ZENRERO.Pages
{
    /// <summary>
    /// Base of every page of the app; it adds nothing to ContentPage.
    /// </summary>
    public class BasePage : ContentPage
    {
    }
}
