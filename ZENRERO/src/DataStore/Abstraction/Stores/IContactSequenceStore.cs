/*
 * Contact sequence store with a per-contact yes/no check and the in-progress ContactSequence for a
 * contact.
 */
using ZENRERO.Models.DataObjects;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IContactSequenceStore : IBaseStore<ContactSequence>
    {
        Task<bool> IsContactSequence(string contactId);
        Task<ContactSequence> SequenceInProgress(string contactId);
    }
}
