/*
 * Code-behind of the contact form page; it only loads its XAML.
 */
namespace ZENRERO.Pages
{
    public partial class NewContactPage : BasePage
    {
        public NewContactPage()
        {
            InitializeComponent();
        }
    }
}
