using Xamarin.Essentials;
using Xamarin.Forms;
using ZENRERO.ViewModels;

namespace ZENRERO.Pages
{
    public partial class NewContactPage : BasePage
    {
        public NewContactPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The address suggestions come from the internet, so they are asked only when online.
        /// </summary>
        private void SearchPlace_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                (BindingContext as NewContactPageModel)?.FindPlaceCommand.Execute(e.NewTextValue);
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (BindingContext as NewContactPageModel)?.PickPlaceCommand.Execute(e.Item);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
