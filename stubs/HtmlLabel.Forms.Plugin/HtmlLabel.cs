// Stand-in for the HtmlLabel.Forms.Plugin library's HtmlLabel: a Label holding the HTML text it is given.
using Xamarin.Forms;

namespace LabelHtml.Forms.Plugin.Abstractions
{
    public class HtmlLabel : Label
    {
    }
}
