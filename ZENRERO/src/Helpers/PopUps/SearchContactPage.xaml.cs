/*
 * Lets the user pick a contact from a searchable list shown as a popup. Typing is debounced for
 * 500 ms before the bound SearchContactPageModel is asked to search, and reaching the last item of
 * a full page asks it to load more. Tapping an item stores it in Result and closes all popups,
 * while the cancel button or a background tap leaves Result null.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENRERO.Models.DataObjects;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchContactPage : PopupPage
    {
        /// <summary>
        /// Each keystroke replaces and cancels this source, so only the delay from the latest
        /// keystroke can finish.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public Contact Result;

        public SearchContactPage()
        {
            InitializeComponent();
        }

        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Exchange returns the previous source, which is cancelled; the delay below uses the
            // new field value. Typing "ab" quickly cancels the wait for "a", so only "ab" is
            // searched.
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
            // OnlyOnRanToCompletion skips the search when the delay was cancelled, and the
            // continuation runs on the UI synchronization context.
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                .ContinueWith(
                    t => PerformSearch(e.NewTextValue),
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        void PerformSearch(string FilterString)
        {
            (BindingContext as SearchContactPageModel)?.SearchCommand.Execute(FilterString);
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var context = BindingContext as SearchContactPageModel;
            if (context is null)
                return;

            // A count that is a multiple of 50 (for example 100) means the last page came back
            // full, so more may exist; 73 stops paging. A null list gives null here, so nothing
            // loads.
            if (context.Contacts?.Count % 50 == 0)
            {
                //Load more data for pagination.
                if (e.Item as Contact == context.Contacts?.LastOrDefault())
                {
                    context.LoadMoreCommand.Execute(null);
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override bool OnBackgroundClicked()
        {
            Result = null;
            return base.OnBackgroundClicked();
        }

        protected override async void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            entry.Focus();

            // After focusing the entry, the first load uses a null filter.
            await (BindingContext as SearchContactPageModel).LoadData(null);
        }

        async void Handle_Clicked(object sender, EventArgs e)
        {
            Result = null;
            await PopupNavigation.Instance.PopAllAsync();
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Result = e.Item as Contact;
            // Clearing the selection stops the tapped row from staying selected.
            list.SelectedItem = null;
            await PopupNavigation.Instance.PopAllAsync();
        }
    }

}
