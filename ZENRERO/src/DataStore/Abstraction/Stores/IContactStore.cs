/*
 * Contact store that adds search, company-scoped queries and location queries. Each Next method
 * takes the number of items the caller already holds, and the company variant also takes the
 * company id. The filtered queries take FilterCategoryModel lists and return a JObjectManualQuery
 * from the implementation namespace, not Contact objects. That return type is why this file
 * imports that namespace, and only the first filtered call has a Force flag.
 */
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENRERO.DataStore.Implementation.Stores;
namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IContactStore : IBaseStore<Contact>
    {
        Task<IEnumerable<Contact>> SearchContact(string query);
        Task<IEnumerable<Contact>> GetItemsByCompanyId(string companyId);
        Task<IEnumerable<Contact>> GetNextItemsByCompanyId(int currentitemCount, string companyId);
        Task<IEnumerable<Contact>> GetValidContactsWithLocation();
        Task<IEnumerable<Contact>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false);
        Task<IEnumerable<Contact>> GetNextItemsAsync(int currentitemCount);
        Task<JObjectManualQuery> GetItemsWithFiltersAsync(List<FilterCategoryModel> Filters, bool Force = false);
        Task<JObjectManualQuery> GetNextItemsWithFiltersAsync(int currentitemCount, List<FilterCategoryModel> Filters);
    }
}
