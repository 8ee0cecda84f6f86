/*
 * Binds ContactCustomField to the shared BaseStore behaviour under the identifier
 * "ContactCustomField".
 */
using ZENRERO.Models.DataObjects;

namespace ZENRERO.DataStore.Implementation.Stores
{
	public class ContactCustomFieldStore : BaseStore<ContactCustomField>
	{
		public override string Identifier { get => "ContactCustomField"; }
	}
}
