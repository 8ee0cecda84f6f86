/*
 * Code-behind for a company detail page that passes tapped list items to the view model's
 * contact-detail command and asks for more contacts when the last loaded one scrolls into view.
 */
#region Using Directives

using System.Linq;
using ZENRERO.Models.DataObjects;
using ZENRERO.Resources;
using ZENRERO.ViewModels;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace ZENRERO.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyDetailPage : BasePage
    {
        public CompanyDetailPage()
        {
            InitializeComponent();
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((CompanyDetailPageModel)BindingContext).ContactDetailCommand.Execute(e.Item);
            // Clearing the selection lets the same row be tapped again.
            listview.SelectedItem = null;
        }

        void HandleContacts_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Loads more only when the first group's count is a multiple of 50 and the appearing
            // item is that group's last contact: 50 loaded triggers a load, 37 does not.
            if (BindingContext is CompanyDetailPageModel)
                if (((CompanyDetailPageModel)BindingContext).Contacts?.First().Count % 50 == 0 && (e.Item as Contact) == ((CompanyDetailPageModel)BindingContext).Contacts?.First().LastOrDefault())
                    ((CompanyDetailPageModel)BindingContext).LoadMoreCommand.Execute(null);
        }
    }
}
