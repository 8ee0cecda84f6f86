/*
 * Note store whose reminder queries return Note objects: terminated or active reminders for a
 * contact id, all reminders for a user id, and plain notes for a contact id.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface INoteStore : IBaseStore<Note>
    {
        Task<IEnumerable<Note>> GetTerminatedRemindersByContactId(string id);
        Task<IEnumerable<Note>> GetActiveRemindersByContactId(string id);
        Task<IEnumerable<Note>> GetAllReminders(string userId);
        Task<IEnumerable<Note>> GetNotesByContactIdAsync(string contactId);
    }
}
