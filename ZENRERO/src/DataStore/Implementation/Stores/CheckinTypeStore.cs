/*
 * Filters the local CheckinType table by contact qualification, initializing the store before the
 * query.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class CheckinTypeStore : BaseStore<CheckinType>, ICheckinTypeStore
	{
		public override string Identifier { get => "CheckinType"; }

		/// <summary>
		/// Every check-in type of that qualification, ordered by name.
		/// </summary>
		public async Task<IEnumerable<CheckinType>> GetItemsByContactQualificationAsync(string qualification)
		{
			await InitializeStore().ConfigureAwait(false);
			// The match is exact equality on ContactQualification, and IncludeTotalCount attaches
			// the match count to the result.
			return await Table.Where(x => x.ContactQualification == qualification).OrderBy(x => x.Name).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
