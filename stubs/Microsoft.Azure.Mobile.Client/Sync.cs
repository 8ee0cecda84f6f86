// Stand-in for the Azure Mobile Apps offline sync (namespace Microsoft.WindowsAzure.MobileServices.Sync, not served by NuGet here):
// the sync context that pushes the queued changes and the sync table that reads and changes the local store, only the members the app calls.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
	public interface IMobileServiceLocalStore
	{
	}

	public interface IMobileServiceSyncContext
	{
		bool IsInitialized { get; }
		Task InitializeAsync(IMobileServiceLocalStore store);
		Task PushAsync();
	}

	public interface IMobileServiceSyncTable<T>
	{
		IMobileServiceTableQuery<T> CreateQuery();
		IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
		IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);
		Task PullAsync(string queryId, IMobileServiceTableQuery<T> query);
		Task InsertAsync(T item);
		Task UpdateAsync(T item);
		Task DeleteAsync(T item);
		Task<T> LookupAsync(string id);
		Task<JToken> ReadAsync(string query);
	}

	internal class MobileServiceSyncContext : IMobileServiceSyncContext
	{
		private readonly MobileServiceClient client;
		private readonly SemaphoreSlim pushing = new SemaphoreSlim(1, 1);

		public MobileServiceSyncContext(MobileServiceClient client)
		{
			this.client = client;
		}

		private MobileServiceSQLiteStore store;

		internal MobileServiceSQLiteStore Store => store ?? throw new InvalidOperationException("The sync context is not initialized.");

		public bool IsInitialized => store != null;

		public Task InitializeAsync(IMobileServiceLocalStore store)
		{
			// Only this stub's SQLite store is accepted. Any other IMobileServiceLocalStore fails
			// the cast with InvalidCastException, whereas the library works with any
			// implementation of the interface.
			var local = (MobileServiceSQLiteStore)store;
			local.Load();
			this.store = local;
			return Task.CompletedTask;
		}

		public Task PushAsync() => PushAsync(null);

		// Sends the queued changes (of one table, or of all) in order; a 404 on an update or a delete
		// drops the change, any other failure stops the push and keeps the rest queued.
		internal async Task PushAsync(string tableName)
		{
			await pushing.WaitAsync().ConfigureAwait(false);
			try
			{
				JObject op;
				while ((op = Store.NextOperation(tableName)) != null)
				{
					var kind = (string)op["op"];
					var uri = "tables/" + (string)op["table"] + (kind == "insert" ? "" : "/" + Uri.EscapeDataString((string)op["id"]));
					var method = kind == "insert" ? HttpMethod.Post : kind == "update" ? HttpMethod.Patch : HttpMethod.Delete;
					try
					{
						await client.SendAsync(method, uri, kind == "delete" ? null : op["item"]).ConfigureAwait(false);
					}
					catch (MobileServiceInvalidOperationException e) when (kind != "insert" && e.Response.StatusCode == HttpStatusCode.NotFound)
					{
					}
					Store.RemoveOperation(op);
				}
			}
			finally
			{
				pushing.Release();
			}
		}

		internal async Task PullAsync(string tableName, string queryId)
		{
			await PushAsync(tableName).ConfigureAwait(false);
			var since = queryId == null ? null : Store.GetToken(tableName, queryId);
			// One GET with an updatedSince parameter fetches every changed row without paging,
			// unlike the library, which filters on updatedAt through $filter and reads in pages.
			var rows = await client.SendAsync(HttpMethod.Get,
				"tables/" + tableName + (since == null ? "" : "?updatedSince=" + Uri.EscapeDataString(since)), null).ConfigureAwait(false);
			Store.Merge(tableName, queryId, rows as JArray ?? new JArray());
		}
	}

	internal class MobileServiceSyncTable<T> : IMobileServiceSyncTable<T>
	{
		public MobileServiceSyncTable(MobileServiceSyncContext context)
		{
			Context = context;
		}

		internal MobileServiceSyncContext Context { get; }

		internal string TableName => typeof(T).Name;

		public IMobileServiceTableQuery<T> CreateQuery() => new MobileServiceTableQuery<T>(this);

		public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => CreateQuery().Where(predicate);

		public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => CreateQuery().OrderBy(keySelector);

		/// <summary>
		/// The query is ignored, so every row of the table changed since the stored token is
		/// pulled, whereas the library pulls only the rows the query selects.
		/// </summary>
		public Task PullAsync(string queryId, IMobileServiceTableQuery<T> query) => Context.PullAsync(TableName, queryId);

		public Task InsertAsync(T item)
		{
			var idProperty = typeof(T).GetProperty("Id");
			if (idProperty != null && idProperty.PropertyType == typeof(string) && string.IsNullOrEmpty((string)idProperty.GetValue(item)))
				idProperty.SetValue(item, Guid.NewGuid().ToString());
			Context.Store.Change(TableName, "insert", JObject.FromObject(item, Json.Serializer));
			return Task.CompletedTask;
		}

		public Task UpdateAsync(T item)
		{
			Context.Store.Change(TableName, "update", JObject.FromObject(item, Json.Serializer));
			return Task.CompletedTask;
		}

		public Task DeleteAsync(T item)
		{
			Context.Store.Change(TableName, "delete", JObject.FromObject(item, Json.Serializer));
			return Task.CompletedTask;
		}

		public Task<T> LookupAsync(string id)
		{
			var row = Context.Store.Rows(TableName).FirstOrDefault(r => string.Equals(MobileServiceSQLiteStore.IdOf(r), id, StringComparison.OrdinalIgnoreCase));
			return Task.FromResult(row == null ? default : row.ToObject<T>(Json.Serializer));
		}

		// The rows go through T first, so that their dates are local times as the app reads them.
		public Task<JToken> ReadAsync(string query) =>
			Task.FromResult(ODataQuery.Read(Context.Store.Rows(TableName).Select(r => JObject.FromObject(r.ToObject<T>(Json.Serializer))).ToList(), query));
	}
}
