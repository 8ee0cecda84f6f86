// Stand-in for the servers the app talks to: its backend (sync tables and sign-in), the address search
// and the open-data company register, served over HTTP on 127.0.0.1 from JSON files in a data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public sealed class BackendServer : IDisposable
    {
        static readonly string[] Tables =
        {
            "Contact", "Company", "User", "Note", "Opportunity", "Notification", "Checkin", "CheckinType", "CollectSource", "Account",
            "SalesTeam", "Tag", "UserSalesTeam", "OpportunityStep", "ContactSequence", "ContactCustomField", "ContactCustomFieldSource",
            "ContactCustomFieldSourceEntry"
        };

        readonly string _folder;
        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();

        public BackendServer(string dataFolder, int port)
        {
            _folder = dataFolder;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose() => _listener.Close();

        void Handle(HttpListenerContext context)
        {
            int status;
            JToken result;
            try
            {
                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                (status, result) = Route(request.HttpMethod, path, request.QueryString, body);
            }
            catch (Exception e) when (e is JsonException || e is InvalidCastException)
            {
                (status, result) = (400, null);
            }
            catch (Exception e)
            {
                (status, result) = (500, new JObject { ["error"] = e.Message });
            }
            try
            {
                var response = context.Response;
                response.StatusCode = status;
                if (result != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(result.ToString(Formatting.None));
                    response.ContentType = "application/json; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        (int, JToken) Route(string method, string[] path, System.Collections.Specialized.NameValueCollection query, string body)
        {
            if (path.Length is 2 or 3 && path[0] == "tables" && Tables.Contains(path[1]))
                lock (_lock)
                    return Table(method, path[1], path.Length == 3 ? path[2] : null, query["updatedSince"], body);
            var api = path.Length > 1 && path[0] == "api" ? method + " " + string.Join("/", path.Skip(1)) : null;
            switch (api)
            {
                case "POST login": return Login(Parse<JObject>(body));
                case "GET places/autocomplete": return Autocomplete(query["input"] ?? "");
                case "GET places/details": return Details(query["place_id"]);
                case "GET opendata":
                    var records = Load("opendata").Where(x => Contains((string)x["l1_normalisee"], query["q"] ?? ""))
                        .Select(x => new JObject { ["recordid"] = x["siret"], ["fields"] = x }).ToList();
                    return (200, new JObject { ["nhits"] = records.Count, ["records"] = new JArray(records) });
                default: return (404, null);
            }
        }

        (int, JToken) Table(string method, string table, string id, string updatedSince, string body)
        {
            var rows = Load(table);
            var row = id == null ? null : rows.FirstOrDefault(x => (string)x["id"] == id);
            if (method == "GET" && id == null)
            {
                if (updatedSince == null)
                    return (200, rows);
                var since = Date(updatedSince);
                return (200, new JArray(rows.Where(x => x["updatedAt"] != null && Date((string)x["updatedAt"]) > since)));
            }
            if (method == "POST" && id == null)
            {
                var item = Parse<JObject>(body);
                if (string.IsNullOrEmpty((string)item["id"]))
                    item["id"] = Guid.NewGuid().ToString();
                if (rows.Any(x => (string)x["id"] == (string)item["id"]))
                    return (409, null);
                item["updatedAt"] = Now();
                rows.Add(item);
                Save(table, rows);
                return (201, item);
            }
            if (method == "PATCH" && id != null)
            {
                if (row == null)
                    return (404, null);
                ((JObject)row).Merge(Parse<JObject>(body), new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge });
                row["id"] = id;
                row["updatedAt"] = Now();
                Save(table, rows);
                return (200, row);
            }
            if (method == "DELETE" && id != null)
            {
                if (row == null)
                    return (404, null);
                row.Remove();
                Save(table, rows);
                return (204, null);
            }
            return (405, null);
        }

        (int, JToken) Login(JObject credentials)
        {
            var user = Load("Credentials").FirstOrDefault(x =>
                string.Equals((string)x["email"], (string)credentials["email"], StringComparison.OrdinalIgnoreCase)
                && (string)x["password"] == (string)credentials["password"]);
            if (user == null)
                return (401, null);
            return (200, new JObject
            {
                ["userId"] = user["userId"],
                ["role"] = user["role"],
                ["token"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                ["tokenExpiration"] = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds()
            });
        }

        (int, JToken) Autocomplete(string input)
        {
            var places = input.Length < 3 ? Enumerable.Empty<JToken>() : Load("places").Where(x => Contains((string)x["description"], input));
            return (200, new JObject
            {
                ["predictions"] = new JArray(places.Select(x => new JObject
                {
                    ["id"] = x["place_id"], ["place_id"] = x["place_id"], ["description"] = x["description"]
                }))
            });
        }

        (int, JToken) Details(string placeId)
        {
            var place = Load("places").FirstOrDefault(x => (string)x["place_id"] == placeId);
            if (place == null)
                return (404, null);
            var parts = new[] { "street_number", "route", "locality", "postal_code", "country" };
            return (200, new JObject
            {
                ["result"] = new JObject
                {
                    ["name"] = place["name"],
                    ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = place["lat"], ["lng"] = place["lng"] } },
                    ["address_components"] = new JArray(parts.Select(p => new JObject
                    {
                        ["long_name"] = place[p], ["types"] = new JArray(p)
                    }))
                }
            });
        }

        JArray Load(string name)
        {
            var file = Path.Combine(_folder, name + ".json");
            lock (_lock)
                return File.Exists(file) ? Parse<JArray>(File.ReadAllText(file)) : new JArray();
        }

        // One row per line, as the sample data is written.
        void Save(string name, JArray rows) =>
            File.WriteAllText(Path.Combine(_folder, name + ".json"),
                "[\n" + string.Join(",\n", rows.Select(x => x.ToString(Formatting.None))) + "\n]\n");

        // Dates stay the strings they were sent as.
        static T Parse<T>(string json) where T : JToken
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return (T)JToken.ReadFrom(reader);
        }

        static bool Contains(string text, string part) => text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        static DateTimeOffset Date(string text) => DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);

        static string Now() => DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
    }
}
