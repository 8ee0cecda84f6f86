/*
 * Queries the local Opportunity table, by contact or by user and step, initializing the store
 * before each query. Both methods return every match, ordered newest DatabaseInsertAt first, with
 * the total count attached.
 */
using ZENRERO.DataStore.Abstraction.Stores;
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class OpportunityStore : BaseStore<Opportunity>, IOpportunityStore
	{
		public override string Identifier { get => "Opportunity"; }

		/// <summary>
		/// All the contact's opportunities, newest first.
		/// </summary>
		public async Task<IEnumerable<Opportunity>> GetOpportunitiesByContactId(string id)
		{
			await InitializeStore().ConfigureAwait(false);
			// There is no Take here, so every opportunity of the contact is returned at once.
			return await Table.Where(x => x.ContactId == id).OrderByDescending(x => x.DatabaseInsertAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// All the user's opportunities at that step, newest first.
		/// </summary>
		public async Task<IEnumerable<Opportunity>> GetOpportunitiesByUserIdAndOpportunityStepId(string id, string opportunityStepId)
		{
			await InitializeStore().ConfigureAwait(false);
			// Both conditions must hold: the row's UserId equals id and its OpportunityStepId
			// equals the given step.
			return await Table.Where(x => x.UserId == id && x.OpportunityStepId == opportunityStepId).OrderByDescending(x => x.DatabaseInsertAt).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
		}
	}
}
