// Stand-in for FreshMvvm's FreshNavigationContainer: a NavigationPage holding the app's first page.
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page) : this(page, null)
        {
        }

        public FreshNavigationContainer(Page page, string navigationServiceName) : base(page)
        {
            NavigationServiceName = navigationServiceName;
        }

        public string NavigationServiceName { get; }
    }
}
