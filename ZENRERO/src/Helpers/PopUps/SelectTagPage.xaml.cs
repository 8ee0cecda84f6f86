/*
 * Popup that hands a tapped list item to its SelectTagPageModel's command, and clears the model's
 * Result when the user taps outside.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.PopUps {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTagPage : PopupPage {
        public SelectTagPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Result is set to null before the base handling runs, so a background tap ends with no
        /// selection.
        /// </summary>
        protected override bool OnBackgroundClicked() {
            (BindingContext as SelectTagPageModel).Result = null;
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// BindingContext must be a SelectTagPageModel, or the cast yields null and the call
        /// throws.
        /// </summary>
        private void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e) {
            (BindingContext as SelectTagPageModel).ItemTappedCommand.Execute(e.Item);
        }
    }
}
