using Xamarin.Forms;

namespace ZENRERO.Controls
{
    /// <summary>
    /// The notice shown in place of an empty list: it shows itself while the inherited page model's
    /// IsEmpty is true.
    /// </summary>
    public class EmptyView : ContentView
    {
        public EmptyView()
        {
            this.SetBinding(IsVisibleProperty, "IsEmpty");
            Content = new Label
            {
                Text = "Aucun élément à afficher",
                TextColor = Color.FromHex("9B9B9B"),
                FontSize = 14,
                FontFamily = "SFUIDisplay-Regular",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }
    }
}
