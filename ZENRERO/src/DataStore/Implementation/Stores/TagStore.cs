/*
 * Binds Tag to the shared BaseStore behaviour under the identifier "Tag".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class TagStore : BaseStore<Tag>
	{
		public override string Identifier { get => "Tag"; }
	}
}
