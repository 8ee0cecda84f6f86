namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// A value list of the custom fields (its values are ContactCustomFieldSourceEntry rows);
    /// synced only, no member is read yet.
    /// </summary>
    public class ContactCustomFieldSource : BaseDataObject
    {
    }
}
