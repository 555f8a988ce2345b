// Stand-in for the Elasticsearch server: the SQL queries the code sends to _sql, SELECT count(*) or SUM(field) FROM
// an index WHERE comparisons (=, <>, <, >, <=, >=, BETWEEN) joined by AND, OR, NOT and parentheses. Equality on text
// matches its words as a term query does; the other comparisons compare numbers, dates or text.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

static class Sql
{
    public static JsonObject Run(string sql, Func<string, IEnumerable<JsonObject>> documents)
    {
        var match = Regex.Match(sql.Trim(), @"^SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (!match.Success)
        {
            throw new FormatException("sql: " + sql);
        }
        string select = match.Groups[1].Value.Trim();
        var tokens = Regex.Matches(match.Groups[3].Value, @"'[^']*'|<=|>=|<>|!=|[=<>()]|[^\s=<>()']+").Select(m => m.Value).ToList();
        var docs = documents(match.Groups[2].Value).Where(d => tokens.Count == 0 || new Condition(tokens, d).Parse()).ToList();
        var sum = Regex.Match(select, @"^SUM\s*\(\s*(\w+)\s*\)$", RegexOptions.IgnoreCase);
        JsonNode value = sum.Success
            ? docs.SelectMany(d => Search.Values(d, sum.Groups[1].Value)).Sum(v => double.Parse(v.ToString(), CultureInfo.InvariantCulture))
            : Regex.IsMatch(select, @"^count\s*\(\s*\*\s*\)$", RegexOptions.IgnoreCase) ? docs.Count : throw new NotSupportedException("sql select " + select);
        return new JsonObject
        {
            ["columns"] = new JsonArray(new JsonObject { ["name"] = select, ["type"] = sum.Success ? "double" : "long" }),
            ["rows"] = new JsonArray(new JsonArray(value))
        };
    }

    /// <summary>
    /// Evaluates the WHERE condition over one document: or := and (OR and)*, and := not (AND not)*,
    /// not := NOT not | ( or ) | field op value | field BETWEEN value AND value.
    /// </summary>
    class Condition
    {
        private readonly List<string> tokens;
        private readonly JsonObject doc;
        private int pos;

        public Condition(List<string> tokens, JsonObject doc)
        {
            this.tokens = tokens;
            this.doc = doc;
        }

        public bool Parse() => Or();

        bool Or()
        {
            bool result = And();
            while (Take("OR"))
            {
                result |= And();
            }
            return result;
        }

        bool And()
        {
            bool result = Not();
            while (Take("AND"))
            {
                result &= Not();
            }
            return result;
        }

        bool Not()
        {
            if (Take("NOT"))
            {
                return !Not();
            }
            if (Take("("))
            {
                bool inner = Or();
                Take(")");
                return inner;
            }
            string field = tokens[pos++], op = tokens[pos++].ToUpperInvariant();
            if (op == "BETWEEN")
            {
                string low = Value();
                Take("AND");
                string high = Value();
                return Search.Values(doc, field).Any(v => Search.CompareValues(v.ToString(), low) >= 0 && Search.CompareValues(v.ToString(), high) <= 0);
            }
            string value = Value();
            if (op == "=")
            {
                return Search.Values(doc, field).Any(v => Search.CompareValues(v.ToString(), value) == 0) || Search.FieldMatches(doc, field, value);
            }
            return Search.Values(doc, field).Any(v =>
            {
                int c = Search.CompareValues(v.ToString(), value);
                return op switch { "<" => c < 0, ">" => c > 0, "<=" => c <= 0, ">=" => c >= 0, "<>" or "!=" => c != 0, _ => throw new NotSupportedException("sql " + op) };
            });
        }

        string Value() => tokens[pos++].Trim('\'');

        bool Take(string token)
        {
            if (pos < tokens.Count && string.Equals(tokens[pos], token, StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                return true;
            }
            return false;
        }
    }
}
