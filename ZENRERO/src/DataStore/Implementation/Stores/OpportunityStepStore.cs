/*
 * Binds OpportunityStep to the shared BaseStore behaviour under the identifier "OpportunityStep".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class OpportunityStepStore : BaseStore<OpportunityStep>
	{
		public override string Identifier { get => "OpportunityStep"; }
	}
}
