// Stand-in for the Elasticsearch server: the search of the documents kept, for the queries NEST sends
// (query_string with fields, phrases, wildcards, ranges, AND/OR/NOT and groups; bool, term(s), match, match_all),
// with from/size paging and sorting, date_histogram, terms and sum aggregations, and the SQL of count(*) and SUM over
// comparisons. Text is split into words as the standard analyzer does (each CJK character a word); a term or
// phrase matches when its words stand in a row in the field.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

static class Search
{
    public static JsonObject Run(IEnumerable<KeyValuePair<string, JsonObject>> docs, string index, JsonObject body)
    {
        var query = body["query"] as JsonObject;
        var hits = docs.Where(d => query == null || Matches(query, d.Value)).ToList();
        if (body["sort"] is JsonArray sorts)
        {
            foreach (var sort in sorts.Reverse())
            {
                string field = sort is JsonObject o ? o.First().Key : sort.GetValue<string>();
                bool desc = sort is JsonObject so && (so.First().Value is JsonObject opts ? opts["order"]?.ToString() : so.First().Value?.ToString()) == "desc";
                hits = (desc ? hits.OrderByDescending(h => Value(h.Value, field), Comparer<object>.Create(CompareValues))
                             : hits.OrderBy(h => Value(h.Value, field), Comparer<object>.Create(CompareValues))).ToList();
            }
        }
        int from = (int?)body["from"] ?? 0;
        int size = (int?)body["size"] ?? 10;
        var page = new JsonArray(hits.Skip(from).Take(size).Select(h => (JsonNode)new JsonObject
        {
            ["_index"] = index, ["_type"] = "_doc", ["_id"] = h.Key, ["_score"] = 1.0, ["_source"] = h.Value.DeepClone()
        }).ToArray());
        var result = new JsonObject
        {
            ["took"] = 1, ["timed_out"] = false,
            ["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 },
            ["hits"] = new JsonObject { ["total"] = new JsonObject { ["value"] = hits.Count, ["relation"] = "eq" }, ["max_score"] = 1.0, ["hits"] = page }
        };
        if ((body["aggs"] ?? body["aggregations"]) is JsonObject aggs)
        {
            result["aggregations"] = Aggregate(aggs, hits.Select(h => h.Value).ToList());
        }
        return result;
    }

    /// <summary>
    /// The aggregations the code asks for over the documents found: date_histogram (buckets of a calendar interval
    /// over a date field, empty ones included, widened to extended_bounds) with their sub-aggregations, terms and sum.
    /// </summary>
    static JsonObject Aggregate(JsonObject aggs, List<JsonObject> docs)
    {
        var result = new JsonObject();
        foreach (var (name, node) in aggs)
        {
            var def = (JsonObject)node;
            if (def["sum"] is JsonObject sum)
            {
                result[name] = new JsonObject { ["value"] = docs.SelectMany(d => Values(d, sum["field"].ToString())).Sum(v => double.Parse(v.ToString(), CultureInfo.InvariantCulture)) };
            }
            else if (def["date_histogram"] is JsonObject histogram)
            {
                string interval = (histogram["calendar_interval"] ?? histogram["interval"]).ToString().TrimStart('1');
                string format = histogram["format"]?.ToString() ?? "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
                var dated = docs.SelectMany(d => Values(d, histogram["field"].ToString()).Select(v => (Doc: d, Key: Floor(Date(v.ToString()), interval)))).ToList();
                var keys = dated.Select(d => d.Key).ToList();
                foreach (var bound in new[] { histogram["extended_bounds"]?["min"], histogram["extended_bounds"]?["max"] }.Where(b => b != null))
                {
                    keys.Add(Floor(Date(bound.ToString()), interval));
                }
                var buckets = new JsonArray();
                for (DateTime key = keys.Count == 0 ? DateTime.MaxValue : keys.Min(); keys.Count > 0 && key <= keys.Max(); key = Next(key, interval))
                {
                    var inBucket = dated.Where(d => d.Key == key).Select(d => d.Doc).ToList();
                    var bucket = new JsonObject
                    {
                        ["key_as_string"] = key.ToString(format.Replace("'", ""), CultureInfo.InvariantCulture),
                        ["key"] = new DateTimeOffset(key, TimeSpan.Zero).ToUnixTimeMilliseconds(),
                        ["doc_count"] = inBucket.Count
                    };
                    if (def["aggs"] is JsonObject sub)
                    {
                        foreach (var pair in Aggregate(sub, inBucket).ToList())
                        {
                            bucket[pair.Key] = pair.Value.DeepClone();
                        }
                    }
                    buckets.Add(bucket);
                }
                result[name] = new JsonObject { ["buckets"] = buckets };
            }
            else if (def["terms"] is JsonObject terms)
            {
                // Buckets of the field's values, the most frequent first (then by value), at most size (10) of them.
                var buckets = docs.SelectMany(d => Values(d, terms["field"].ToString()).Select(v => v.ToString()).Distinct())
                    .GroupBy(v => v).OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal).Take((int?)terms["size"] ?? 10)
                    .Select(g => (JsonNode)new JsonObject { ["key"] = g.Key, ["doc_count"] = g.Count() });
                result[name] = new JsonObject { ["buckets"] = new JsonArray(buckets.ToArray()) };
            }
            else
            {
                throw new NotSupportedException("aggregation " + name);
            }
        }
        return result;
    }

    static DateTime Date(string text) => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

    static DateTime Floor(DateTime t, string interval) => interval switch
    {
        "minute" or "m" => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, 0),
        "hour" or "h" => new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0),
        "day" or "d" => t.Date,
        "week" or "w" => t.Date.AddDays(-(((int)t.DayOfWeek + 6) % 7)),
        "month" or "M" => new DateTime(t.Year, t.Month, 1),
        "year" or "y" => new DateTime(t.Year, 1, 1),
        _ => throw new NotSupportedException("interval " + interval)
    };

    static DateTime Next(DateTime t, string interval) => interval switch
    {
        "minute" or "m" => t.AddMinutes(1),
        "hour" or "h" => t.AddHours(1),
        "day" or "d" => t.AddDays(1),
        "week" or "w" => t.AddDays(7),
        "month" or "M" => t.AddMonths(1),
        _ => t.AddYears(1)
    };

    static bool Matches(JsonObject query, JsonObject doc)
    {
        foreach (var pair in query)
        {
            var args = pair.Value as JsonObject;
            bool ok = pair.Key switch
            {
                "match_all" => true,
                "query_string" => new QueryString(args["query"].ToString(), doc).Parse(),
                "bool" => Clauses(args["must"]).All(q => Matches(q, doc)) && Clauses(args["filter"]).All(q => Matches(q, doc))
                          && !Clauses(args["must_not"]).Any(q => Matches(q, doc))
                          && (!Clauses(args["should"]).Any() || Clauses(args["should"]).Any(q => Matches(q, doc))),
                "term" or "match" or "match_phrase" => FieldMatches(doc, args.First().Key, Arg(args.First().Value)),
                "terms" => args.First().Value.AsArray().Any(v => FieldMatches(doc, args.First().Key, v.ToString())),
                "range" => InRange(doc, args.First().Key, args.First().Value["gte"]?.ToString(), args.First().Value["lte"]?.ToString()),
                _ => throw new NotSupportedException(pair.Key)
            };
            if (!ok)
            {
                return false;
            }
        }
        return true;
    }

    static string Arg(JsonNode value) => value is JsonObject o ? (o["query"] ?? o["value"]).ToString() : value.ToString();

    static IEnumerable<JsonObject> Clauses(JsonNode node) =>
        node == null ? Enumerable.Empty<JsonObject>() : node is JsonArray a ? a.Cast<JsonObject>() : new[] { (JsonObject)node };

    public static IEnumerable<JsonNode> Values(JsonObject doc, string field)
    {
        if (field == "*" || field == null)
        {
            return doc.Select(p => p.Value).Where(v => v is JsonValue);
        }
        var pair = doc.FirstOrDefault(p => string.Equals(p.Key, field, StringComparison.OrdinalIgnoreCase));
        return pair.Value is JsonArray a ? a : pair.Value == null ? Enumerable.Empty<JsonNode>() : new[] { pair.Value };
    }

    static object Value(JsonObject doc, string field) => Values(doc, field).FirstOrDefault()?.ToString();

    public static bool FieldMatches(JsonObject doc, string field, string text)
    {
        var wanted = Words(text);
        if (text.Contains('*') && wanted.Count == 1)
        {
            var pattern = new System.Text.RegularExpressions.Regex("^" + string.Join(".*", wanted[0].Split('*').Select(System.Text.RegularExpressions.Regex.Escape)) + "$");
            return Values(doc, field).Any(v => Words(v.ToString()).Any(w => pattern.IsMatch(w)));
        }
        return wanted.Count > 0 && Values(doc, field).Any(v =>
        {
            var words = Words(v.ToString());
            return Enumerable.Range(0, words.Count - wanted.Count + 1).Any(i => wanted.Select((w, j) => words[i + j] == w).All(b => b));
        });
    }

    /// <summary>
    /// Whether a value of the field lies in the bounds (both included); a date-only upper bound takes in its whole day.
    /// </summary>
    static bool InRange(JsonObject doc, string field, string low, string high)
    {
        high = high != null && System.Text.RegularExpressions.Regex.IsMatch(high, @"^\d{4}-\d{2}-\d{2}$") ? high + "T23:59:59.9999999" : high;
        return Values(doc, field).Any(v => (low == null || low == "*" || CompareValues(v.ToString(), low) >= 0)
                                  && (high == null || high == "*" || CompareValues(v.ToString(), high) <= 0));
    }

    public static int CompareValues(object a, object b)
    {
        string x = a?.ToString(), y = b?.ToString();
        if (x == null || y == null)
        {
            return x == null ? (y == null ? 0 : -1) : 1;
        }
        if (double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var dx) && double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out var dy))
        {
            return dx.CompareTo(dy);
        }
        if (DateTime.TryParse(x, CultureInfo.InvariantCulture, DateTimeStyles.None, out var tx) && DateTime.TryParse(y, CultureInfo.InvariantCulture, DateTimeStyles.None, out var ty))
        {
            return tx.CompareTo(ty);
        }
        return string.CompareOrdinal(x, y);
    }

    static List<string> Words(string text)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        foreach (char c in text.ToLowerInvariant())
        {
            bool cjk = c >= 0x2E80 && c <= 0x9FFF || c >= 0xF900 && c <= 0xFAFF;
            if (cjk || !(char.IsLetterOrDigit(c) || c == '*' || c == '_'))
            {
                if (word.Length > 0) { words.Add(word.ToString()); word.Clear(); }
                if (cjk) { words.Add(c.ToString()); }
            }
            else
            {
                word.Append(c);
            }
        }
        if (word.Length > 0) { words.Add(word.ToString()); }
        return words;
    }

    /// <summary>
    /// Evaluates a query_string query over one document while reading it: or := and (OR and)*,
    /// and := unary ((AND)? unary)*, unary := (NOT|-|+)? primary, primary := ( or ) | field:value | value.
    /// </summary>
    class QueryString
    {
        private readonly string text;
        private readonly JsonObject doc;
        private int pos;

        public QueryString(string text, JsonObject doc)
        {
            this.text = text;
            this.doc = doc;
        }

        public bool Parse()
        {
            bool result = Or();
            return pos >= text.Length ? result : throw new FormatException("query_string: unexpected " + text.Substring(pos));
        }

        bool Or()
        {
            bool result = And();
            while (Keyword("OR") || Symbol("||"))
            {
                result |= And();
            }
            return result;
        }

        bool And()
        {
            bool result = Unary();
            while (true)
            {
                Skip();
                if (pos >= text.Length || text[pos] == ')' || Peek("OR") || Peek("||"))
                {
                    return result;
                }
                if (!Keyword("AND"))
                {
                    Symbol("&&");
                }
                result &= Unary();
            }
        }

        bool Unary()
        {
            if (Keyword("NOT") || Symbol("-") || Symbol("!"))
            {
                return !Unary();
            }
            Symbol("+");
            return Primary();
        }

        bool Primary()
        {
            Skip();
            if (Symbol("("))
            {
                bool inner = Or();
                Symbol(")");
                return inner;
            }
            string field = "*";
            int start = pos;
            string word = Word();
            Skip();
            if (pos < text.Length && text[pos] == ':' && word.Length > 0)
            {
                pos++;
                field = word;
                Skip();
                start = pos;
            }
            else
            {
                pos = start;
            }
            if (Symbol("[") || Symbol("{"))
            {
                string[] bounds = Until(']', '}').Split(" TO ");
                pos++;
                return InRange(doc, field, bounds[0].Trim().Trim('"'), bounds[^1].Trim().Trim('"'));
            }
            if (Symbol("\""))
            {
                string phrase = Until('"');
                pos++;
                return FieldMatches(doc, field, phrase);
            }
            if (Symbol("("))
            {
                string inner = Until(')');
                pos++;
                return new QueryString(string.Join(" OR ", inner.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => field + ":" + v)), doc).Parse();
            }
            return FieldMatches(doc, field, Word().Replace("\\", ""));
        }

        string Word()
        {
            Skip();
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != ')' && text[pos] != '(' && (text[pos] != ':' || text[pos - 1] == '\\'))
            {
                pos++;
            }
            return text.Substring(start, pos - start);
        }

        string Until(params char[] ends)
        {
            int start = pos;
            while (pos < text.Length && !ends.Contains(text[pos]))
            {
                pos++;
            }
            return text.Substring(start, pos - start);
        }

        void Skip()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
        }

        bool Peek(string word)
        {
            Skip();
            return string.CompareOrdinal(text, pos, word, 0, word.Length) == 0
                && (pos + word.Length >= text.Length || !char.IsLetterOrDigit(text[pos + word.Length]) || !char.IsLetter(word[0]));
        }

        bool Keyword(string word)
        {
            if (Peek(word))
            {
                pos += word.Length;
                return true;
            }
            return false;
        }

        bool Symbol(string symbol)
        {
            Skip();
            if (string.CompareOrdinal(text, pos, symbol, 0, symbol.Length) == 0)
            {
                pos += symbol.Length;
                return true;
            }
            return false;
        }
    }
}
