namespace CyvoVia.Interfaces
{
    // The converters' own interface: a Xamarin.Forms converter, so they serve Forms bindings.
    public interface IValueConverter : Xamarin.Forms.IValueConverter
    {
    }
}
