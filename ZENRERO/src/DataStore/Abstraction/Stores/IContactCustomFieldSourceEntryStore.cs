/*
 * Store for custom field source entries, with a query that returns the entries of the source named
 * by its internal name.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IContactCustomFieldSourceEntryStore : IBaseStore<ContactCustomFieldSourceEntry>
    {
        Task<IEnumerable<ContactCustomFieldSourceEntry>> GetItemsByContactCustomFieldSourceName(string contactCustomFieldSourceInternalName);
    }
}
