/*
 * Code-behind for a notifications list that passes taps and scrolling to its
 * NotificationsTabPageModel binding context, running its commands to open an item or load more.
 */
using System.Linq;
using ZENRERO.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsTabPage : BasePage
    {

        public NotificationsTabPage()
        {
            InitializeComponent();
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (this.BindingContext as NotificationsTabPageModel).SelectedItemCommand.Execute(e.Item);
            // Clearing the selection removes the highlight so the same row can be tapped again.
            list.SelectedItem = null;
        }

        void Handle_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (this.BindingContext is NotificationsTabPageModel)
            {

                // Loading more only when the count is a multiple of 50 (say 100, not 73) and the
                // last item appears; a null Notifications list gives a null count, which fails the
                // test.
                if ((this.BindingContext as NotificationsTabPageModel).Notifications?.Count % 50 == 0 && e.Item as DataModels.NotificationModel == (this.BindingContext as NotificationsTabPageModel).Notifications?.LastOrDefault())
                {
                    (this.BindingContext as NotificationsTabPageModel).LoadMoreCommand.Execute(null);
                }
            }
        }
    }
}
