namespace ZENRERO.Models
{
    /// <summary>
    /// Item type of an opportunity tab's list; nothing reads a member of it yet.
    /// </summary>
    public class OpportunityContacts
    {
    }
}
