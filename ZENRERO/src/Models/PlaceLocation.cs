namespace ZENRERO.Models
{
    /// <summary>
    /// An address suggestion: the place id to ask details for and the text shown in the list.
    /// </summary>
    public class PlaceLocation
    {
        public string Id { get; set; }

        public string Location { get; set; }
    }
}
