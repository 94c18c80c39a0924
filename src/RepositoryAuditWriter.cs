/*
 * Writes one row into the AuditLog table for each insert, update or delete a repository reports,
 * on the connection the caller passes in. Each public writer first asks ShouldSkip, then builds
 * the shared fields with CreateBase, adds the record id and a JSON snapshot, and runs the INSERT
 * through Dapper in InsertAuditLog. Any exception, including a failed insert, is caught and passed
 * to Log.Error rather than rethrown into the calling repository operation.
 */
using Dapper;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using track.application.Interfaces;
using track.domain.Entities;
using track.infrastructure.logging.AppLog;
namespace track.infrastructure.data.Repositories;

public sealed class RepositoryAuditWriter : IRepositoryAuditWriter
{
    /// <summary>
    /// Caches per table name, ignoring case, whether the table itself is never audited; the
    /// caller's App is checked again on every call.
    /// </summary>
    private static readonly ConcurrentDictionary<string, bool> SkipTableCache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The whole entity is serialized with Json.NET into NewValues, and OldValues is left as the
    /// DTO holds it.
    /// </summary>
    public void WriteInsert(IDbConnection connection, string tableName, Guid recordId, object entity, IRepositoryAuditContext? auditContext)
    {
        try
        {
            if (ShouldSkip(tableName, auditContext))
            {
                return;
            }

            AuditLogDto auditLog = CreateBase(tableName, "Insert", auditContext);
            auditLog.RecordId = recordId;
            auditLog.NewValues = JsonConvert.SerializeObject(entity);
            InsertAuditLog(connection, auditLog);
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(RepositoryAuditWriter)}.{nameof(WriteInsert)}", ex);
        }
    }

    public void WriteUpdate(IDbConnection connection, string tableName, Guid recordId, Dictionary<string, object[]> differences, IRepositoryAuditContext? auditContext)
    {
        try
        {
            if (ShouldSkip(tableName, auditContext))
            {
                return;
            }

            // An update with a null or empty differences map writes no audit row.
            if (differences == null || differences.Count == 0)
            {
                return;
            }

            AuditLogDto auditLog = CreateBase(tableName, "Update", auditContext);
            auditLog.RecordId = recordId;
            // The whole differences map, keyed by column name with an array of values per column,
            // goes into OldValues, and NewValues is not set for updates.
            auditLog.OldValues = JsonConvert.SerializeObject(differences);
            InsertAuditLog(connection, auditLog);
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(RepositoryAuditWriter)}.{nameof(WriteUpdate)}", ex);
        }
    }

    public void WriteDelete(IDbConnection connection, string tableName, Guid recordId, object oldEntity, IRepositoryAuditContext? auditContext)
    {
        try
        {
            if (ShouldSkip(tableName, auditContext))
            {
                return;
            }

            AuditLogDto auditLog = CreateBase(tableName, "Delete", auditContext);
            auditLog.RecordId = recordId;
            // The row as it stood before deletion is stored in OldValues, and NewValues stays
            // unset.
            auditLog.OldValues = JsonConvert.SerializeObject(oldEntity);
            InsertAuditLog(connection, auditLog);
        }
        catch (Exception ex)
        {
            Log.Error($"{nameof(RepositoryAuditWriter)}.{nameof(WriteDelete)}", ex);
        }
    }

    /// <summary>
    /// Returns true for a null or empty table name, for the excluded tables, and for any call whose
    /// context App is Service in any case. A null context is audited unless the table itself is
    /// skipped.
    /// </summary>
    private static bool ShouldSkip(string tableName, IRepositoryAuditContext? auditContext)
    {
        if (string.IsNullOrEmpty(tableName))
        {
            return true;
        }

        if (!SkipTableCache.TryGetValue(tableName, out bool skip))
        {
            // AuditLog is excluded so the audit insert cannot audit itself. The two workresume
            // tables are excluded too. The name is compared without the brackets GenericRepository
            // puts around it.
            string name = tableName.Trim('[', ']');
            skip = string.Equals(name, "AuditLog", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(name, "workresume", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(name, "workresumeextrahours", StringComparison.OrdinalIgnoreCase);

            // The key is the name as passed, brackets included, so [AuditLog] and AuditLog are
            // cached as two entries with the same answer. If two threads miss at once, both
            // compute the same value and TryAdd keeps the first, so the result does not change.
            SkipTableCache.TryAdd(tableName, skip);
        }

        // The "Service" app is never audited.
        return skip || (auditContext != null && string.Equals(auditContext.App, "Service", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// With a null context the employee id is Guid.Empty and the text fields are empty strings. Id
    /// is a fresh Guid per row, and ActionDate is local time from DateTime.Now.
    /// </summary>
    private static AuditLogDto CreateBase(string tableName, string action, IRepositoryAuditContext? auditContext)
    {
        return new AuditLogDto
        {
            Id = Guid.NewGuid(),
            IdEmployees = auditContext != null ? auditContext.IdEmployees : Guid.Empty,
            IpAddress = auditContext != null ? auditContext.IpAddress : string.Empty,
            App = auditContext != null ? auditContext.App : string.Empty,
            Browser = auditContext != null ? auditContext.BrowserInfo : string.Empty,
            Device = auditContext != null ? auditContext.DeviceInfo : string.Empty,

            TableName = tableName,
            Action = action,
            ActionDate = DateTime.Now
        };
    }

    private static void InsertAuditLog(IDbConnection connection, AuditLogDto auditLog)
    {
        // Dapper binds each @Name to the AuditLogDto property of that name, so each of the
        // seventeen columns needs a matching property. Fields this class never sets, such as
        // OperationType or SearchResults, are sent with whatever values the DTO holds.
        string query = @"
INSERT INTO AuditLog
(id, idEmployees, app, ipAddress, tableName, recordId, action, actionDate, oldValues, newValues, operationType, operationResult, pageName, browser, device, searchCriteria, searchResults)
VALUES
(@Id, @IdEmployees, @App, @IpAddress, @TableName, @RecordId, @Action, @ActionDate, @OldValues, @NewValues, @OperationType, @OperationResult, @PageName, @Browser, @Device, @SearchCriteria, @SearchResults)";
        connection.Execute(query, auditLog);
    }
}
