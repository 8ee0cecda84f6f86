// Stand-in for FreshMvvm's IPageModelCoreMethods: the navigation and dialog calls the app's page models make.
using System.Threading.Tasks;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task PushPageModel<T>() where T : FreshBasePageModel;

        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;

        Task PopPageModel(bool modal = false, bool animate = true);

        Task PopPageModel(object data, bool modal = false, bool animate = true);

        Task DisplayAlert(string title, string message, string cancel);

        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

        void RemoveFromNavigation<TPageModel>(bool removeAll = false) where TPageModel : FreshBasePageModel;
    }
}
