/*
 * Company store that adds search and paging. The Next methods take the number of items the caller
 * already holds, and AllItems defaults to false. SearchCompanyFromOpenData returns
 * OpenDataResponse Record objects rather than Company entities.
 */
using ZENRERO.Models.DataObjects;
using ZENRERO.Models.DataObjects.OpenDataResponse;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface ICompanyStore : IBaseStore<Company>
    {
        Task<IEnumerable<Record>> SearchCompanyFromOpenData(string searchText);
        Task<IEnumerable<Company>> SearchCompany(string searchText);
        Task<IEnumerable<Company>> SearchCompanyNext(int currentitemCount, string searchText);
        Task<IEnumerable<Company>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false);
        Task<IEnumerable<Company>> GetNextItemsAsync(int currentitemCount);
    }
}
