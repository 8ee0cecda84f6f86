/*
 * Check-in type store with one extra query that filters types by a contact qualification string.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface ICheckinTypeStore : IBaseStore<CheckinType>
    {
        Task<IEnumerable<CheckinType>> GetItemsByContactQualificationAsync(string qualification);
    }
}
