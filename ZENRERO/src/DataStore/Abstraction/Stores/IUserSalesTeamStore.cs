/*
 * Queries over user-to-sales-team link records. GetSalesTeamIdAsync yields a single team id, while
 * GetSalesTeamIdsByUserIdAsync yields a sequence. GetUserIdsBySalesTeamIdAsync maps the other way,
 * from a team to its user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZENRERO.Models.DataObjects;
using Microsoft.WindowsAzure.MobileServices.Sync;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IUserSalesTeamStore : IBaseStore<UserSalesTeam>
    {
        Task<string> GetSalesTeamIdAsync(string userId);
        Task<IEnumerable<string>> GetSalesTeamIdsByUserIdAsync(string userId);
        Task<IEnumerable<string>> GetUserIdsBySalesTeamIdAsync(string salesTeamId);
        Task<IEnumerable<UserSalesTeam>> GetItemsByUserIdAsync(string userId);
    }
}
