using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ZENRERO.Helpers.PopUps;
using ZENRERO.Models.DataObjects;
using Xamarin.Forms;

namespace ZENRERO.Helpers
{
    public interface IToastService
    {
        void ShowLoading(string text = null);
        void SyncShow(string text);
        void HideLoading();
        Task<string> ShowActionSheet(string title, List<Tuple<string, string>> items, string cancel);
        Task<Contact> ShowSearchContact();
        Task<User> ShowSearchUser();
    }

    /// <summary>
    /// The app's busy notices (the DialogLayout popup), its action sheet and its contact picker.
    /// </summary>
    public class ToastService : IToastService
    {
        DialogLayout dialog;

        /// <summary>
        /// Shows the busy popup, with the text under the animation when one is given.
        /// </summary>
        public void ShowLoading(string text = null)
        {
            // One notice at a time: a new one replaces the notice already shown.
            HideLoading();
            dialog = new DialogLayout(text);
            PopupNavigation.Instance.PushAsync(dialog, false);
        }

        /// <summary>
        /// Shows the sync notice; like the busy popup, it stays until HideLoading.
        /// </summary>
        public void SyncShow(string text)
        {
            ShowLoading(text);
        }

        public void HideLoading()
        {
            if (dialog == null)
                return;
            PopupNavigation.Instance.RemovePageAsync(dialog, false);
            dialog = null;
        }

        /// <summary>
        /// Offers the items' labels (Item2) and returns the one chosen, or the cancel text. The
        /// platform sheet shows no icon, so Item1 (the icon file) is not used.
        /// </summary>
        public Task<string> ShowActionSheet(string title, List<Tuple<string, string>> items, string cancel)
        {
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, null, items.Select(x => x.Item2).ToArray());
        }

        /// <summary>
        /// Opens the contact search popup and returns the contact picked, or null once it closes
        /// without a pick.
        /// </summary>
        public async Task<Contact> ShowSearchContact()
        {
            var page = (SearchContactPage)FreshPageModelResolver.ResolvePageModel<SearchContactPageModel>();
            await ShowUntilClosed(page);
            return page.Result;
        }

        /// <summary>
        /// Opens the user search popup and returns the user picked, or null once it closes
        /// without a pick.
        /// </summary>
        public async Task<User> ShowSearchUser()
        {
            var page = (SearchUserPage)FreshPageModelResolver.ResolvePageModel<SearchUserPageModel>();
            await ShowUntilClosed(page);
            return page.Result;
        }

        /// <summary>
        /// Opens the popup and completes once it has closed.
        /// </summary>
        public static async Task ShowUntilClosed(PopupPage page)
        {
            var closed = new TaskCompletionSource<bool>();
            page.Disappearing += (sender, e) => closed.TrySetResult(true);
            await PopupNavigation.Instance.PushAsync(page);
            await closed.Task;
        }
    }
}
