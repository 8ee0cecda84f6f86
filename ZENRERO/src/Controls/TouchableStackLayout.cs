/*
 * StackLayout subclass adding no members or behavior to its base.
 */
using Xamarin.Forms;

namespace ZENRERO.Controls
{
    public class TouchableStackLayout : StackLayout
    {
        public TouchableStackLayout()
        {
        }
    }
}
