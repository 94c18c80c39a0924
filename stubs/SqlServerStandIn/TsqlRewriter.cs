// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// Turns the T-SQL forms that the library and the schema scripts use into SQLite SQL: a focused
// set of regexes and bracket matching, not a SQL parser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class TsqlRewriter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private static readonly string[] StringFunctions = { "RIGHT", "LEFT", "LTRIM", "RTRIM", "SUBSTRING", "UPPER", "LOWER", "REPLACE" };

        private static readonly Regex Union = new Regex(@"\G\bUNION(\s+ALL)?\b", Options);

        private static readonly string[] NumericTypes = { "bit", "int", "bigint", "smallint", "tinyint", "float", "real", "decimal", "numeric", "money" };

        // The SQLite statements for a T-SQL batch. schema: table -> column -> declared type (lower case, without "(...)"),
        // both keys case-insensitive.
        public static List<string> Rewrite(string sql, Dictionary<string, Dictionary<string, string>> schema)
        {
            sql = Regex.Replace(StripComments(sql), @"\bSET\s+DATEFORMAT\s+\w+\s*;?", ";", Options);
            if (Regex.IsMatch(sql, @"\bCREATE\s+TABLE\b", Options))
            {
                sql = Regex.Replace(Regex.Replace(sql, @"\bCOLLATE\s+\w+", "", Options), @"(?<![\[\w])(n?varchar|n?char|n?text|uniqueidentifier)(?![\]\w])(\s*\(\s*(\d+|max)\s*\))?",
                    m => m.Groups[1].Value + (m.Groups[3].Value.ToLowerInvariant() == "max" ? "" : m.Groups[2].Value)
                    + (m.Groups[1].Value.ToLowerInvariant() == "uniqueidentifier" ? " COLLATE GUID" : " COLLATE TSQL"), Options);
            }

            sql = OuterApply(sql);
            string original = sql;
            sql = Calls(sql, "ISNULL", inner => IsNull(inner, original, schema));
            sql = Top(sql);
            sql = Concatenation(sql);
            sql = Calls(sql, "CAST|CONVERT", CastOrConvert);
            sql = Regex.Replace(sql, @"\bDATEPART\s*\(\s*(\w+)\s*,|\b(YEAR|MONTH|DAY)\s*\(", "DATEPART('$1$2',", Options);
            sql = Regex.Replace(sql, @"\bRIGHT\s*\(", "tsql_right(", Options);
            sql = Regex.Replace(sql, @"(=|<>|!=)\s*'(true|false)'", m => m.Groups[1].Value + (m.Groups[2].Value.ToLowerInvariant() == "true" ? " 1" : " 0"), Options);
            sql = Regex.Replace(sql, @"\bUPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(\[?\w+\]?)\s+(?:AS\s+)?\1\b\s*(WHERE\b[^;]*)?", m =>
            {
                string alias = @"\b" + Regex.Escape(m.Groups[1].Value) + @"\.";
                return "UPDATE " + m.Groups[3].Value + " SET " + Regex.Replace(m.Groups[2].Value + " " + m.Groups[4].Value, alias, "", Options);
            }, Options);
            return Split(sql, ';').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        // The SELECTs that UNION [ALL] joins outside brackets and literals, the last without the ORDER BY of the whole.
        public static List<string> UnionBranches(string sql)
        {
            var branches = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < sql.Length; i = Skip(sql, i))
            {
                depth += sql[i] == '(' ? 1 : sql[i] == ')' ? -1 : 0;
                Match union = depth == 0 ? Union.Match(sql, i) : Match.Empty;
                if (union.Success)
                {
                    branches.Add(sql.Substring(start, i - start));
                    start = i + union.Length;
                }
            }

            branches.Add(Regex.Replace(sql.Substring(start), @"\bORDER\s+BY\b[^()']*$", "", Options));
            return branches;
        }

        private static string StripComments(string sql)
        {
            var result = new StringBuilder(sql.Length);
            for (int i = 0, next; i < sql.Length; i = next)
            {
                bool line = string.CompareOrdinal(sql, i, "--", 0, 2) == 0, block = string.CompareOrdinal(sql, i, "/*", 0, 2) == 0;
                int end = line ? sql.IndexOf('\n', i) : block ? sql.IndexOf("*/", i + 2, StringComparison.Ordinal) : -1;
                next = line || block ? (end < 0 ? sql.Length : end + (block ? 2 : 0)) : Skip(sql, i);
                result.Append(line || block ? " " : sql.Substring(i, next - i));
            }

            return result.ToString();
        }

        // OUTER APPLY (SELECT TOP 1 cols FROM T a WHERE ...) x  ->  LEFT JOIN T AS x ON x.rowid = (SELECT a.rowid FROM T a WHERE ... LIMIT 1)
        private static string OuterApply(string sql)
        {
            for (Match apply; (apply = Regex.Match(sql, @"\bOUTER\s+APPLY\s*\(", Options)).Success;)
            {
                int open = apply.Index + apply.Length - 1, close = Scan(sql, open + 1, false);
                Match alias = Regex.Match(sql.Substring(close + 1), @"^\s*(?:AS\s+)?(\w+)", Options);
                Match inner = Regex.Match(sql.Substring(open + 1, close - open - 1),
                    @"^\s*SELECT\s+TOP\s*\(?\s*1\s*\)?\s*.*?\bFROM\s+(\[?\w+\]?)(?:\s+(?:AS\s+)?(?!(?:WHERE|ORDER|GROUP|INNER|LEFT|JOIN)\b)(\w+))?(.*)$", Options);
                if (!alias.Success || !inner.Success)
                {
                    break;
                }

                string table = inner.Groups[1].Value, innerAlias = inner.Groups[2].Success ? inner.Groups[2].Value : table, outer = alias.Groups[1].Value;
                sql = sql.Substring(0, apply.Index) + $"LEFT JOIN {table} AS {outer} ON {outer}.rowid = (SELECT {innerAlias}.rowid FROM {table} {innerAlias}"
                    + inner.Groups[3].Value + " LIMIT 1)" + sql.Substring(close + 1 + alias.Length);
            }

            return sql;
        }

        // ISNULL(a, b) -> COALESCE(a, b). SQL Server types the result as a, so when a is a column (or a
        // subquery selecting one) of a datetime or numeric type, '' becomes 1900-01-01 or 0 as it would there.
        private static string IsNull(string inner, string sql, Dictionary<string, Dictionary<string, string>> schema)
        {
            List<string> args = Split(inner, ',');
            Match column = Regex.Match(args[0], @"^\s*\(?\s*(?:SELECT\s+(?:TOP\s*\(?\s*\d+\s*\)?\s*)?)?(?:\[?(\w+)\]?\.)?\[?(\w+)\]?\s*(?:$|\bFROM\b)", Options);
            if (args.Count == 2 && args[1].Trim() == "''" && column.Success)
            {
                string alias = column.Groups[1].Value, pattern = @"\b(?:FROM|JOIN)\s+\[?(\w+)\]?\s+(?:AS\s+)?" + Regex.Escape(alias) + @"\b";
                Match found = Regex.Match(args[0], pattern, Options);
                found = found.Success ? found : Regex.Match(sql, pattern, Options);
                string table = alias.Length == 0 ? null : found.Success ? found.Groups[1].Value : alias;
                string type = schema.Where(t => table == null || t.Key.Equals(table, StringComparison.OrdinalIgnoreCase))
                    .Select(t => t.Value.GetValueOrDefault(column.Groups[2].Value)).FirstOrDefault(t => t != null) ?? "";
                args[1] = type.Contains("date") ? " '1900-01-01 00:00:00'" : NumericTypes.Contains(type) ? " 0" : args[1];
            }

            return "COALESCE(" + string.Join(",", args) + ")";
        }

        // CAST(x AS DATE) -> date(x); CAST(x AS DATETIME) -> tsql_datetime(x); CONVERT(varchar(n), x[, style]) -> substr(x, 1, n).
        private static string CastOrConvert(string inner)
        {
            Match cast = Regex.Match(inner, @"^(.*)\s+AS\s+(DATE|DATETIME)\s*$", Options);
            List<string> args = Split(inner, ',');
            Match type = Regex.Match(args[0], @"^\s*N?(?:VAR)?CHAR\s*\(\s*(\d+)\s*\)\s*$", Options);
            return cast.Success ? (cast.Groups[2].Value.Length == 4 ? "date(" : "tsql_datetime(") + cast.Groups[1].Value + ")"
                : args.Count >= 2 && type.Success ? $"substr(CAST({args[1].Trim()} AS TEXT), 1, {type.Groups[1].Value})" : null;
        }

        // Replaces each call of the named functions, last first, by what rewrite makes of its argument text (null: unchanged).
        private static string Calls(string sql, string names, Func<string, string> rewrite)
        {
            foreach (Match m in Regex.Matches(sql, @"\b(" + names + @")\s*\(", Options).Reverse())
            {
                int start = m.Index + m.Length, close = Scan(sql, start, false);
                string replacement = rewrite(sql.Substring(start, close - start));
                sql = replacement == null ? sql : sql.Substring(0, m.Index) + replacement + sql.Substring(Math.Min(close + 1, sql.Length));
            }

            return sql;
        }

        // SELECT TOP n / TOP(n) ... -> SELECT ... LIMIT n, at the end of that SELECT (statement or subquery).
        private static string Top(string sql)
        {
            for (Match top; (top = Regex.Match(sql, @"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))\s*", Options)).Success;)
            {
                int start = top.Index + top.Length, end = Scan(sql, start, true);
                sql = sql.Substring(0, top.Index) + "SELECT" + top.Groups[1].Value + " " + sql.Substring(start, end - start).TrimEnd()
                    + " LIMIT " + top.Groups[2].Value + top.Groups[3].Value + sql.Substring(end);
            }

            return sql;
        }

        // a + b -> a || b where an operand is a string literal, or the right one is a call that yields a string.
        private static string Concatenation(string sql)
        {
            var result = new StringBuilder(sql.Length);
            for (int i = 0, next; i < sql.Length; i = next)
            {
                next = Skip(sql, i);
                Match after = Regex.Match(sql[i] == '+' ? sql.Substring(i + 1) : "", @"^\s*(N?'|(\w+)\s*\()");
                bool concat = sql[i] == '+' && (Regex.IsMatch(sql.Substring(0, i), @"'\s*$") || after.Value.EndsWith('\'')
                    || (after.Groups[2].Success && IsStringCall(after.Groups[2].Value.ToUpperInvariant(), sql, i + after.Length)));
                result.Append(concat ? "||" : sql.Substring(i, next - i));
            }

            return result.ToString();
        }

        private static bool IsStringCall(string function, string sql, int open)
        {
            string inner = sql.Substring(open + 1, Scan(sql, open + 1, false) - open - 1);
            return StringFunctions.Contains(function) || Regex.IsMatch(inner,
                function == "CAST" ? @"\bAS\s+N?(VAR)?CHAR\b[^,]*$" : function == "CONVERT" ? @"^\s*N?(VAR)?CHAR\b" : "(?!)", Options);
        }

        // The parts of text between separators at bracket depth 0 outside literals.
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < text.Length; i = Skip(text, i))
            {
                depth += text[i] == '(' ? 1 : text[i] == ')' ? -1 : 0;
                if (text[i] == separator && depth == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(text.Substring(start));
            return parts;
        }

        // From start, the index of the ')' that closes the enclosing bracket, or (if stopAtSemicolon) of a ';' at depth 0, or the end.
        private static int Scan(string sql, int start, bool stopAtSemicolon)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i = Skip(sql, i))
            {
                depth += sql[i] == '(' ? 1 : sql[i] == ')' ? -1 : 0;
                if (depth < 0 || (sql[i] == ';' && depth == 0 && stopAtSemicolon))
                {
                    return i;
                }
            }

            return sql.Length;
        }

        // The index just past the string literal or bracketed name that starts at i, else i + 1.
        private static int Skip(string sql, int i)
        {
            char end = sql[i] == '\'' ? '\'' : sql[i] == '[' ? ']' : '\0';
            int j = end == '\0' ? i : sql.IndexOf(end, i + 1);
            while (j > i && j + 1 < sql.Length && sql[j + 1] == end)
            {
                j = sql.IndexOf(end, j + 2);
            }

            return j < 0 ? sql.Length : j + 1;
        }
    }
}
