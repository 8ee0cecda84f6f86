/*
 * Content view whose layout comes from XAML, loaded by InitializeComponent.
 */
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Controls
{
    public partial class Loader : ContentView
    {
        public Loader()
        {
            InitializeComponent();
        }
    }
}
