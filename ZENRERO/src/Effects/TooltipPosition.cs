/*
 * The four sides on which a tooltip can be placed.
 */
using Xamarin.Forms;

namespace ZENRERO.Effects
{
    public enum TooltipPosition
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
