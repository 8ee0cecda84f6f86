// Stand-in for the OData reading of the Azure Mobile Apps local store (not served by NuGet here): the $filter, $orderby (one
// ascending key), $skip, $top and $inlinecount options that the app's ReadAsync calls pass, evaluated on the local rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.Sync
{
	internal static class ODataQuery
	{
		// Gives the matching rows, or {"results": rows, "count": matches before $skip/$top} with $inlinecount=allpages.
		public static JToken Read(List<JObject> rows, string query)
		{
			var options = new Dictionary<string, string>();
			foreach (var part in query.TrimStart('?').Split('&').Where(p => p.Length > 0))
			{
				var i = part.IndexOf('=');
				options[Uri.UnescapeDataString(i < 0 ? part : part.Substring(0, i)).Trim()] = i < 0 ? "" : Uri.UnescapeDataString(part.Substring(i + 1));
			}
			IEnumerable<JObject> result = rows;
			if (options.TryGetValue("$filter", out var filter))
			{
				var test = new Parser(filter).ParseFilter();
				result = result.Where(row =>
				{
					try
					{
						return test(row) is true;
					}
					catch (Exception)
					{
						return false;
					}
				});
			}
			// Only one ascending key is read: the whole option is taken as the field name, so
			// "name desc" or "a,b" matches no field and gives every row a null key, which keeps
			// the rows in their stored order, whereas the library sorts by several keys and honors
			// desc.
			if (options.TryGetValue("$orderby", out var orderby))
				result = result.OrderBy(row => Value(row.GetValue(orderby.Trim(), StringComparison.OrdinalIgnoreCase)), Comparer<object>.Create(Compare));
			var all = result.ToList();
			IEnumerable<JObject> page = all;
			if (options.TryGetValue("$skip", out var skip))
				page = page.Skip(int.Parse(skip, CultureInfo.InvariantCulture));
			if (options.TryGetValue("$top", out var top))
				page = page.Take(int.Parse(top, CultureInfo.InvariantCulture));
			var array = new JArray(page);
			return options.TryGetValue("$inlinecount", out var count) && count == "allpages"
				? new JObject { ["results"] = array, ["count"] = all.Count }
				: array;
		}

		// A row value as null, bool, double, DateTime or string.
		private static object Value(JToken token)
		{
			switch (token?.Type)
			{
				case null:
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				case JTokenType.Boolean:
					return (bool)token;
				case JTokenType.Integer:
				case JTokenType.Float:
					return (double)token;
				case JTokenType.Date:
					return ((JValue)token).Value is DateTimeOffset offset ? offset.UtcDateTime : (DateTime)token;
				default:
					return token.ToString();
			}
		}

		private static DateTime ToUtc(object value)
		{
			var date = value is DateTime d ? d : DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
		}

		// Orders two values of the same kind: bools count as 1/0, a string against a number or a date is read as one.
		private static int Compare(object a, object b)
		{
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			if (a is bool x)
				a = x ? 1.0 : 0.0;
			if (b is bool y)
				b = y ? 1.0 : 0.0;
			if (a is DateTime || b is DateTime)
				return ToUtc(a).CompareTo(ToUtc(b));
			if (a is double || b is double)
				return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
			return string.Compare((string)a, (string)b, StringComparison.CurrentCulture);
		}

		private static bool Equal(object a, object b)
		{
			if (a == null || b == null)
				return a == b;
			if (a is string s && b is string t)
				return s == t;
			return Compare(a, b) == 0;
		}

		// Recursive descent over: or := and ("or" and)*; and := cmp ("and" cmp)*; cmp := primary (op primary)?;
		// primary := "(" or ")" | "not" primary | literal | function "(" args ")" | field.
		private class Parser
		{
			private readonly string text;
			private int pos;

			public Parser(string text)
			{
				this.text = text;
			}

			public Func<JObject, object> ParseFilter()
			{
				var expression = Or();
				if (Peek() != null)
					throw new FormatException("Unexpected '" + Peek() + "' in $filter at " + pos + ".");
				return expression;
			}

			private string Peek()
			{
				var start = pos;
				var token = Next();
				pos = start;
				return token;
			}

			private bool Accept(string token)
			{
				var start = pos;
				if (string.Equals(Next(), token, StringComparison.OrdinalIgnoreCase))
					return true;
				pos = start;
				return false;
			}

			private void Expect(string token)
			{
				if (!Accept(token))
					throw new FormatException("'" + token + "' expected in $filter at " + pos + ".");
			}

			// The next token: punctuation, a quoted string (kept with its quotes, '' read as '), a word or a number; null at the end.
			private string Next()
			{
				while (pos < text.Length && char.IsWhiteSpace(text[pos]))
					pos++;
				if (pos >= text.Length)
					return null;
				var start = pos;
				var c = text[pos];
				if (c == '(' || c == ')' || c == ',')
				{
					pos++;
					return c.ToString();
				}
				if (c == '\'')
				{
					var literal = new StringBuilder("'");
					pos++;
					while (true)
					{
						if (pos >= text.Length)
							throw new FormatException("Unterminated string in $filter.");
						if (text[pos] == '\'' && (pos + 1 >= text.Length || text[pos + 1] != '\''))
							break;
						literal.Append(text[pos]);
						pos += text[pos] == '\'' ? 2 : 1;
					}
					pos++;
					return literal.ToString();
				}
				while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || "_$.-/".IndexOf(text[pos]) >= 0))
					pos++;
				if (pos == start)
					throw new FormatException("Unexpected '" + c + "' in $filter.");
				return text.Substring(start, pos - start);
			}

			private Func<JObject, object> Or()
			{
				var left = And();
				while (Accept("or"))
				{
					var l = left;
					var right = And();
					left = row => l(row) is true || right(row) is true;
				}
				return left;
			}

			private Func<JObject, object> And()
			{
				var left = Comparison();
				while (Accept("and"))
				{
					var l = left;
					var right = Comparison();
					left = row => l(row) is true && right(row) is true;
				}
				return left;
			}

			private Func<JObject, object> Comparison()
			{
				var left = Primary();
				var op = Peek()?.ToLowerInvariant();
				if (op != "eq" && op != "ne" && op != "lt" && op != "gt" && op != "le" && op != "ge")
					return left;
				Next();
				var right = Primary();
				switch (op)
				{
					case "eq":
						return row => Equal(left(row), right(row));
					case "ne":
						return row => !Equal(left(row), right(row));
					default:
						return row =>
						{
							object a = left(row), b = right(row);
							if (a == null || b == null)
								return false;
							var order = Compare(a, b);
							return op == "lt" ? order < 0 : op == "gt" ? order > 0 : op == "le" ? order <= 0 : order >= 0;
						};
				}
			}

			private Func<JObject, object> Primary()
			{
				var token = Next() ?? throw new FormatException("Unexpected end of $filter.");
				if (token == "(")
				{
					var inner = Or();
					Expect(")");
					return inner;
				}
				if (token.StartsWith("'"))
				{
					var literal = token.Substring(1);
					return row => literal;
				}
				if (token.Equals("not", StringComparison.OrdinalIgnoreCase))
				{
					var operand = Primary();
					return row => !(operand(row) is true);
				}
				switch (token.ToLowerInvariant())
				{
					case "null":
						return row => null;
					case "true":
						return row => true;
					case "false":
						return row => false;
					case "datetime":
						var date = DateTime.Parse(Next().Substring(1), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
						return row => date;
					// Substringof is the only function read here. Any other OData function, such
					// as startswith, tolower or datetimeoffset, is taken as a field name, and the
					// "(" or quote after it then fails the parse with FormatException, whereas the
					// library's store evaluates these functions.
					case "substringof":
						Expect("(");
						var needle = Or();
						Expect(",");
						var haystack = Or();
						Expect(")");
						return row =>
						{
							object n = needle(row), h = haystack(row);
							return n != null && h != null && Convert.ToString(h, CultureInfo.InvariantCulture)
								.IndexOf(Convert.ToString(n, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) >= 0;
						};
				}
				if (char.IsDigit(token[0]) || token[0] == '-')
				{
					var number = double.Parse(token, CultureInfo.InvariantCulture);
					return row => number;
				}
				return row => Value(row.GetValue(token, StringComparison.OrdinalIgnoreCase));
			}
		}
	}
}
