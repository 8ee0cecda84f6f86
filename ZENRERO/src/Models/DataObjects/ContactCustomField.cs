namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A custom field of the contacts; synced only, no member is read yet.
    /// </summary>
    public class ContactCustomField : BaseDataObject
    {
    }
}
