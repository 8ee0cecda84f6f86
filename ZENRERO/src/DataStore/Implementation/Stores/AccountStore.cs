/*
 * Binds Account to the shared BaseStore behaviour under the identifier "Account".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class AccountStore : BaseStore<Account>
	{
		public override string Identifier { get => "Account"; }
	}
}
