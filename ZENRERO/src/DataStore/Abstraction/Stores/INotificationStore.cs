/*
 * Notification store keyed by user id. Its Next variant also takes the number of notifications the
 * caller already holds.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface INotificationStore : IBaseStore<Notification>
    {
        Task<IEnumerable<Notification>> GetNotificationsByUserId(string id);
        Task<IEnumerable<Notification>> GetNextNotificationsByUserId(int currentItemCount, string id);
    }
}
