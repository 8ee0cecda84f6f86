// Stand-in for the Azure Mobile Apps SQLite local store (namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore, not served by NuGet here):
// the local rows, the queue of changes to push and the pull tokens, kept in one JSON file instead of a database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
	public class MobileServiceSQLiteStore : IMobileServiceLocalStore
	{
		private readonly object gate = new object();
		private readonly string path;
		private JObject data;

		public MobileServiceSQLiteStore(string fileName)
		{
			path = Path.IsPathRooted(fileName) ? fileName
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
		}

		public void DefineTable<T>()
		{
			lock (gate)
			{
				Load();
				if (Tables[typeof(T).Name] == null)
					Tables[typeof(T).Name] = new JArray();
			}
		}

		// Layout of the file: {"tables": {"<Table>": [rows]}, "queue": [{"table","op","id","item"}], "tokens": {"<Table>/<queryId>": "<updatedAt>"}}
		internal void Load()
		{
			lock (gate)
			{
				if (data != null)
					return;
				data = File.Exists(path) ? (JObject)Json.Parse(File.ReadAllText(path)) : new JObject();
				foreach (var part in new[] { "tables", "tokens" })
					if (data[part] == null)
						data[part] = new JObject();
				if (data["queue"] == null)
					data["queue"] = new JArray();
			}
		}

		private JObject Tables => (JObject)data["tables"];

		private JArray Queue => (JArray)data["queue"];

		private JArray Table(string table) => (JArray)(Tables[table] ?? (Tables[table] = new JArray()));

		private void Save()
		{
			var folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllText(path, data.ToString());
		}

		internal static string IdOf(JObject row) => (string)row.GetValue("id", StringComparison.OrdinalIgnoreCase);

		private void Put(string table, JObject row)
		{
			var rows = Table(table);
			var old = rows.OfType<JObject>().FirstOrDefault(r => string.Equals(IdOf(r), IdOf(row), StringComparison.OrdinalIgnoreCase));
			if (old != null)
				old.Replace(row);
			else
				rows.Add(row);
		}

		internal List<JObject> Rows(string table)
		{
			lock (gate)
				return Table(table).OfType<JObject>().Select(r => (JObject)r.DeepClone()).ToList();
		}

		// Applies an insert, update or delete to the local rows at once and queues it for the push.
		internal void Change(string table, string op, JObject row)
		{
			lock (gate)
			{
				if (op == "delete")
					Table(table).OfType<JObject>().Where(r => string.Equals(IdOf(r), IdOf(row), StringComparison.OrdinalIgnoreCase)).ToList().ForEach(r => r.Remove());
				else
					Put(table, (JObject)row.DeepClone());
				Queue.Add(new JObject { ["table"] = table, ["op"] = op, ["id"] = IdOf(row), ["item"] = row });
				Save();
			}
		}

		internal JObject NextOperation(string table)
		{
			lock (gate)
				return Queue.OfType<JObject>().FirstOrDefault(o => table == null || (string)o["table"] == table);
		}

		internal void RemoveOperation(JObject op)
		{
			lock (gate)
			{
				op.Remove();
				Save();
			}
		}

		internal string GetToken(string table, string queryId)
		{
			lock (gate)
				return (string)data["tokens"][table + "/" + queryId];
		}

		// Stores the pulled rows by id and, for a named pull, remembers the latest updatedAt it brought.
		internal void Merge(string table, string queryId, JArray rows)
		{
			lock (gate)
			{
				string latest = null;
				foreach (var row in rows.OfType<JObject>())
				{
					Put(table, row);
					var updatedAt = (string)row.GetValue("updatedAt", StringComparison.OrdinalIgnoreCase);
					if (updatedAt != null && (latest == null || Time(updatedAt) > Time(latest)))
						latest = updatedAt;
				}
				if (queryId != null && latest != null)
					data["tokens"][table + "/" + queryId] = latest;
				Save();
			}
		}

		private static DateTimeOffset Time(string text) =>
			DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
	}
}
