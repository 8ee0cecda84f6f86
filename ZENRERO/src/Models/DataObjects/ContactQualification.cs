namespace ZENRERO.Models.DataObjects
{
    /// <summary>
    /// Stored values of Contact.Qualification; the names are the stored text, in lower case.
    /// </summary>
    public enum ContactQualification
    {
        lead,
        prospect,
        client,
        autres
    }
}
