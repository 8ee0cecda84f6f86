// Stand-in for the SuaveControls.FloatingActionButton library's FloatingActionButton: a Button with a ButtonColor.
using Xamarin.Forms;

namespace SuaveControls.Views
{
    public class FloatingActionButton : Button
    {
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(FloatingActionButton), Color.Accent);

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }
    }
}
