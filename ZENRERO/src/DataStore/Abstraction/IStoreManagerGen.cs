using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction
{
    /// <summary>
    /// The local synced database, the sign-in and one store per table.
    /// </summary>
    public interface IStoreManagerGen
    {
        bool IsInitialized { get; }

        /// <summary>
        /// Opens the local database and the client of the backend the settings name.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Signs the stored user in again while the stored token has not expired, and forgets
        /// the token otherwise.
        /// </summary>
        Task VerifyTokenAsync();

        /// <summary>
        /// false when the backend refuses the pair.
        /// </summary>
        Task<bool> LoginAsync(string email, string password);

        IBaseStore<Account> AccountStore { get; }
        ICheckinStore CheckinStore { get; }
        ICheckinTypeStore CheckinTypeStore { get; }
        IBaseStore<CollectSource> CollectSourceStore { get; }
        IContactCustomFieldSourceEntryStore ContactCustomFieldSourceEntryStore { get; }
        IBaseStore<ContactCustomFieldSource> ContactCustomFieldSourceStore { get; }
        IBaseStore<ContactCustomField> ContactCustomFieldStore { get; }
        IContactSequenceStore ContactSequenceStore { get; }
        IBaseStore<OpportunityStep> OpportunityStepStore { get; }
        IOpportunityStore OpportunityStore { get; }
        IBaseStore<SalesTeam> SalesTeamStore { get; }
        IBaseStore<Tag> TagStore { get; }
        IUserSalesTeamStore UserSalesTeamStore { get; }
        IUserStore UserStore { get; }
        IContactStore ContactStore { get; }
        ICompanyStore CompanyStore { get; }
        INoteStore NoteStore { get; }
        INotificationStore NotificationStore { get; }
    }
}
