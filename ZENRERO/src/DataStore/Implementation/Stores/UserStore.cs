/*
 * Reads the users' local synced table, with most lists ordered by last name in pages of 50. Plain
 * lists use LINQ queries on Table. Filtered lists work differently: BuildFilter writes an OData
 * filter string, the caller adds the ordering, paging and count, and ReadWithFiltersAsync reads it
 * raw into a JObjectUserManualQuery.
 */
using ZENRERO.DataModels;
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Helpers;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class UserStore : BaseStore<User>, IUserStore
	{
		public override string Identifier { get => "User"; }

		/// <summary>
		/// The signed-in user when token is the stored sign-in token, otherwise null.
		/// </summary>
		public async Task<User> GetProfileAsync(string token)
		{
			// Matching the stored token means a stale or different token gets no profile, even
			// while Settings.UserId is still set.
			if (string.IsNullOrEmpty(token) || token != Settings.AuthToken)
				return null;
			return await GetItemAsync(Settings.UserId).ConfigureAwait(false);
		}

		/// <summary>
		/// The team's members, ordered by last name.
		/// </summary>
		public async Task<IEnumerable<User>> GetUsersBySalesTeamId(string SalesTeamId)
		{
			await InitializeStore().ConfigureAwait(false);
			// Membership is read straight from the UserSalesTeam sync table through the client;
			// its user ids then feed a Contains filter on the users table.
			var userIds = (await StoreManagerGen.MobileService.GetSyncTable<UserSalesTeam>().Where(x => x.SalesTeamId == SalesTeamId).ToListAsync().ConfigureAwait(false))
				.Select(x => x.UserId).ToList();
			return await Table.Where(x => userIds.Contains(x.Id)).OrderBy(x => x.Lastname).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Case-insensitive substring of the first or last name; a blank query gives null.
		/// </summary>
		public async Task<IEnumerable<User>> SearchUser(string query)
		{
			await InitializeStore().ConfigureAwait(false);
			// The store is initialized even for a blank query, and callers get null rather than an
			// empty list.
			if (string.IsNullOrWhiteSpace(query))
				return null;
			return await Table.Where(x =>
				x.Firstname.ToLower().Contains(query.ToLower()) ||
				x.Lastname.ToLower().Contains(query.ToLower())
			).OrderBy(x => x.Lastname).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public override async Task<IEnumerable<User>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false)
		{
			await InitializeStore().ConfigureAwait(false);
			// false asks for an incremental pull, only the rows changed since the last one.
			if (forceRefresh)
				await PullLatestAsync(false).ConfigureAwait(false);

			if (AllItems)
				return await Table.OrderBy(x => x.Lastname).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);

			return await Table.OrderBy(x => x.Lastname).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public override async Task<IEnumerable<User>> GetNextItemsAsync(int currentitemCount)
		{
			await InitializeStore().ConfigureAwait(false);
			// With 50 rows already shown, the next call returns rows 51 to 100 in the same
			// last-name order.
			return await Table.OrderBy(x => x.Lastname).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Only the SearchName category applies to users: every word must appear in the last name
		/// or the first name. null Filters gives null.
		/// </summary>
		public async Task<JObjectUserManualQuery> GetItemsWithFiltersAsync(List<FilterCategoryModel> Filters)
		{
			if (Filters == null)
				return null;
			// The leading ')' closes the bracket BuildFilter leaves open; $inlinecount=allpages
			// makes the read return results and count, the shape JObjectUserManualQuery maps.
			return await ReadWithFiltersAsync(BuildFilter(Filters) + ")&$orderby=lastname&$top=50&$inlinecount=allpages").ConfigureAwait(false);
		}

		public async Task<JObjectUserManualQuery> GetNextItemsWithFiltersAsync(int currentitemCount, List<FilterCategoryModel> Filters)
		{
			if (Filters == null)
				return null;
			return await ReadWithFiltersAsync(BuildFilter(Filters) + ")&$orderby=lastname&$skip=" + currentitemCount + "&$top=50&$inlinecount=allpages").ConfigureAwait(false);
		}

		async Task<JObjectUserManualQuery> ReadWithFiltersAsync(string query)
		{
			await InitializeStore().ConfigureAwait(false);
			var result = await Table.ReadAsync(query).ConfigureAwait(false);
			return result.ToObject<JObjectUserManualQuery>();
		}

		/// <summary>
		/// The "$filter= (" part, left open for the caller's tail to close, as ContactStore writes it.
		/// </summary>
		static string BuildFilter(List<FilterCategoryModel> Filters)
		{
			string query = "$filter= (";
			bool first = true;
			foreach (var category in Filters.Where(x => x.CategoryName == "SearchName"))
			{
				// Categories and their words are both joined by "and". For example, the words
				// "ana" and "li" give ((…'ana'…) and (…'li'…)), so a user must match both words.
				query += first ? "(" : " and (";
				first = false;
				for (int i = 0; i < category.SelectedFilters.Count(); i++)
				{
					// The cleaned word is written back into the caller's filter, so the next page
					// rebuilds the query from words already cleaned, which a second cleaning
					// leaves unchanged.
					category.SelectedFilters[i].PropertyName = category.SelectedFilters[i].PropertyName.ReplaceSpecialCharacters();
					var word = category.SelectedFilters[i].PropertyName;
					query += (i == 0 ? "" : " and ") + "((substringof('" + word + "', lastname) eq true) or (substringof('" + word + "', firstname) eq true))";
				}
				query += ")";
			}
			return query;
		}
	}
}
