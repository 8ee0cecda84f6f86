using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class UserSalesTeamStore : BaseStore<UserSalesTeam>, IUserSalesTeamStore
	{
		public override string Identifier { get => "UserSalesTeam"; }

		/// <summary>
		/// The user's first team, or null.
		/// </summary>
		public async Task<string> GetSalesTeamIdAsync(string userId)
		{
			var items = await GetItemsByUserIdAsync(userId).ConfigureAwait(false);
			return items.Select(x => x.SalesTeamId).FirstOrDefault();
		}

		/// <summary>
		/// Each team id once.
		/// </summary>
		public async Task<IEnumerable<string>> GetSalesTeamIdsByUserIdAsync(string userId)
		{
			var items = await GetItemsByUserIdAsync(userId).ConfigureAwait(false);
			return items.Select(x => x.SalesTeamId).Distinct().ToList();
		}

		/// <summary>
		/// Each user id once.
		/// </summary>
		public async Task<IEnumerable<string>> GetUserIdsBySalesTeamIdAsync(string salesTeamId)
		{
			await InitializeStore().ConfigureAwait(false);
			var items = await Table.Where(x => x.SalesTeamId == salesTeamId).ToListAsync().ConfigureAwait(false);
			return items.Select(x => x.UserId).Distinct().ToList();
		}

		/// <summary>
		/// Never null: a user in no team gives an empty list.
		/// </summary>
		public async Task<IEnumerable<UserSalesTeam>> GetItemsByUserIdAsync(string userId)
		{
			await InitializeStore().ConfigureAwait(false);
			return await Table.Where(x => x.UserId == userId).OrderBy(x => x.SalesTeamName).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
