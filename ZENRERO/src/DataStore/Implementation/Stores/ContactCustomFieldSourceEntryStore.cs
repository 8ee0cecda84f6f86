/*
 * Lists the entries of one custom-field source from the local table, initializing the store first.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class ContactCustomFieldSourceEntryStore : BaseStore<ContactCustomFieldSourceEntry>, IContactCustomFieldSourceEntryStore
	{
		public override string Identifier { get => "ContactCustomFieldSourceEntry"; }

		/// <summary>
		/// The entries of one source, in their display order.
		/// </summary>
		public async Task<IEnumerable<ContactCustomFieldSourceEntry>> GetItemsByContactCustomFieldSourceName(string contactCustomFieldSourceInternalName)
		{
			await InitializeStore().ConfigureAwait(false);
			// Matches on the source's internal name exactly and sorts by DisplayOrder ascending,
			// attaching the total count.
			return await Table.Where(x => x.ContactCustomFieldSourceInternalName == contactCustomFieldSourceInternalName).OrderBy(x => x.DisplayOrder).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
