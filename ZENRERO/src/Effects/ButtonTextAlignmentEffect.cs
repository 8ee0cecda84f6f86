/*
 * Lets shared code attach the platform effect whose ID is passed below.
 */
using Xamarin.Forms;

namespace ZENRERO.Effects
{
    public class ButtonTextAlignmentEffect : RoutingEffect
    {
        public ButtonTextAlignmentEffect() : base("ZENRERO.ButtonTextAlignmentEffect")
        { }
    }
}
