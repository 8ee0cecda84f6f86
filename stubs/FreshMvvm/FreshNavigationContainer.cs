// Stand-in for FreshMvvm's FreshNavigationContainer: a NavigationPage holding the app's first page.
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page) : base(page)
        {
        }
    }
}
