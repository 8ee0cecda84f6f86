using Xamarin.Forms;

namespace ZENRERO.Controls
{
    /// <summary>
    /// SearchBar drawn without its border; dropping the border is the platform renderer's part, so
    /// it adds no member of its own.
    /// </summary>
    public class BorderlessSearchBar : SearchBar
    {
    }
}
