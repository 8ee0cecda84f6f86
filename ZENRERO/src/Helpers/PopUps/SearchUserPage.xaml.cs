/*
 * Shows a popup for picking a user from a list that the bound SearchUserPageModel fills. Typing
 * waits for a 500 ms pause, then runs the model's search. Scrolling to the last row loads another
 * page. Tapping a row stores it in Result and closes every popup, while the button or a background
 * tap leaves Result null.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENRERO.Controls;
using ZENRERO.Models.DataObjects;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.PopUps {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SearchUserPage {
        public User Result;

        public SearchUserPage () {
            InitializeComponent ();
        }
        CancellationTokenSource throttleCts = new CancellationTokenSource ();
        void Search_TextChanged (object sender, TextChangedEventArgs e) {
            // Each keystroke swaps in a fresh token source and cancels the old one. Only the delay
            // started by the last keystroke in a 500 ms window completes, and its search then runs
            // on the UI context.
            Interlocked.Exchange (ref this.throttleCts, new CancellationTokenSource ()).Cancel ();

            Task.Delay (TimeSpan.FromMilliseconds (500), throttleCts.Token)
                .ContinueWith (
                    delegate { PerformSearch(e.NewTextValue); },
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext ());

        }
        void PerformSearch (string FilterString) {
            (BindingContext as SearchUserPageModel)?.SearchCommand.Execute (FilterString);
        }

        void Handle_ItemAppearing (object sender, ItemVisibilityEventArgs e) {
            // Paging fires only when the count is a multiple of 50. With 100 rows it asks for
            // more, with 73 it doesn't, and a null list gives null, which fails the test.
            if (BindingContext is SearchUserPageModel && (BindingContext as SearchUserPageModel).Users?.Count % 50 == 0) {
                var user = e.Item as User;
                var last = (BindingContext as SearchUserPageModel).Users?.LastOrDefault ();
                if (user == last)
                    (this.BindingContext as SearchUserPageModel).LoadMoreCommand.Execute (null);
            }
        }

        protected override void OnBindingContextChanged () {
            base.OnBindingContextChanged ();
        }

        protected override bool OnBackgroundClicked () {
            Result = null;
            return base.OnBackgroundClicked ();
        }

        protected async override void OnAppearingAnimationEnd () {
            base.OnAppearingAnimationEnd ();
            entry.Focus ();
            // The first load uses a null filter.
            await (this.BindingContext as SearchUserPageModel).LoadData (null);
        }
        async void Handle_Clicked (object sender, EventArgs e) {
            Result = null;
            await PopupNavigation.Instance.PopAllAsync ();
        }
        async void Handle_ItemTapped (object sender, ItemTappedEventArgs e) {
            // Any item that isn't a User leaves Result null.
            Result = e.Item as User;
            list.SelectedItem = null;
            await PopupNavigation.Instance.PopAllAsync ();
        }
    }
}
