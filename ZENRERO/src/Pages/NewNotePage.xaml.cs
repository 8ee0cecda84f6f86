/*
 * Code-behind of the note form page; it only loads its XAML.
 */
namespace ZENRERO.Pages
{
    public partial class NewNotePage : BasePage
    {
        public NewNotePage()
        {
            InitializeComponent();
        }
    }
}
