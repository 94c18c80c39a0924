/*
 * Queues a copy of a write statement for later upload by storing it, with its parameter values
 * written into the SQL text, in the SyncToServer table. EnqueueIfEnabled returns early for
 * disabled calls, missing connection strings and non-write statements. ReplaceParametersWithValues
 * then turns each parameter into a SQL literal through ReplaceParameter and FormatValue, and the
 * result is Base64-encoded from UTF-8 before the insert. Rows are written with state 0 on a new
 * connection to the given connection string, and any failure is logged rather than rethrown.
 */
using Dapper;
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using track.application.Interfaces;
using track.infrastructure.logging.AppLog;

namespace track.infrastructure.data.Repositories;

public sealed class RepositoryCloudSyncWriter : IRepositoryCloudSyncWriter
{
    public void EnqueueIfEnabled(string sql, object parameters, bool sendToCloud, string connectionString)
    {
        try
        {
            if (!sendToCloud)
            {
                return;
            }

            if (string.IsNullOrEmpty(connectionString))
            {
                return;
            }

            // Only statements holding the word INSERT, UPDATE or DELETE, in any case, are queued.
            // Plain reads return here.
            if (!ContainsDml(sql))
            {
                return;
            }

            Thread.Sleep(100);

            string resolvedSql = ReplaceParametersWithValues(sql, parameters);
            // If a parameter reference still follows an opening parenthesis after substitution,
            // the statement is dropped rather than queued half-resolved. One way this happens is a
            // name whose case differs from the property, because the regex match is
            // case-sensitive.
            if (resolvedSql.Contains("(@"))
            {
                return;
            }

            string encoded = Base64Encode(resolvedSql);

            // Dapper opens this closed connection for the Execute and closes it after, and the
            // using disposes it either way.
            using var connection = new System.Data.SqlClient.SqlConnection(connectionString);

            string insert = @"
SET DATEFORMAT ymd;
INSERT INTO [SyncToServer] ([oid],[query],[crt_at],[upl_at],[state])
VALUES (@Oid, @Query, @CreatedAt, @UpdatedAt, 0)";

            // Both timestamps come from separate DateTime.Now calls in local time. They are
            // written as text in year-month-day order to match SET DATEFORMAT ymd.
            connection.Execute(insert, new
            {
                Oid = Guid.NewGuid(),
                Query = encoded,
                CreatedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                UpdatedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
            });
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(RepositoryCloudSyncWriter)}.{nameof(EnqueueIfEnabled)}", ex);
        }
    }

    private static bool ContainsDml(string? sql)
    {
        if (string.IsNullOrEmpty(sql))
        {
            return false;
        }

        string upper = sql.ToUpperInvariant();
        // Whole words only, so a column such as "updatedAt" in a SELECT is not taken for DML.
        return Regex.IsMatch(upper, @"\b(INSERT|UPDATE|DELETE)\b");
    }

    /// <summary>
    /// A null parameter object leaves the SQL unchanged. On an exception, the text substituted so
    /// far is returned, and the caller's (@ check may then reject it.
    /// </summary>
    private static string ReplaceParametersWithValues(string query, object parameters)
    {
        try
        {
            if (parameters == null)
            {
                return query;
            }

            // Dapper's DynamicParameters hold their values by name, not as properties.
            if (parameters is DynamicParameters dynamicParameters)
            {
                foreach (string name in dynamicParameters.ParameterNames)
                {
                    query = ReplaceParameter(query, name, dynamicParameters.Get<object>(name));
                }

                return query;
            }

            // Anonymous or entity parameter objects supply one value per public instance property.
            // Indexers are skipped because GetValue without index arguments would throw on them.
            PropertyInfo[] properties = parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo prop in properties)
            {
                if (prop.GetIndexParameters().Length != 0)
                {
                    continue;
                }

                query = ReplaceParameter(query, prop.Name, prop.GetValue(parameters));
            }
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(RepositoryCloudSyncWriter)}.{nameof(ReplaceParametersWithValues)}", ex);
        }

        return query;
    }

    private static string ReplaceParameter(string query, string name, object? value)
    {
        string formatted = FormatValue(value);
        // \B before @ requires the start of the text or a non-word character before it, and \b
        // after the name stops a prefix match. For name Id, the text (@Id, @IdEmployees) has only
        // @Id replaced.
        string pattern = @"\B@" + name + @"\b";
        // The value is returned by an evaluator, so a "$" in it is copied literally rather
        // than read as a group reference.
        return Regex.Replace(query, pattern, _ => formatted);
    }

    /// <summary>
    /// Turns a value into a T-SQL literal: null as NULL, DateTime quoted as yyyy-MM-dd
    /// HH:mm:ss.fff, and enums as their Int32 number. Strings and Guids are quoted with each '
    /// doubled, so it's becomes 'it''s', bools become 1 or 0, and anything else goes through the
    /// invariant culture, so 1.5m prints 1.5, not 1,5.
    /// </summary>
    private static string FormatValue(object? value)
    {
        if (value == null)
        {
            return "NULL";
        }

        if (value is DateTime dateTime)
        {
            return "'" + dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
        }

        // This is checked before the fallback so an enum is written as its number rather than its
        // member name.
        if (value.GetType().IsEnum)
        {
            return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
        }

        if (value is string || value is Guid)
        {
            return $"'{value.ToString().Replace("'", "''")}'";
        }

        if (value is bool boolValue)
        {
            return boolValue ? "1" : "0";
        }

        return Convert.ToString(value, CultureInfo.InvariantCulture)!;
    }

    private static string Base64Encode(string plainText)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText ?? string.Empty));
    }
}
