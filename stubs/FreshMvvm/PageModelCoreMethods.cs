// Stand-in for FreshMvvm's PageModelCoreMethods: navigation through the current page's Navigation, dialogs through the page.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page currentPage;
        readonly FreshBasePageModel currentPageModel;

        public PageModelCoreMethods(Page currentPage, FreshBasePageModel currentPageModel)
        {
            this.currentPage = currentPage;
            this.currentPageModel = currentPageModel;
        }

        public Task PushPageModel<T>() where T : FreshBasePageModel
        {
            return PushPageModel<T>(null);
        }

        public async Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            // Navigation goes through the current page here; real FreshMvvm pushes through the
            // IFreshNavigationService registered for the page model.
            var page = FreshPageModelResolver.ResolvePageModel(typeof(T), data, currentPageModel);
            if (modal)
                // Modal pages carry a title and toolbar items, so they get a navigation bar of their own.
                await currentPage.Navigation.PushModalAsync(new NavigationPage(page), animate);
            else
                await currentPage.Navigation.PushAsync(page, animate);
        }

        public async Task PopPageModel(bool modal = false, bool animate = true)
        {
            if (modal)
                await currentPage.Navigation.PopModalAsync(animate);
            else
                await currentPage.Navigation.PopAsync(animate);
        }

        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            if (data != null)
                currentPageModel.PreviousPageModel?.ReverseInit(data);
            await PopPageModel(modal, animate);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return currentPage.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return currentPage.DisplayAlert(title, message, accept, cancel);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            return currentPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        public void RemoveFromNavigation<TPageModel>(bool removeAll = false) where TPageModel : FreshBasePageModel
        {
            foreach (var page in currentPage.Navigation.NavigationStack.Reverse().ToList())
            {
                if (page.BindingContext is TPageModel)
                {
                    currentPage.Navigation.RemovePage(page);
                    if (!removeAll)
                        break;
                }
            }
        }
    }
}
