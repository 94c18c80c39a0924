// A stand-in for Microsoft SQL Server (a test/dev replacement, not the real server).
// The one in-memory SQLite database behind every connection of a server: runs scripts and
// batches statement by statement under a lock and buffers each statement's outcome.
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class SqlEngine : IDisposable
    {
        private static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd" };

        private readonly object gate = new object();
        private readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
        private Dictionary<string, Dictionary<string, string>> schema = new Dictionary<string, Dictionary<string, string>>();

        public SqlEngine()
        {
            connection.Open();
            connection.CreateFunction("tsql_right", (object text, long count) =>
                Text(text) is string s ? s.Substring(Math.Max(0, s.Length - (int)Math.Max(0, count))) : null);
            connection.CreateFunction("tsql_datetime", (object value) => ParseDateTime(Text(value)) is DateTime d ? FormatDateTime(d) : null);
            connection.CreateFunction("DATEPART", (string part, object value) => DatePart(part, value));

            // The schema's text columns compare as SQL_Latin1_General_CP1_CI_AS does (case-insensitive, accent-sensitive,
            // Ó beside O), its uniqueidentifier columns in SqlGuid's order (last bytes first) and equal in any letter case.
            connection.CreateCollation("TSQL", (a, b) => CultureInfo.InvariantCulture.CompareInfo.Compare(a, b, CompareOptions.IgnoreCase));
            connection.CreateCollation("GUID", (a, b) => Guid.TryParse(a, out Guid x) && Guid.TryParse(b, out Guid y)
                ? new SqlGuid(x).CompareTo(new SqlGuid(y)) : string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
        }

        public static DateTime? ParseDateTime(string text)
        {
            return DateTime.TryParseExact(text?.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : null;
        }

        public static string FormatDateTime(DateTime value)
        {
            return value.ToString(value.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        // Runs a T-SQL script (named in errors): batches separated by GO lines; the first failing statement throws.
        public void RunScript(string script, string name)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                StatementResult failed = Execute(batch, null).Find(r => r.Error != null);
                if (failed != null)
                {
                    throw new InvalidOperationException($"{name}: {failed.Error}");
                }
            }
        }

        // Runs a batch statement by statement; parameters (names with '@', matched without regard to case) may be null.
        // The first failing statement ends the batch with a result that carries SQLite's message.
        public List<StatementResult> Execute(string sql, IDictionary<string, object> parameters)
        {
            var results = new List<StatementResult>();
            lock (gate)
            {
                try
                {
                    foreach (string statement in TsqlRewriter.Rewrite(sql, schema))
                    {
                        results.Add(Run(statement, parameters));
                        if (Regex.IsMatch(statement, @"^(CREATE|ALTER|DROP)\b", RegexOptions.IgnoreCase))
                        {
                            LoadSchema();
                        }
                    }
                }
                catch (Exception e)
                {
                    results.Add(new StatementResult { Error = e.Message });
                }
            }

            return results;
        }

        public void Dispose()
        {
            lock (gate)
            {
                connection.Dispose();
            }
        }

        private StatementResult Run(string statement, IDictionary<string, object> parameters)
        {
            using SqliteCommand command = Command(statement, parameters);
            using SqliteDataReader reader = command.ExecuteReader();
            var result = new StatementResult
            {
                IsQuery = reader.FieldCount > 0,
                Command = Regex.Match(statement, @"^\w+").Value.ToUpperInvariant() switch
                {
                    "SELECT" or "WITH" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0,
                },
            };
            for (int i = 0; i < reader.FieldCount; i++)
            {
                result.Names.Add(reader.GetName(i));
                result.DeclaredTypes.Add(DeclaredType(reader, i));
            }

            // SQLite types a UNION's column from its first SELECT only; where that is an expression such as '',
            // the column takes the declared type that a later SELECT gives it, as SQL Server's type precedence does.
            foreach (string branch in result.DeclaredTypes.Contains(null) ? TsqlRewriter.UnionBranches(statement).Skip(1) : [])
            {
                using SqliteCommand branchCommand = Command($"SELECT * FROM ({branch}) LIMIT 0", parameters);
                using SqliteDataReader branchReader = branchCommand.ExecuteReader();
                for (int i = 0; i < result.DeclaredTypes.Count; i++)
                {
                    result.DeclaredTypes[i] ??= DeclaredType(branchReader, i);
                }
            }

            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                result.Rows.Add(Array.ConvertAll(row, v => v is DBNull ? null : v));
            }

            result.Affected = result.IsQuery ? result.Rows.Count : Math.Max(0, reader.RecordsAffected);
            return result;
        }

        private SqliteCommand Command(string statement, IDictionary<string, object> parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = statement;
            foreach (Match name in Regex.Matches(statement, @"@\w+"))
            {
                if (parameters != null && !command.Parameters.Contains(name.Value) && parameters.TryGetValue(name.Value, out object value))
                {
                    command.Parameters.AddWithValue(name.Value, value ?? DBNull.Value);
                }
            }

            return command;
        }

        // The column's declared type (lower case, without "(...)"), or null for an expression column.
        private static string DeclaredType(SqliteDataReader reader, int i)
        {
            string type = reader.GetDataTypeName(i).ToLowerInvariant();
            return type is "integer" or "real" or "text" or "blob" ? null : type;
        }

        private void LoadSchema()
        {
            var tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = "SELECT m.name, p.name, p.type FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table'";
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                if (!tables.TryGetValue(reader.GetString(0), out Dictionary<string, string> columns))
                {
                    tables[reader.GetString(0)] = columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }

                columns[reader.GetString(1)] = reader.GetString(2).Split('(')[0].Trim().ToLowerInvariant();
            }

            schema = tables;
        }

        private static string Text(object value)
        {
            return value is null or DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static long? DatePart(string part, object value)
        {
            string format = part.ToUpperInvariant() switch
            {
                "YEAR" or "YY" or "YYYY" => "yyyy", "MONTH" or "MM" or "M" => "%M", "DAY" or "DD" or "D" => "%d",
                "HOUR" or "HH" => "%H", "MINUTE" or "MI" or "N" => "%m", "SECOND" or "SS" or "S" => "%s", _ => null,
            };
            return format != null && ParseDateTime(Text(value)) is DateTime d ? long.Parse(d.ToString(format, CultureInfo.InvariantCulture)) : null;
        }
    }
}
