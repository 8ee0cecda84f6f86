/*
 * Check-in store that adds contact-id lookups: every check-in for a contact, or only a single
 * latest one.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface ICheckinStore : IBaseStore<Checkin>
    {
        Task<IEnumerable<Checkin>> GetCheckinsByContactId(string id);
        Task<Checkin> GetLatestCheckinByContactId(string id);
    }
}
