/*
 * Code-behind that debounces two search entries and forwards their text to the bound
 * NewCompanyPageModel's commands. It also handles place-list taps and entry focus. Both text
 * handlers share one CancellationTokenSource. Each keystroke swaps in a fresh source and cancels
 * the old one, so only the last pending delay runs its continuation, on the UI context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZENRERO.Controls;
using ZENRERO.ViewModels;
using Xamarin.Essentials;

namespace ZENRERO.Pages
{
    public partial class NewCompanyPage : BasePage
    {
        /// <summary>
        /// Read once when the page is created, so later connectivity changes don't affect place
        /// searches.
        /// </summary>
        NetworkAccess currentAccess = Connectivity.NetworkAccess;
        /// <summary>
        /// Shared by both search handlers, so typing in one entry also cancels a pending search
        /// from the other.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public NewCompanyPage()
        {
            InitializeComponent();

        }

        private void SearchPlace_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (currentAccess == NetworkAccess.Internet && e.OldTextValue != null)
            {
                // Exchange returns the previous source, which is cancelled. Its delay then never
                // completes normally, and OnlyOnRanToCompletion skips its continuation.
                Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();

                Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                .ContinueWith(
                    delegate {
                        if(!string.IsNullOrEmpty(e.OldTextValue.Trim())) (BindingContext as NewCompanyPageModel)?.FindPlaceCommand.Execute(e.NewTextValue); },
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Selection is cleared afterwards so the tapped row doesn't stay selected.
            var selectedPlace = ((ListView)sender).SelectedItem;
            if (selectedPlace != null)
            {
                (BindingContext as NewCompanyPageModel)?.PickPlaceCommand.Execute(selectedPlace);
            }
            ((ListView)sender).SelectedItem = null;
        }

        private void SearchCompany_OnTextChanged(object sender, TextChangedEventArgs args)
        {
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();

            // Waits one second of quiet typing, twice the place search's 500 ms.
            Task.Delay(TimeSpan.FromMilliseconds(1000), throttleCts.Token)
            .ContinueWith(
                delegate { PerformSearchCompany(args.NewTextValue); },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void PerformSearchCompany(string FilterString)
        {
            var viewModel = BindingContext as NewCompanyPageModel;
            // Text equal to CompanyDetectedLabel doesn't start a new search.
            if (viewModel != null && !string.IsNullOrEmpty(FilterString) && FilterString != viewModel.CompanyDetectedLabel) { viewModel.CompanyCommand.Execute(FilterString); }
            // Emptied text resets the company state instead of searching.
            if (viewModel != null && string.IsNullOrEmpty(FilterString)) viewModel.ResetCompanyCommand.Execute(FilterString);
        }

        private void SearchPlace_OnFocused(object sender, FocusEventArgs e)
        {
            var viewModel = BindingContext as NewCompanyPageModel;
            if (viewModel != null && !viewModel.IsAddressComplementVisible)
            {
                viewModel.IsAddressComplementVisible = true;
            }
        }
    }
}
