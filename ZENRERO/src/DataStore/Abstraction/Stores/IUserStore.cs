/*
 * User store that adds profile lookup from a token string, listing by sales team id and text
 * search. The filtered queries return JObjectUserManualQuery from the implementation namespace
 * instead of User objects. Their Next variant takes the number of items the caller already holds.
 */
using ZENRERO.DataModels;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENRERO.DataStore.Implementation.Stores;
namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IUserStore : IBaseStore<User>
    {
        Task<User> GetProfileAsync(string token);
        Task<IEnumerable<User>> GetUsersBySalesTeamId(string SalesTeamId);
        Task<IEnumerable<User>> SearchUser(string query);
        Task<JObjectUserManualQuery> GetItemsWithFiltersAsync(List<FilterCategoryModel> Filters);
        Task<JObjectUserManualQuery> GetNextItemsWithFiltersAsync(int currentitemCount, List<FilterCategoryModel> Filters);
    }
}
