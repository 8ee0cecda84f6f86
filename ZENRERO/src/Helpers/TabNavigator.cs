using FreshMvvm;
using ZENRERO.ViewModels;
using Xamarin.Forms;

namespace ZENRERO.Helpers
{
    /// <summary>
    /// Builds the signed-in main page: one bottom tab per tab page model, each in its own
    /// navigation container so that the tabs push their pages independently.
    /// </summary>
    public static class TabNavigator
    {
        public static Page GenerateTabPage()
        {
            var resources = Application.Current.Resources;
            var tabbedPage = new TabbedPage
            {
                BarBackgroundColor = (Color)resources["BottomTabBackground"],
                UnselectedTabColor = (Color)resources["BottomTabText"],
                SelectedTabColor = (Color)resources["BottomTabTextTint"]
            };

            tabbedPage.Children.Add(CreateTab(FreshPageModelResolver.ResolvePageModel<ContactListTab2PageModel>()));
            tabbedPage.Children.Add(CreateTab(FreshPageModelResolver.ResolvePageModel<NotificationsTabPageModel>()));
            return tabbedPage;
        }

        static Page CreateTab(Page page)
        {
            // A tab shows its root page's title and icon. The implicit NavigationPage style of
            // App.xaml does not reach the derived container, so its bar colours are set here.
            return new FreshNavigationContainer(page)
            {
                Title = page.Title,
                IconImageSource = page.IconImageSource,
                BarBackgroundColor = (Color)Application.Current.Resources["NavigationPrimary"],
                BarTextColor = Color.White
            };
        }
    }
}
