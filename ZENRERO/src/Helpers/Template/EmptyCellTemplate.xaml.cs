/*
 * Code-behind for a compiled XAML data template, built entirely from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyCellTemplate : DataTemplate
    {
        public EmptyCellTemplate()
        {
            // Loads the compiled XAML; without this call the template creates no content.
            InitializeComponent();
        }
    }
}
