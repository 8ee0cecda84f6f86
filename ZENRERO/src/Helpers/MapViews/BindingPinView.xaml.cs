/*
 * Builds a grid pin view from a caption and color, keeping both as read-only properties and also
 * writing them straight onto two named children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZENRERO.Helpers.MapViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindingPinView : Grid
    {
        string _display;

        public Color Color { get { return _color; } }
        public string Display { get { return _display; } }
        Color _color;

        public BindingPinView(string display, Color color)
        {
            InitializeComponent();
            _display = display;
            this._color = color;
            // Makes the view its own binding source; nothing raises change notifications, so
            // bindings read the values once.
            BindingContext = this;
            lb.Text = display;
            back.BackgroundColor = color;

        }
    }
}
