/*
 * Binds SalesTeam to the shared BaseStore behaviour under the identifier "SalesTeam".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class SalesTeamStore : BaseStore<SalesTeam>
	{
		public override string Identifier { get => "SalesTeam"; }
	}
}
