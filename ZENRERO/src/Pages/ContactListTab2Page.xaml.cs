/*
 * Code-behind for a page that lists contacts or companies, with a segmented control choosing which
 * list is visible. Each user action is forwarded to the ContactListTab2PageModel set as
 * BindingContext. Search text is debounced for 500 ms before the model's search command runs. Both
 * lists ask the model for more items when their last row appears.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZENRERO.Models.DataObjects;
using ZENRERO.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactListTab2Page : BasePage
    {
        /// <summary>
        /// Token source for the pending delayed search; every text change swaps in a new one.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public ContactListTab2Page()
        {
            InitializeComponent();

            // On Android the filter toolbar button is removed and a filter image is shown instead.
            if(Device.RuntimePlatform == "Android")
            {
                this.ToolbarItems.Remove(btFilter);
                imgFilter.IsVisible = true;
            }
        }

        void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Exchange returns the previous source, which is cancelled so its delay ends as
            // canceled and OnlyOnRanToCompletion skips its search.
            Interlocked.Exchange(ref this.throttleCts, new CancellationTokenSource()).Cancel();
            // The search runs only after 500 ms with no further typing, and the continuation runs
            // on the captured UI synchronization context.
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                .ContinueWith(_ => PerformSearch(e.NewTextValue), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        void PerformSearch(String FilterString)
        {
            ((ContactListTab2PageModel)this.BindingContext)?.SearchCommand.Execute(FilterString);
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (this.BindingContext as ContactListTab2PageModel).SelectedCommand.Execute(e.Item);
            listview.SelectedItem = null;
        }

        void HandleCompanies_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (this.BindingContext as ContactListTab2PageModel).CompanySelectedCommand.Execute(e.Item);
            companiesListView.SelectedItem = null;
        }

        async void Handle_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            // Segment 0 shows contacts and any other value shows companies; the model is then told
            // which tab is selected.
            if (e.NewValue == 0)
            {
                contactsLayout.IsVisible = true;
                companiesLayout.IsVisible = false;
            }
            else
            {
                contactsLayout.IsVisible = false;
                companiesLayout.IsVisible = true;
            }

            await (this.BindingContext as ContactListTab2PageModel).TabSelectedChanged(e.NewValue);
        }


        void HandleContacts_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Paging fires only when the count is a multiple of 50 and the last contact appears.
            // For example, 100 contacts trigger a load, but 73 means the last page was partial. A
            // null list gives a null remainder, which is not 0.
            if (this.BindingContext is ContactListTab2PageModel &&
                (this.BindingContext as ContactListTab2PageModel).Contacts?.Count % 50 == 0 &&
                (e.Item as Contact) == (this.BindingContext as ContactListTab2PageModel).Contacts?.LastOrDefault())
            {
                (this.BindingContext as ContactListTab2PageModel).LoadMoreCommand.Execute(null);
            }
        }

        void HandleCompanies_ItemAppearing(object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Same paging rule for companies, using the same LoadMoreCommand.
            if (this.BindingContext is ContactListTab2PageModel &&
                (this.BindingContext as ContactListTab2PageModel).Companies?.Count % 50 == 0 &&
                (e.Item as Company) == (this.BindingContext as ContactListTab2PageModel).Companies?.LastOrDefault())
            {
                (this.BindingContext as ContactListTab2PageModel).LoadMoreCommand.Execute(null);
            }
        }

    }
}
