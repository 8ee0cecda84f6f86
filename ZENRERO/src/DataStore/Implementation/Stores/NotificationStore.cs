/*
 * Pages a user's notifications from the local table, 50 at a time, newest CreatedAt first.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class NotificationStore : BaseStore<Notification>, INotificationStore
	{
		public override string Identifier { get => "Notification"; }

		/// <summary>
		/// The user's first 50 notifications, newest first.
		/// </summary>
		public async Task<IEnumerable<Notification>> GetNotificationsByUserId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			// The first page is limited to 50 rows, and IncludeTotalCount lets the caller tell
			// whether more remain.
			return await Table.Where(x => x.UserId == id).OrderByDescending(x => x.CreatedAt).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		public async Task<IEnumerable<Notification>> GetNextNotificationsByUserId(int currentItemCount, string id)
		{
			await InitializeStore().ConfigureAwait(false);
			// The offset is the number already shown. For example, with 50 shown this returns rows
			// 51 to 100 in the same CreatedAt order.
			return await Table.Where(x => x.UserId == id).OrderByDescending(x => x.CreatedAt).Skip(currentItemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
