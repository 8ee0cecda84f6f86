using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	/// <summary>
	/// A note with a ReminderAt is a reminder: active while DoneAt is null, terminated once done.
	/// </summary>
	public class NoteStore : BaseStore<Note>, INoteStore
	{
		public override string Identifier { get => "Note"; }

		/// <summary>
		/// Latest done first.
		/// </summary>
		public async Task<IEnumerable<Note>> GetTerminatedRemindersByContactId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			return await Table.Where(x => x.ContactId == id && x.ReminderAt != null && x.DoneAt != null).OrderByDescending(x => x.DoneAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Soonest first.
		/// </summary>
		public async Task<IEnumerable<Note>> GetActiveRemindersByContactId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			return await Table.Where(x => x.ContactId == id && x.ReminderAt != null && x.DoneAt == null).OrderBy(x => x.ReminderAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// The user's reminders, active and terminated, soonest first.
		/// </summary>
		public async Task<IEnumerable<Note>> GetAllReminders(string userId)
		{
			await InitializeStore().ConfigureAwait(false);
			return await Table.Where(x => x.UserId == userId && x.ReminderAt != null).OrderBy(x => x.ReminderAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// The contact's notes, newest first.
		/// </summary>
		public async Task<IEnumerable<Note>> GetNotesByContactIdAsync(string contactId)
		{
			await InitializeStore().ConfigureAwait(false);
			return await Table.Where(x => x.ContactId == contactId).OrderByDescending(x => x.DatabaseInsertAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
