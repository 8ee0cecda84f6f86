using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Linq;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class ContactSequenceStore : BaseStore<ContactSequence>, IContactSequenceStore
	{
		public override string Identifier { get => "ContactSequence"; }

		/// <summary>
		/// True when the contact has a sequence, running or ended.
		/// </summary>
		public async Task<bool> IsContactSequence(string contactId)
		{
			await InitializeStore().ConfigureAwait(false);
			var items = await Table.Where(x => x.ContactId == contactId).Take(1).ToListAsync().ConfigureAwait(false);
			return items.Any();
		}

		/// <summary>
		/// The contact's sequence that has not ended, or null.
		/// </summary>
		public async Task<ContactSequence> SequenceInProgress(string contactId)
		{
			await InitializeStore().ConfigureAwait(false);
			var items = await Table.Where(x => x.ContactId == contactId && x.EndedAt == null).Take(1).ToListAsync().ConfigureAwait(false);
			return items.FirstOrDefault();
		}
	}
}
