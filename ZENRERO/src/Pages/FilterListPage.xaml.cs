/*
 * Code-behind forwarding each tapped list item to the page model's ItemSelectedCommand.
 */
using Xamarin.Forms;
using ZENRERO.ViewModels;

namespace ZENRERO.Pages
{
    public partial class FilterListPage : BasePage
    {
        public FilterListPage()
        {
            InitializeComponent();
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (BindingContext as FilterListPageModel).ItemSelectedCommand.Execute(e.Item);
            // Cleared so the same row can be tapped again.
            listview.SelectedItem = null;
        }
    }
}
