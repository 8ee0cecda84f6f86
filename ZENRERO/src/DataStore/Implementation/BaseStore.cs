/*
 * Implements IBaseStore over the Azure Mobile Apps offline sync table for T. Each call first runs
 * InitializeStore, which builds a StoreManagerGen and initializes it when that instance reports
 * that it is not initialized. The call then works on Table, fetched from
 * StoreManagerGen.MobileService on every access. Reads page over the local table in Id order.
 * Writes turn any exception into false. The push done by InsertAsync with pushNow and by
 * SyncTableAsync sends the pending changes of the whole sync context, not just this table.
 */
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using ZENRERO.DataStore.Abstraction;
using ZENRERO.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Implementation
{
    /// <summary>
    /// A store over one synced table (the table named after T). Reads run on the local table;
    /// writes are applied locally and queued for the server, so they succeed offline too. A
    /// failed push or pull is dropped and tried again at the next sync.
    /// </summary>
    public class BaseStore<T> : IBaseStore<T> where T : BaseDataObject
    {
        /// <summary>
        /// Used to build the pull query id, so overriding it changes which saved pull point the
        /// incremental pull resumes from.
        /// </summary>
        public virtual string Identifier => typeof(T).Name;

        /// <summary>
        /// Taken from the current client, so it follows a new InitializeAsync.
        /// </summary>
        public IMobileServiceSyncTable<T> Table => StoreManagerGen.MobileService.GetSyncTable<T>();

        public async Task InitializeStore()
        {
            var storeManager = new StoreManagerGen();
            if (!storeManager.IsInitialized)
                await storeManager.InitializeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Rows are ordered by id, so that pages follow each other.
        /// </summary>
        public virtual async Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false, bool AllItems = false)
        {
            await InitializeStore().ConfigureAwait(false);
            // This refresh is an incremental pull. If it fails, the failure is ignored and the
            // local rows are still returned.
            if (forceRefresh)
                await PullLatestAsync(false).ConfigureAwait(false);

            // No Take here, so every row is returned. IncludeTotalCount makes the result carry the
            // total row count.
            if (AllItems)
                return await Table.OrderBy(x => x.Id).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);

            return await Table.OrderBy(x => x.Id).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
        }

        public virtual async Task<IEnumerable<T>> GetNextItemsAsync(int currentitemCount)
        {
            await InitializeStore().ConfigureAwait(false);
            // Example: currentitemCount 50 skips the first 50 rows by Id and returns rows 51 to
            // 100.
            return await Table.OrderBy(x => x.Id).Skip(currentitemCount).Take(50).IncludeTotalCount().ToEnumerableAsync().ConfigureAwait(false);
        }

        public virtual async Task<T> GetItemAsync(string id)
        {
            await InitializeStore().ConfigureAwait(false);
            return await Table.LookupAsync(id).ConfigureAwait(false);
        }

        public virtual async Task<bool> InsertAsync(T item, bool pushNow)
        {
            try
            {
                await InitializeStore().ConfigureAwait(false);
                // If initialization or the local insert throws, the method returns false and
                // nothing is pushed.
                await Table.InsertAsync(item).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return false;
            }

            // The push result is ignored. If the push fails, the insert stays queued locally and
            // true is still returned.
            if (pushNow)
                await PushAsync().ConfigureAwait(false);
            return true;
        }

        public virtual async Task<bool> UpdateAsync(T item)
        {
            try
            {
                await InitializeStore().ConfigureAwait(false);
                // Update and remove are only queued locally; they reach the server at the next
                // push.
                await Table.UpdateAsync(item).ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual async Task<bool> RemoveAsync(T item)
        {
            try
            {
                await InitializeStore().ConfigureAwait(false);
                await Table.DeleteAsync(item).ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual async Task<bool> PullLatestAsync(bool forceFullPull)
        {
            try
            {
                await InitializeStore().ConfigureAwait(false);
                // With the query id "all" + Identifier, the sync SDK keeps the last updatedAt seen
                // and asks only for newer rows. A null id does a full pull and keeps no such
                // point.
                await Table.PullAsync(forceFullPull ? null : $"all{Identifier}", Table.CreateQuery()).ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual async Task<bool> SyncTableAsync(bool forceFullPull)
        {
            // The push result is ignored, so the pull runs even after a failed push and the
            // returned bool reflects only the pull.
            await PushAsync().ConfigureAwait(false);
            return await PullLatestAsync(forceFullPull).ConfigureAwait(false);
        }

        async Task<bool> PushAsync()
        {
            try
            {
                await InitializeStore().ConfigureAwait(false);
                // SyncContext.PushAsync sends every pending operation of every table in the
                // context, in the order they were queued.
                await StoreManagerGen.MobileService.SyncContext.PushAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
