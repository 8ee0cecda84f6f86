/*
 * Shows a popup page with an optional text label that the user cannot dismiss by tapping the
 * background or pressing back; nothing in this class closes it.
 */
using Lottie.Forms;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogLayout : PopupPage
    {
        public DialogLayout(string text)
        {
            InitializeComponent();

            // Null, empty or whitespace-only text hides the label rather than showing a blank
            // line.
            if (string.IsNullOrWhiteSpace(text))
            {
                textLb.IsVisible = false;
            }
            else
            {
                textLb.IsVisible = true;
            }

            textLb.Text = text;
            IsAnimationEnabled = false;
            CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

    }
}
