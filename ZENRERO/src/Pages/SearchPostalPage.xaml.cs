/*
 * Code-behind whose constructor only builds the page's XAML-defined controls.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace ZENRERO.Pages
{
	public partial class SearchPostalPage : BasePage
	{
		public SearchPostalPage()
		{
			InitializeComponent();
		}
	}
}
