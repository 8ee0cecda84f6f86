namespace ZENRERO.DataModels
{
    /// <summary>
    /// Item type of CompanyModel.Contacts; nothing reads a member of it yet.
    /// </summary>
    public class ContactModel
    {
    }
}
