using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction
{
    /// <summary>
    /// The calls every table store offers over its local synced table. Lists come in pages of 50
    /// and carry the total number of rows (IQueryResultEnumerable). Writes go to the local table
    /// at once and reach the server on the next push; they report success as a bool.
    /// </summary>
    public interface IBaseStore<T>
    {
        /// <summary>
        /// The name of the table's pull query
        /// </summary>
        string Identifier { get; }

        Task InitializeStore();

        /// <summary>
        /// forceRefresh pulls from the server first. AllItems removes the 50-row limit.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false);

        /// <summary>
        /// The next page of 50 after the currentitemCount rows already shown.
        /// </summary>
        Task<IEnumerable<T>> GetNextItemsAsync(int currentitemCount);

        /// <summary>
        /// null when there is no row with that id.
        /// </summary>
        Task<T> GetItemAsync(string id);

        /// <summary>
        /// Gives the item a new id when it has none. pushNow sends the change to the server at
        /// once instead of at the next sync.
        /// </summary>
        Task<bool> InsertAsync(T item, bool pushNow);

        Task<bool> UpdateAsync(T item);

        Task<bool> RemoveAsync(T item);

        /// <summary>
        /// Pulls the rows changed on the server since the last pull, or every row when
        /// forceFullPull is true.
        /// </summary>
        Task<bool> PullLatestAsync(bool forceFullPull);

        /// <summary>
        /// Pushes the local changes, then pulls.
        /// </summary>
        Task<bool> SyncTableAsync(bool forceFullPull);
    }
}
