/*
 * Serves companies from the local Company table sorted by name, in pages of 50 rows. A separate
 * remote search goes through the backend's custom API "opendata" using the shared static client.
 * First-page and next-page methods use the same sort, so the caller passes the count already shown
 * as the Skip offset.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using ZENRERO.Models.DataObjects.OpenDataResponse;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class CompanyStore : BaseStore<Company>, ICompanyStore
	{
		public override string Identifier { get => "Company"; }

		/// <summary>
		/// Asks the backend's company register for the companies whose name contains the text.
		/// null when the register cannot be reached.
		/// </summary>
		public async Task<IEnumerable<Record>> SearchCompanyFromOpenData(string searchText)
		{
			try
			{
				await InitializeStore().ConfigureAwait(false);
				// Sends a GET request to "opendata" with the search text as the q query parameter.
				// Any failure ends in the catch and returns null, including a reply with no
				// "records" field, where the indexer yields null and ToObject then throws.
				var result = await StoreManagerGen.MobileService.InvokeApiAsync("opendata", HttpMethod.Get, new Dictionary<string, string> { { "q", searchText } }).ConfigureAwait(false);
				return result["records"].ToObject<List<Record>>();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The first 50 companies whose name contains the text, whatever the case, ordered by name.
		/// </summary>
		public async Task<IEnumerable<Company>> SearchCompany(string searchText)
		{
			await InitializeStore().ConfigureAwait(false);
			// Both the name and the search text are lower-cased, so "ACME" and "acme" match the
			// same rows.
			return await Table.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).OrderBy(x => x.Name).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public async Task<IEnumerable<Company>> SearchCompanyNext(int currentitemCount, string searchText)
		{
			await InitializeStore().ConfigureAwait(false);
			// The caller passes the number of rows already shown and the same search text. For
			// example, with 50 rows shown this returns rows 51 to 100.
			return await Table.Where(x => x.Name.ToLower().Contains(searchText.ToLower())).OrderBy(x => x.Name).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public override async Task<IEnumerable<Company>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false)
		{
			await InitializeStore().ConfigureAwait(false);
			// With forceRefresh, the pull is awaited before the local read, so rows it brings in
			// appear in the result.
			if (forceRefresh)
				await PullLatestAsync(false).ConfigureAwait(false);

			if (AllItems)
				return await Table.OrderBy(x => x.Name).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);

			// Without AllItems, only the first 50 rows by name are returned, and GetNextItemsAsync
			// supplies the rest.
			return await Table.OrderBy(x => x.Name).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public override async Task<IEnumerable<Company>> GetNextItemsAsync(int currentitemCount)
		{
			await InitializeStore().ConfigureAwait(false);
			// The same name order as GetItemsAsync keeps the pages contiguous. For example, an
			// offset of 100 returns rows 101 to 150.
			return await Table.OrderBy(x => x.Name).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
