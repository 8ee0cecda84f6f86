/*
 * Reads a contact's check-ins from the local Checkin table. Each method awaits InitializeStore
 * before touching Table. Both methods order by DoneAt descending, so the single row the second
 * method takes is the latest one.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class CheckinStore : BaseStore<Checkin>, ICheckinStore
	{
		public override string Identifier { get => "Checkin"; }

		/// <summary>
		/// Newest first.
		/// </summary>
		public async Task<IEnumerable<Checkin>> GetCheckinsByContactId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			// IncludeTotalCount makes the returned sequence carry the total number of matches
			// alongside the rows.
			return await Table.Where(x => x.ContactId == id).OrderByDescending(x => x.DoneAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// null when the contact has no check-in.
		/// </summary>
		public async Task<Checkin> GetLatestCheckinByContactId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			// Take(1) after the descending sort fetches only the newest row, and FirstOrDefault
			// turns an empty list into null.
			var items = await Table.Where(x => x.ContactId == id).OrderByDescending(x => x.DoneAt).Take(1).ToListAsync().ConfigureAwait(false);
			return items.FirstOrDefault();
		}
	}
}
