// Stand-in for the Azure Mobile Apps client (namespace Microsoft.WindowsAzure.MobileServices, not served by NuGet here):
// the client, the signed-in user, the table query and its result, only the members the app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
	public class MobileServiceClient
	{
		internal readonly HttpClient Http = new HttpClient();

		public MobileServiceClient(string mobileAppUri)
		{
			MobileAppUri = new Uri(mobileAppUri.EndsWith("/") ? mobileAppUri : mobileAppUri + "/");
			SyncContext = new MobileServiceSyncContext(this);
		}

		public Uri MobileAppUri { get; }

		public MobileServiceUser CurrentUser { get; set; }

		public IMobileServiceSyncContext SyncContext { get; }

		public IMobileServiceSyncTable<T> GetSyncTable<T>() => new MobileServiceSyncTable<T>((MobileServiceSyncContext)SyncContext);

		public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters) =>
			InvokeApiAsync(apiName, null, method, parameters);

		public async Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method, IDictionary<string, string> parameters)
		{
			var query = parameters == null || parameters.Count == 0 ? "" :
				"?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
			return await SendAsync(method, "api/" + apiName + query, body).ConfigureAwait(false);
		}

		// Sends one request to the backend; a non-success status throws, an empty answer gives null.
		internal async Task<JToken> SendAsync(HttpMethod method, string relativeUri, JToken body)
		{
			var request = new HttpRequestMessage(method, new Uri(MobileAppUri, relativeUri));
			if (body != null)
				request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
			// Only the auth header is added; the real client also sends ZUMO-API-VERSION with
			// every request.
			if (CurrentUser?.MobileServiceAuthenticationToken != null)
				request.Headers.Add("X-ZUMO-AUTH", CurrentUser.MobileServiceAuthenticationToken);
			var response = await Http.SendAsync(request).ConfigureAwait(false);
			var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
			if (!response.IsSuccessStatusCode)
				throw new MobileServiceInvalidOperationException(
					string.IsNullOrEmpty(text) ? response.ReasonPhrase : text, request, response);
			return string.IsNullOrWhiteSpace(text) ? null : Json.Parse(text);
		}
	}

	public class MobileServiceUser
	{
		public MobileServiceUser(string userId)
		{
			UserId = userId;
		}

		public string UserId { get; set; }

		public string MobileServiceAuthenticationToken { get; set; }
	}

	public class MobileServiceInvalidOperationException : InvalidOperationException
	{
		public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
			: base(message)
		{
			Request = request;
			Response = response;
		}

		public HttpRequestMessage Request { get; }

		public HttpResponseMessage Response { get; }
	}

	public interface IQueryResultEnumerable<out T> : IEnumerable<T>
	{
		long TotalCount { get; }
	}

	public interface IMobileServiceTableQuery<T>
	{
		IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);
		IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);
		IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);
		IMobileServiceTableQuery<T> Skip(int count);
		IMobileServiceTableQuery<T> Take(int count);
		IMobileServiceTableQuery<T> IncludeTotalCount();
		Task<IEnumerable<T>> ToEnumerableAsync();
		Task<List<T>> ToListAsync();
	}

	internal class QueryResultEnumerable<T> : IQueryResultEnumerable<T>
	{
		private readonly List<T> items;

		public QueryResultEnumerable(List<T> items, long totalCount)
		{
			this.items = items;
			TotalCount = totalCount;
		}

		public long TotalCount { get; }

		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
	}

	// A query over the local rows of one table: the predicates, then the orderings, then Skip and Take, as the
	// OData the real client would send; evaluated in memory on the rows read back as T.
	internal class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
	{
		private readonly MobileServiceSyncTable<T> table;
		private readonly List<Func<T, bool>> predicates = new List<Func<T, bool>>();
		private readonly List<Func<IEnumerable<T>, IEnumerable<T>>> orderings = new List<Func<IEnumerable<T>, IEnumerable<T>>>();
		private int? skip, take;

		public MobileServiceTableQuery(MobileServiceSyncTable<T> table)
		{
			this.table = table;
		}

		private MobileServiceTableQuery<T> With(Action<MobileServiceTableQuery<T>> change)
		{
			var copy = new MobileServiceTableQuery<T>(table) { skip = skip, take = take };
			copy.predicates.AddRange(predicates);
			copy.orderings.AddRange(orderings);
			change(copy);
			return copy;
		}

		private IMobileServiceTableQuery<T> Order<TKey>(Expression<Func<T, TKey>> keySelector, bool descending)
		{
			var key = keySelector.Compile();
			return With(q => q.orderings.Add(rows => descending ? rows.OrderByDescending(key) : rows.OrderBy(key)));
		}

		public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate)
		{
			var test = predicate.Compile();
			return With(q => q.predicates.Add(test));
		}

		public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => Order(keySelector, false);

		public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => Order(keySelector, true);

		public IMobileServiceTableQuery<T> Skip(int count) => With(q => q.skip = (skip ?? 0) + count);

		public IMobileServiceTableQuery<T> Take(int count) => With(q => q.take = take.HasValue ? Math.Min(take.Value, count) : count);

		/// <summary>
		/// The count is always filled in here; the real query reports -1 when IncludeTotalCount was
		/// not called.
		/// </summary>
		public IMobileServiceTableQuery<T> IncludeTotalCount() => this;

		private static bool Matches(Func<T, bool> predicate, T item)
		{
			// A predicate that throws, such as on a null member, just drops the row; the real
			// client translates the expression to a SQL query instead of running it.
			try
			{
				return predicate(item);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public Task<IEnumerable<T>> ToEnumerableAsync()
		{
			IEnumerable<T> rows = table.Context.Store.Rows(table.TableName).Select(r => r.ToObject<T>(Json.Serializer))
				.Where(item => predicates.All(p => Matches(p, item))).ToList();
			foreach (var order in orderings)
				rows = order(rows);
			var all = rows.ToList();
			IEnumerable<T> page = all;
			if (skip.HasValue)
				page = page.Skip(skip.Value);
			if (take.HasValue)
				page = page.Take(take.Value);
			return Task.FromResult<IEnumerable<T>>(new QueryResultEnumerable<T>(page.ToList(), all.Count));
		}

		public async Task<List<T>> ToListAsync() => (await ToEnumerableAsync().ConfigureAwait(false)).ToList();
	}

	internal static class Json
	{
		// Converts the rows of the local store to and from the model types: dates are written in UTC (a Local or
		// Unspecified DateTime counts as local time) and read back in local time.
		public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new UtcDateConverter() } });

		private class UtcDateConverter : IsoDateTimeConverter
		{
			public UtcDateConverter()
			{
				DateTimeStyles = DateTimeStyles.AdjustToUniversal;
				Culture = CultureInfo.InvariantCulture;
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var value = base.ReadJson(reader, objectType, existingValue, serializer);
				return value is DateTime date ? date.ToLocalTime() : value;
			}
		}

		// Dates stay as text as the server wrote them; values typed DateTime on the models still read them.
		public static JToken Parse(string text)
		{
			using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
				return JToken.ReadFrom(reader);
		}
	}
}
