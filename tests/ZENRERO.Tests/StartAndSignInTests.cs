/*
 * Drives the app end to end through an AppWorld harness, which starts the app, waits with Until
 * for a condition on the page stack, and changes view model state through Run. Each test then
 * checks the navigation, the stored Settings and the mobile service's current user. The cases
 * cover an accepted sign-in, a refused one, and a restart with a valid token and then an expired
 * one.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using ZENRERO.Pages;
using ZENRERO.ViewModels;

namespace ZENRERO.Tests
{
    public class StartAndSignInTests
    {
        [Fact]
        public void SignInAcceptedSyncsEveryTableAndShowsTheTabs()
        {
            using var world = new AppWorld().Start();
            var login = world.Until(() => world.Top<LoginPageModel>());
            Assert.IsType<LoginPage>(world.TopPage);
            Assert.IsAssignableFrom<FreshMvvm.FreshNavigationContainer>(world.App.MainPage);

            world.Run(() => login.Email = "commercial@exemple.fr");
            // With only the email filled in, the login button stays disabled.
            Assert.False(login.IsButtonEnabled);
            world.Run(() => { login.Password = "demo"; login.LoginCommand.Execute(null); });
            world.Until(() => world.App.MainPage is TabbedPage);

            Assert.False(login.IsVisibleLogin);
            Assert.Equal(1, login.Progress);
            Assert.Equal("u1", Settings.UserId);
            Assert.NotNull(StoreManagerGen.MobileService.CurrentUser);
            var tabs = (TabbedPage)world.App.MainPage;
            Assert.Equal(new[] { typeof(ContactListTab2PageModel), typeof(NotificationsTabPageModel) },
                tabs.Children.Select(t => ((NavigationPage)t).CurrentPage.BindingContext.GetType()));
            var contacts = world.Run(() => new StoreManagerGen().ContactStore.GetItemsAsync(false, true));
            // The contact store must hold as many items as the Contact rows that the world reads
            // back.
            Assert.Equal(world.Read("Contact").Count, contacts.Count());
        }

        [Fact]
        public void SignInRefusedShowsAnAlertAndStays()
        {
            using var world = new AppWorld().Start();
            var login = world.Until(() => world.Top<LoginPageModel>());
            world.Run(() => { login.Email = "commercial@exemple.fr"; login.Password = "faux"; login.LoginCommand.Execute(null); });

            // A refused password raises exactly one alert, and the login form stays visible.
            world.Until(() => world.Questions.Count == 1);
            Assert.True(login.IsVisibleLogin);
            Assert.IsType<LoginPage>(world.TopPage);
            Assert.Null(StoreManagerGen.MobileService.CurrentUser);
        }

        [Fact]
        public void RestartWithAStoredTokenGoesToTheTabsAndAnExpiredOneToTheLogin()
        {
            using var world = new AppWorld().SignIn();
            world.Start();
            world.Until(() => world.App.MainPage is TabbedPage);
            // Waits until no popup remains open before the second start.
            world.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any());

            // An expiration of 1 makes the stored token count as expired, so the restart lands on
            // the login page and clears AuthToken.
            Settings.TokenExpiration = 1;
            world.Start();
            world.Until(() => world.Top<LoginPageModel>());
            Assert.Null(Settings.AuthToken);
        }
    }
}
