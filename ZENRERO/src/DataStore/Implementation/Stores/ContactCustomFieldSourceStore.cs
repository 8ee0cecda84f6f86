/*
 * Binds ContactCustomFieldSource to the shared BaseStore behaviour under the identifier
 * "ContactCustomFieldSource".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class ContactCustomFieldSourceStore : BaseStore<ContactCustomFieldSource>
	{
		public override string Identifier { get => "ContactCustomFieldSource"; }
	}
}
