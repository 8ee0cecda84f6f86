/*
 * Sets up the Azure Mobile Apps client with an offline SQLite store and signs it in, either from a
 * saved token or through a login call. It also hands out one store object per table, each created
 * on first read. The client sits in a static property that the store classes read directly, so one
 * successful InitializeAsync serves every manager instance. VerifyTokenAsync and LoginAsync call
 * InitializeAsync themselves when the sync context is not ready. Settings supplies the backend
 * address, and login writes the user id, token and expiry back to it so VerifyTokenAsync can
 * restore the session on a later run.
 */
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.DataStore.Implementation.Stores;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation
{
    /// <summary>
    /// The client and its local database are shared by every instance (MobileService is static),
    /// so a new instance can use the stores once any instance was initialized. Stores are made on
    /// first use.
    /// </summary>
    public class StoreManagerGen : IStoreManagerGen
    {
        /// <summary>
        /// Null until the first InitializeAsync completes, and replaced by every later successful
        /// call.
        /// </summary>
        public static MobileServiceClient MobileService { get; set; }

        /// <summary>
        /// Both checks are needed: a failed first initialization leaves the client null, and the
        /// sync context must be ready before any store can read its table.
        /// </summary>
        public bool IsInitialized => MobileService != null && MobileService.SyncContext.IsInitialized;

        /// <summary>
        /// Makes a new client for Settings.BackendUrl, so it also picks up a changed address.
        /// </summary>
        public async Task InitializeAsync()
        {
            // A fresh client is built on every call, so the one in MobileService is swapped only
            // once the new store is ready.
            var client = new MobileServiceClient(Settings.BackendUrl);

            // The library requires every table to be defined before SyncContext.InitializeAsync. A
            // new synced model type needs its own DefineTable line here.
            var store = new MobileServiceSQLiteStore("zenrero.db");
            store.DefineTable<Account>();
            store.DefineTable<Checkin>();
            store.DefineTable<CheckinType>();
            store.DefineTable<CollectSource>();
            store.DefineTable<ContactCustomFieldSourceEntry>();
            store.DefineTable<ContactCustomFieldSource>();
            store.DefineTable<ContactCustomField>();
            store.DefineTable<ContactSequence>();
            store.DefineTable<OpportunityStep>();
            store.DefineTable<Opportunity>();
            store.DefineTable<SalesTeam>();
            store.DefineTable<Tag>();
            store.DefineTable<UserSalesTeam>();
            store.DefineTable<User>();
            store.DefineTable<Contact>();
            store.DefineTable<Company>();
            store.DefineTable<Note>();
            store.DefineTable<Notification>();

            await client.SyncContext.InitializeAsync(store).ConfigureAwait(false);
            // Assigned only after the sync context is initialized, so IsInitialized never sees a
            // half-built client.
            MobileService = client;
        }

        public async Task VerifyTokenAsync()
        {
            if (!IsInitialized)
                await InitializeAsync().ConfigureAwait(false);

            // TokenExpiration is in Unix seconds and must be strictly later than now. For example,
            // an expiry of 1000 with a current time of 999 restores the token, while a current
            // time of 1000 clears it.
            if (!string.IsNullOrEmpty(Settings.AuthToken) && Settings.TokenExpiration > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                // Rebuilds the signed-in user from saved values so requests carry the token
                // without a new login call.
                MobileService.CurrentUser = new MobileServiceUser(Settings.UserId) { MobileServiceAuthenticationToken = Settings.AuthToken };
            }
            else
            {
                // The expired token and its expiry are wiped so the next run does not try them
                // again, but UserId is left in place.
                MobileService.CurrentUser = null;
                Settings.AuthToken = null;
                Settings.TokenExpiration = 0;
            }
        }

        /// <summary>
        /// On success the user id, the token and its expiry are stored and the client signs its
        /// requests with the token.
        /// </summary>
        public async Task<bool> LoginAsync(string email, string password)
        {
            if (!IsInitialized)
                await InitializeAsync().ConfigureAwait(false);

            try
            {
                // Posts the credentials as a JSON body to the custom API "login". A rejected call
                // surfaces as MobileServiceInvalidOperationException and yields false; any other
                // exception type propagates to the caller.
                var result = await MobileService.InvokeApiAsync("login", new JObject { ["email"] = email, ["password"] = password }, HttpMethod.Post, null).ConfigureAwait(false);
                var auth = result.ToObject<Authentification>();
                // Settings are written before CurrentUser is set, so a later VerifyTokenAsync can
                // restore this session.
                Settings.UserId = auth.UserId;
                Settings.AuthToken = auth.Token;
                Settings.TokenExpiration = auth.TokenExpiration;
                MobileService.CurrentUser = new MobileServiceUser(auth.UserId) { MobileServiceAuthenticationToken = auth.Token };
                return true;
            }
            catch (MobileServiceInvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Each store property uses ??= and so returns the same object on every read from this
        /// manager. A different StoreManagerGen instance builds its own store objects.
        /// </summary>
        IBaseStore<Account> accountStore;
        public IBaseStore<Account> AccountStore => accountStore ??= new AccountStore();

        ICheckinStore checkinStore;
        public ICheckinStore CheckinStore => checkinStore ??= new CheckinStore();

        ICheckinTypeStore checkinTypeStore;
        public ICheckinTypeStore CheckinTypeStore => checkinTypeStore ??= new CheckinTypeStore();

        IBaseStore<CollectSource> collectSourceStore;
        public IBaseStore<CollectSource> CollectSourceStore => collectSourceStore ??= new CollectSourceStore();

        IContactCustomFieldSourceEntryStore contactCustomFieldSourceEntryStore;
        public IContactCustomFieldSourceEntryStore ContactCustomFieldSourceEntryStore => contactCustomFieldSourceEntryStore ??= new ContactCustomFieldSourceEntryStore();

        IBaseStore<ContactCustomFieldSource> contactCustomFieldSourceStore;
        public IBaseStore<ContactCustomFieldSource> ContactCustomFieldSourceStore => contactCustomFieldSourceStore ??= new ContactCustomFieldSourceStore();

        IBaseStore<ContactCustomField> contactCustomFieldStore;
        public IBaseStore<ContactCustomField> ContactCustomFieldStore => contactCustomFieldStore ??= new ContactCustomFieldStore();

        IContactSequenceStore contactSequenceStore;
        public IContactSequenceStore ContactSequenceStore => contactSequenceStore ??= new ContactSequenceStore();

        IBaseStore<OpportunityStep> opportunityStepStore;
        public IBaseStore<OpportunityStep> OpportunityStepStore => opportunityStepStore ??= new OpportunityStepStore();

        IOpportunityStore opportunityStore;
        public IOpportunityStore OpportunityStore => opportunityStore ??= new OpportunityStore();

        IBaseStore<SalesTeam> salesTeamStore;
        public IBaseStore<SalesTeam> SalesTeamStore => salesTeamStore ??= new SalesTeamStore();

        IBaseStore<Tag> tagStore;
        public IBaseStore<Tag> TagStore => tagStore ??= new TagStore();

        IUserSalesTeamStore userSalesTeamStore;
        public IUserSalesTeamStore UserSalesTeamStore => userSalesTeamStore ??= new UserSalesTeamStore();

        IUserStore userStore;
        public IUserStore UserStore => userStore ??= new UserStore();

        IContactStore contactStore;
        public IContactStore ContactStore => contactStore ??= new ContactStore();

        ICompanyStore companyStore;
        public ICompanyStore CompanyStore => companyStore ??= new CompanyStore();

        INoteStore noteStore;
        public INoteStore NoteStore => noteStore ??= new NoteStore();

        INotificationStore notificationStore;
        public INotificationStore NotificationStore => notificationStore ??= new NotificationStore();
    }
}
