/*
 * Page class derived from BasePage whose constructor only loads its XAML-defined layout.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Pages
{
    public partial class PlanSupPage : BasePage
    {
        public PlanSupPage()
        {
            InitializeComponent();
        }
    }
}
