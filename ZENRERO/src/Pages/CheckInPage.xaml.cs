/*
 * Code-behind of the check-in page; it only loads its XAML.
 */
namespace ZENRERO.Pages
{
    public partial class CheckInPage : BasePage
    {
        public CheckInPage()
        {
            InitializeComponent();
        }
    }
}
