/*
 * Binds CollectSource to the shared BaseStore behaviour under the identifier "CollectSource".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class CollectSourceStore : BaseStore<CollectSource>
	{
		public override string Identifier { get => "CollectSource"; }
	}
}
