/*
 * Maps entity types to SQL Server tables by convention and runs query, filter, insert, update and
 * delete commands through Dapper, creating a new SqlConnection for each call. Table names come
 * from an attribute named TableNameAttribute. Keys come from a Key attribute, an exact Id
 * property, or an Id-plus-type-name property. A public DeletedAt property makes reads skip
 * soft-deleted rows and makes deletes stamp deletedAt instead of removing rows. Write methods
 * execute their SQL, pass it to the cloud sync writer, and on success hand the change to the audit
 * writer with this instance as the audit context. Public methods log exceptions and return empty,
 * default, zero or false results instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Dapper;
using Newtonsoft.Json;
using track.application.Enums;
using track.application.Interfaces;
using track.application.Models;
using track.infrastructure.logging;
using track.domain;
using track.domain.Entities;


namespace track.infrastructure.data.Repositories
{
    /// <summary>
    /// Lightweight generic repository based on conventions.
    /// - Table name: taken from the entity's TableName attribute
    /// - Key property: the property marked with Key, "Id", or "Id" + type name (without a "Dto" suffix, optionally followed by "s")
    /// </summary>
    public class GenericRepository : IRepositoryAuditContext
    {
        /// <summary>
        /// In seconds, so ten minutes; passed as commandTimeout on the Dapper calls that set one.
        /// </summary>
        private const int DefaultCommandTimeoutSeconds = 600;
        /// <summary>
        /// Total tries including the first, used by GetByFilters and QueryMultipleObjects for SQL
        /// Server error 1205 (deadlock victim). With the 150 ms base the waits grow linearly: 150
        /// ms after the first deadlock, 300 ms after the second, and a third deadlock is not
        /// retried.
        /// </summary>
        private const int DeadlockRetryAttempts = 3;
        private const int DeadlockRetryBaseDelayMs = 150;
        /// <summary>
        /// Keeps the UpdatedAt PropertyInfo for each type, storing null for types without one, so
        /// the reflection lookup runs once per type.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo> UpdatedAtPropertyCache = new ConcurrentDictionary<Type, PropertyInfo>();
        /// <summary>
        /// Readable public instance properties per type, used only for diffing in
        /// GetDifferencesOptimized; unlike GetProperties this list does not drop NotMapped
        /// properties.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> PropertiesCache = new ConcurrentDictionary<Type, PropertyInfo[]>();

        private readonly string connectionString;
        private readonly IRepositoryAuditWriter auditWriter;
        private readonly IRepositoryCloudSyncWriter cloudSyncWriter;

        /// <summary>
        /// Mutable instance state read at every write. SendToCloud is passed to the cloud sync
        /// writer on each command. The identity fields below are copied into audit entries by
        /// UpdateDeleteCustom, or handed to the audit writer through this instance, so set them
        /// before calling the write methods.
        /// </summary>
        public bool SendToCloud { get; set; } = false;
        public Guid IdEmployees { get; set; } = AppIdentifiers.idEmployee;
        public string IpAddress { get; set; } = string.Empty;
        public string App { get; set; } = string.Empty;
        public string BrowserInfo { get; set; } = string.Empty;
        public string DeviceInfo { get; set; } = string.Empty;


        /// <summary>
        /// Creates a new GenericRepository instance using the provided database connection string.
        /// </summary>
        /// <param name="connectionString">The SQL Server connection string.</param>
        /// <param name="auditWriter">The audit writer abstraction for recording data changes.</param>
        /// <param name="cloudSyncWriter">The cloud sync writer abstraction for outbox queuing.</param>
        public GenericRepository(
            string connectionString,
            IRepositoryAuditWriter auditWriter,
            IRepositoryCloudSyncWriter cloudSyncWriter)
        {
            // Either writer may be null; every use goes through the null-conditional operator, so
            // a null writer just skips cloud queueing or auditing.
            this.connectionString = connectionString;
            this.auditWriter = auditWriter;
            this.cloudSyncWriter = cloudSyncWriter;
        }

        /// <summary>
        /// Creates and returns a new SQL Server database connection.
        /// </summary>
        /// <returns>An IDbConnection configured with the repository's connection string.</returns>
        private IDbConnection CreateConnection()
        {
            // Returned unopened; Dapper opens and closes it around each command, and the callers'
            // using blocks dispose it.
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Executes the specified query and maps the results to the specified type.
        /// </summary>
        public IEnumerable<T> QueryCustom<T>(string sql, object parameters = null) where T : class
        {
            // Runs caller-supplied SQL and maps rows to T. An empty connection string and any
            // exception both give an empty sequence, so callers cannot tell a failure from no
            // rows; failures are logged with the SQL text.
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return Enumerable.Empty<T>();

                using var connection = CreateConnection();
                return connection.Query<T>(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds);
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.QueryCustom: {sql}", ex);
                return Enumerable.Empty<T>();
            }
        }

        public T QueryScalar<T>(string sql, object parameters = null)
        {
            // QuerySingleOrDefault returns default for no rows and throws for more than one; the
            // catch turns that exception into default too, so a query returning two rows looks the
            // same as one returning none.
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return default;

                using var connection = CreateConnection();
                return connection.QuerySingleOrDefault<T>(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds);
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.QueryScalar: {sql}", ex);
                return default;
            }
        }

        /// <summary>
        /// Retrieves all records from the database table that corresponds to the specified type.
        /// </summary>
        public IEnumerable<T> GetAll<T>(params CrudOrderBy[] orderBy) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return Enumerable.Empty<T>();

                using var connection = CreateConnection();
                // A type without a usable TableNameAttribute gives null here, and the method
                // returns no rows instead of throwing.
                var tableName = GetTableName<T>();

                if (string.IsNullOrEmpty(tableName))
                    return Enumerable.Empty<T>();

                // Applies only when T has a public property named exactly DeletedAt; the SQL then
                // tests the column deletedAt. Example: a type named in its attribute as Employees,
                // with DeletedAt and an ascending Name order, gives SELECT * FROM [Employees]
                // WHERE deletedAt IS NULL ORDER BY Name ASC.
                var whereClause = HasProperty<T>("DeletedAt") ? " WHERE deletedAt IS NULL" : string.Empty;
                var orderByClause = BuildOrderByClause<T>(orderBy);

                return connection.Query<T>($"SELECT * FROM {tableName}{whereClause}{orderByClause}", commandTimeout: DefaultCommandTimeoutSeconds);
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("GenericRepository.GetAll", ex);
                return Enumerable.Empty<T>();
            }
        }

        public T Get<T>(object id) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return null;

                using var connection = CreateConnection();

                var tableName = GetTableName<T>();
                // Key lookup tries a Key attribute, then an exact Id property, then Id plus the
                // type name; if none is found the method returns null.
                var keyProperty = GetKeyProperty<T>();

                if (string.IsNullOrEmpty(tableName) || keyProperty == null)
                    return default;

                // Soft-deleted rows are invisible, so Get on a soft-deleted id returns null.
                // Update and Delete take their before-images from this method, so they also see
                // null for such rows.
                var deletedAtFilter = HasProperty<T>("DeletedAt") ? "deletedAt IS NULL AND " : "";
                var sql = $"SELECT * FROM {tableName} WHERE {deletedAtFilter}{keyProperty.Name} = @Id";

                // The id is bound as given, so its runtime type must suit the key column; if
                // several rows match, the first is returned.
                return connection.QueryFirstOrDefault<T>(sql, new { Id = id }, commandTimeout: DefaultCommandTimeoutSeconds);
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.GetInternal: {id}", ex);
                return default;
            }
        }

        /// <summary>
        /// Retrieves all records from the database table where the specified column matches the given value.
        /// This method is a wrapper around GetByFilter to support generic column inspection.
        /// </summary>
        public List<T> GetByColumn<T>(object value, string columnName, params CrudOrderBy[] orderBy) where T : class
        {
            // Wraps the value in a single Equal filter, so it gets the same column check,
            // soft-delete filter, ordering and deadlock retry as GetByFilters.
            return GetByFilter<T>(CrudFilter.Equal(columnName, value), orderBy);
        }

        /// <summary>
        /// Retrieves all records from the database table where all specified column-value pairs match.
        /// This method is a wrapper around GetByFilters to support generic column inspection.
        /// </summary>
        public List<T> GetByColumns<T>(Dictionary<string, object> conditions, params CrudOrderBy[] orderBy) where T : class
        {
            // A null or empty dictionary returns no rows rather than the whole table.
            if (conditions == null || !conditions.Any())
            {
                return new List<T>();
            }

            // Each pair becomes an Equal filter, and GetByFilters joins them with AND.
            var filters = conditions.Select(kvp => 
                CrudFilter.Equal(kvp.Key, kvp.Value));

            return GetByFilters<T>(filters, orderBy);
        }

        /// <summary>
        /// Validates that a column name exists as a database column on the entity type.
        /// Checks for public property match (handling PascalCase ↔ camelCase conversion).
        /// </summary>
        /// <typeparam name="T">The entity type to check against.</typeparam>
        /// <param name="columnName">The column name to validate (e.g., "idEmployees", "idPackage").</param>
        /// <returns>True if the column exists as a property on the type; false otherwise.</returns>
        private static bool ValidateColumnExists<T>(string columnName) where T : class
        {
            // Only checks that T has a public instance property with this name, ignoring case. The
            // SQL later uses columnName exactly as passed, not the property's own spelling.
            // Example: idEmployees matches a property IdEmployees, while idEmployee does not.
            if (string.IsNullOrWhiteSpace(columnName))
                return false;

            var type = typeof(T);
            
            // Check for case-insensitive property match (handles PascalCase <-> camelCase)
            var property = type.GetProperty(columnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null;
        }

        /// <summary>
        /// Builds a flexible query to retrieve records based on any filter condition.
        /// Supports operators: Equal, Like, In, Between, GreaterThan, LessThan, GreaterThanOrEqual,
        /// LessThanOrEqual, IsNull, IsNotNull.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="filter">The filter condition to apply.</param>
        /// <returns>List of matching entities.</returns>
        public List<T> GetByFilter<T>(CrudFilter filter, params CrudOrderBy[] orderBy) where T : class
        {
            // Single filter wrapped in an array so both entry points share one query builder.
            return GetByFilters<T>(new[] { filter }, orderBy);
        }

        /// <summary>
        /// Builds a flexible query with multiple filter conditions (combined with AND).
        /// Supports operators: Equal, Like, In, Between, GreaterThan, LessThan, GreaterThanOrEqual,
        /// LessThanOrEqual, IsNull, IsNotNull.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="filters">Collection of filter conditions to apply.</param>
        /// <returns>List of matching entities.</returns>
        public List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters, params CrudOrderBy[] orderBy) where T : class
        {
            try
            {
                // A null or empty filter set returns an empty list, never an unfiltered SELECT.
                if (string.IsNullOrEmpty(connectionString) || filters == null || !filters.Any())
                    return new List<T>();

                // Explicit validation: ensure ALL filter columns exist as database properties
                // This catches mismatches like idEmployee vs idEmployees before querying SQL Server
                foreach (var filter in filters)
                {
                    // One unknown column rejects the whole query: the error is logged and an empty
                    // list is returned before any SQL runs.
                    if (!ValidateColumnExists<T>(filter.ColumnName))
                    {
                        AppLog.Log.Error($"GenericRepository.GetByFilters<{typeof(T).Name}>: Column '{filter.ColumnName}' does not exist on type.");
                        return new List<T>();
                    }
                }

                var tableName = GetTableName<T>();
                if (string.IsNullOrEmpty(tableName))
                    return new List<T>();

                var parameters = new DynamicParameters();
                // Passed by ref through every BuildFilterClause call so parameter names stay
                // unique across filters. Example: an Equal filter followed by an In filter with
                // three values uses p0, then p1, p2 and p3.
                var parameterIndex = 0;
                var whereClauses = new List<string>();

                // Build WHERE clauses from filters
                foreach (var filter in filters)
                {
                    var clause = BuildFilterClause(filter, parameters, ref parameterIndex);
                    if (!string.IsNullOrEmpty(clause))
                    {
                        whereClauses.Add(clause);
                    }
                }

                // If every filter was dropped (In with no values, Between with fewer than two, or
                // an unknown operator), the result is empty rather than the whole table.
                if (!whereClauses.Any())
                    return new List<T>();

                var whereClause = string.Join(" AND ", whereClauses);
                // The soft-delete test goes first and is joined with AND. Example: WHERE deletedAt
                // IS NULL AND idEmployees = @p0 AND status IN (@p1, @p2).
                var includeSoftDelete = HasProperty<T>("DeletedAt") ? "deletedAt IS NULL AND " : "";
                var orderByClause = BuildOrderByClause<T>(orderBy);
                var sql = $"SELECT * FROM {tableName} WHERE {includeSoftDelete}{whereClause}{orderByClause}";

                // Each attempt opens a new connection. The when filter catches deadlock error 1205
                // only on attempts 1 and 2, sleeping 150 ms and then 300 ms. A third deadlock, or
                // any other error, reaches the outer catch, which logs it and returns an empty
                // list.
                for (var attempt = 1; attempt <= DeadlockRetryAttempts; attempt++)
                {
                    try
                    {
                        using var connection = CreateConnection();
                        return connection.Query<T>(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds).ToList();
                    }
                    catch (SqlException ex) when (ex.Number == 1205 && attempt < DeadlockRetryAttempts)
                    {
                        var delayMs = DeadlockRetryBaseDelayMs * attempt;
                        AppLog.Log.Warn($"GenericRepository.GetByFilters<{typeof(T).Name}>: Deadlock detected (attempt {attempt}/{DeadlockRetryAttempts}). Retrying in {delayMs}ms.");
                        Thread.Sleep(delayMs);
                    }
                }

                return new List<T>();
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.GetByFilters<{typeof(T).Name}>: Error executing filter query", ex);
                return new List<T>();
            }
        }

        /// <summary>
        /// Builds a SQL WHERE clause fragment for a single filter condition.
        /// Returns null if the filter cannot be applied (e.g., invalid value).
        /// </summary>
        private static string BuildFilterClause(CrudFilter filter, DynamicParameters parameters, ref int paramIndex)
        {
            var columnName = filter.ColumnName; // Assume validated already

            // Each value operator adds parameter p{paramIndex} and returns a placeholder built
            // with paramIndex++, so both share one number and the counter moves past it. A null
            // return tells the caller to drop this filter.
            switch (filter.Operator)
            {
                case FilterOperator.Equal:
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} = @p{paramIndex++}";

                case FilterOperator.Like:
                    // The value is bound unchanged, so any % or _ wildcards must already be in it;
                    // for example, a value Ana% gives name LIKE @p0 and matches names starting
                    // with Ana.
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} LIKE @p{paramIndex++}";

                case FilterOperator.In:
                    // An empty list drops the filter instead of emitting IN (), which SQL Server
                    // rejects.
                    if (filter.Values == null || !filter.Values.Any())
                        return null; // Skip this filter if no values provided
                    // Values are enumerated once into a list, and each value gets its own
                    // parameter. Example: two values starting at index 4 give status IN (@p4, @p5)
                    // and leave the index at 6.
                    var inValues = filter.Values.ToList();
                    var inPlaceholders = new List<string>();
                    foreach (var value in inValues)
                    {
                        parameters.Add($"p{paramIndex}", value);
                        inPlaceholders.Add($"@p{paramIndex++}");
                    }
                    return $"{columnName} IN ({string.Join(", ", inPlaceholders)})";

                case FilterOperator.Between:
                    var betweenValues = filter.Values?.ToList();
                    // Only the first two values are used and any further values are ignored.
                    // Example: [1, 10] at index 0 gives amount BETWEEN @p0 AND @p1.
                    if (betweenValues == null || betweenValues.Count < 2)
                        return null; // Skip this filter if less than 2 values
                    parameters.Add($"p{paramIndex}", betweenValues[0]);
                    var fromParam = paramIndex++;
                    parameters.Add($"p{paramIndex}", betweenValues[1]);
                    var toParam = paramIndex++;
                    return $"{columnName} BETWEEN @p{fromParam} AND @p{toParam}";

                case FilterOperator.GreaterThan:
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} > @p{paramIndex++}";

                case FilterOperator.GreaterThanOrEqual:
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} >= @p{paramIndex++}";

                case FilterOperator.LessThan:
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} < @p{paramIndex++}";

                case FilterOperator.LessThanOrEqual:
                    parameters.Add($"p{paramIndex}", filter.Value);
                    return $"{columnName} <= @p{paramIndex++}";

                case FilterOperator.IsNull:
                    // IsNull and IsNotNull add no parameter and do not read Value or Values.
                    return $"{columnName} IS NULL";

                case FilterOperator.IsNotNull:
                    return $"{columnName} IS NOT NULL";

                default:
                    // An unrecognised operator produces no clause, so the caller skips it.
                    return null;
            }
        }

        private string BuildOrderByClause<T>(CrudOrderBy[] orderBy) where T : class
        {
            // With no ordering requested the SQL gets no ORDER BY at all.
            if (orderBy == null || orderBy.Length == 0)
            {
                return string.Empty;
            }

            // Null entries, blank names and names matching no property of T are dropped without
            // logging. Example: (Name, asc), (Bogus, desc), (CreatedAt, desc) gives " ORDER BY
            // Name ASC, CreatedAt DESC".
            var clauses = orderBy
                .Where(o => !string.IsNullOrWhiteSpace(o?.ColumnName) && ValidateColumnExists<T>(o.ColumnName))
                .Select(o => $"{o.ColumnName} {(o.Descending ? "DESC" : "ASC")}")
                .ToList();

            // The leading space lets callers append the clause directly after a table name or
            // WHERE clause.
            return clauses.Any() ? " ORDER BY " + string.Join(", ", clauses) : string.Empty;
        }

        public IEnumerable<TResult> QueryMultipleObjects<TResult>(string sql, Type[] types, Func<object[], TResult> map, object parameters = null, string splitOn = "Id")
        {
            try
            {
                // Multi-mapping: Dapper splits each row into the given types at the columns named
                // by splitOn (Id by default), and map combines the parts into one result. Dapper's
                // default buffered Query reads all rows inside the try, so a deadlock while
                // reading is retried with the same schedule as GetByFilters.
                if (string.IsNullOrEmpty(connectionString))
                    return Enumerable.Empty<TResult>();

                for (var attempt = 1; attempt <= DeadlockRetryAttempts; attempt++)
                {
                    try
                    {
                        using var connection = CreateConnection();
                        return connection.Query<TResult>(sql, types, (objects) => map(objects), parameters,
                            splitOn: splitOn, commandTimeout: DefaultCommandTimeoutSeconds);
                    }
                    catch (SqlException ex) when (ex.Number == 1205 && attempt < DeadlockRetryAttempts)
                    {
                        var delayMs = DeadlockRetryBaseDelayMs * attempt;
                        AppLog.Log.Warn($"GenericRepository.QueryMultipleObjects<{typeof(TResult).Name}>: Deadlock detected (attempt {attempt}/{DeadlockRetryAttempts}). Retrying in {delayMs}ms.");
                        Thread.Sleep(delayMs);
                    }
                }

                return Enumerable.Empty<TResult>();
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.QueryMultipleObjects: Error on query, {sql}", ex);
                return Enumerable.Empty<TResult>();
            }
        }

        /// <summary>
        /// Executes a custom UPDATE or DELETE command and optionally records audit trail entries.
        /// </summary>
        /// <param name="sql">The parameterized SQL command to execute.</param>
        /// <param name="idColumn">The column name whose selected value identifies affected records for auditing.</param>
        /// <param name="tableName">The table name placed in audit entries.</param>
        /// <param name="sqlAudit">The SQL statement used to read affected records before execution.</param>
        /// <param name="parameters">The parameter object used to execute both audit and main SQL statements.</param>
        /// <param name="update">True to audit the operation as Update; false to audit it as Delete.</param>
        /// <returns>True if the SQL command completes successfully; otherwise false.</returns>
        public bool UpdateDeleteCustom(string sql, string idColumn = "", string tableName = "", string sqlAudit = "", object? parameters = null, bool update = false)
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return false;

                using (var connection = CreateConnection())
                {
                    var oldValues = new List<dynamic>();

                    // The before-image is read only when sqlAudit, idColumn and tableName are all
                    // given. It runs with the same parameters and before sql, so it sees the rows
                    // as they were.
                    if (!string.IsNullOrEmpty(sqlAudit) && !string.IsNullOrEmpty(idColumn) && !string.IsNullOrEmpty(tableName))
                    {
                        oldValues = connection.Query(sqlAudit, parameters, commandTimeout: DefaultCommandTimeoutSeconds).ToList();
                    }

                    // Any non-negative count counts as success, including zero affected rows;
                    // Insert, Update and Delete instead require at least one row.
                    var response = connection.Execute(sql, parameters) >= 0;

                    // The command is queued with its parameters, so the cloud gets their values.
                    cloudSyncWriter?.EnqueueIfEnabled(sql, parameters, SendToCloud, connectionString);

                    // Audit rows are written only when the before-image found rows and App is not
                    // "Service". Each old row yields one entry, marked Update or Delete according
                    // to the update flag.
                    if (response && oldValues.Count > 0 && App != "Service")
                    {
                        // RecordId is Guid.Empty when the idColumn value is missing from the row
                        // or is not a Guid.
                        var auditLogs = oldValues.Select(oldValue => new AuditLogDto
                        {
                            IdEmployees = IdEmployees,
                            IpAddress = IpAddress,
                            TableName = tableName,
                            RecordId = GetDynamicValue(oldValue, idColumn),
                            Action = update ? "Update" : "Delete",
                            ActionDate = DateTime.Now,
                            OldValues = JsonConvert.SerializeObject(oldValue),
                            App = App,
                            Browser = BrowserInfo,
                            Device = DeviceInfo
                        }).ToList();

                        // Runs on this same connection; a failure is logged inside
                        // BulkInsertAuditLogs and does not change the returned result.
                        BulkInsertAuditLogs(auditLogs, connection);
                    }

                    return response;
                }
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.UpdateDeleteCustom: Error on custom query, {sql}", ex);
                return false;
            }
        }

        public bool Insert<T>(T entity) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return false;

                using var connection = CreateConnection();

                var tableName = GetTableName<T>();
                // Includes the key, so the caller must set it before inserting; NotMapped and
                // write-only properties are left out.
                var properties = GetProperties<T>(ignoreKey: false);

                if (string.IsNullOrEmpty(tableName) || !properties.Any())
                    return false;

                // Bracketed column names and parameters share the property names, so Dapper binds
                // values straight from the entity. Example: Id and Name give INSERT INTO
                // [Employees] ([Id], [Name]) VALUES (@Id, @Name).
                var columns = string.Join(", ", properties.Select(x => $"[{x.Name}]"));
                var parameters = string.Join(", ", properties.Select(x => $"@{x.Name}"));

                var sql = $"INSERT INTO {tableName} ({columns}) VALUES ({parameters})";

                var response = connection.Execute(sql, entity, commandTimeout: DefaultCommandTimeoutSeconds) > 0;

                // Called whatever the row count, with the SQL and the entity as its parameters.
                cloudSyncWriter?.EnqueueIfEnabled(sql, entity, SendToCloud, connectionString);

                if (response)
                {
                    // A key that is missing or not a Guid is audited as Guid.Empty.
                    var recordId = GetGuidRecordId(entity);
                    auditWriter?.WriteInsert(connection, tableName, recordId, entity, this);
                }

                return response;
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.Insert: {JsonConvert.SerializeObject(entity)}", ex);
                return false;
            }
        }

        public bool Update<T>(T entity) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return false;

                // Runs before the entity is bound, so the new timestamp is written to the row and
                // also appears in the change set.
                SetUpdatedAtIfExists(entity);

                using var connection = CreateConnection();

                var tableName = GetTableName<T>();
                var keyProperty = GetKeyProperty<T>();
                // The key is excluded from SET because it is used in WHERE.
                var properties = GetProperties<T>(ignoreKey: true);

                if (string.IsNullOrEmpty(tableName) || keyProperty == null || !properties.Any())
                    return false;

                var keyValue = keyProperty.GetValue(entity);
                // Only Guid keys are supported; an int or string key makes Update return false
                // without touching the database.
                if (keyValue is not Guid recordId) 
                    return false;

                // Read through Get on a separate connection before the UPDATE. If the row is
                // missing or soft-deleted this is null, and the change set passed to the audit
                // writer is then null.
                var oldEntity = Get<T>(recordId);

                var setParameters = string.Join(", ", properties.Select(x => $"[{x.Name}] = @{x.Name}"));
                // Example: key Id with properties Name and UpdatedAt gives UPDATE [Employees] SET
                // [Name] = @Name, [UpdatedAt] = @UpdatedAt WHERE [Id] = @Id.
                var sql = $"UPDATE {tableName} SET {setParameters} WHERE [{keyProperty.Name}] = @{keyProperty.Name}";

                // Zero affected rows, such as no row with that key, returns false and skips
                // auditing.
                var response = connection.Execute(sql, entity, commandTimeout: DefaultCommandTimeoutSeconds) > 0;

                cloudSyncWriter?.EnqueueIfEnabled(sql, entity, SendToCloud, connectionString);

                if (response)
                {
                    // Holds only the properties whose values differ, each mapped to its old and
                    // new value.
                    var changes = GetDifferencesOptimized(oldEntity, entity);
                    auditWriter?.WriteUpdate(connection, tableName, recordId, changes, this);
                }

                return response;
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.Update: {JsonConvert.SerializeObject(entity)}", ex);
                return false;
            }
        }

        private static void SetUpdatedAtIfExists<T>(T? entity) where T : class
        {
            // Only a public, writable UpdatedAt of type DateTime or DateTime? is stamped, using
            // local DateTime.Now; any other type, such as a string, is left unchanged.
            if (entity == null)
                return;

            var type = typeof(T);
            // The static lambda runs once per type, and a null result is cached too.
            var updatedAtProperty = UpdatedAtPropertyCache.GetOrAdd(type, static t =>
                t.GetProperty("UpdatedAt", BindingFlags.Instance | BindingFlags.Public));

            if (updatedAtProperty == null)
                return;

            if (!updatedAtProperty.CanWrite)
                return;

            if (updatedAtProperty.PropertyType == typeof(DateTime))
            {
                updatedAtProperty.SetValue(entity, DateTime.Now);
                return;
            }

            if (updatedAtProperty.PropertyType == typeof(DateTime?))
            {
                updatedAtProperty.SetValue(entity, DateTime.Now);
                return;
            }
        }

        public bool Delete<T>(Guid id, string? customKeyProperty = null) where T : class
        {
            try
            {
                if (string.IsNullOrEmpty(connectionString))
                    return false;

                using var connection = CreateConnection();

                var tableName = GetTableName<T>();
                var keyProperty = GetKeyProperty<T>();

                if (string.IsNullOrEmpty(tableName) || keyProperty == null)
                    return false;

                // customKeyProperty replaces only the WHERE column; the check above still requires
                // T to have a key property.
                var keyName = !string.IsNullOrEmpty(customKeyProperty) ? customKeyProperty : keyProperty.Name;

                // Read before deleting so the audit writer gets the row as it was. Get matches the
                // key property, not customKeyProperty, and returns null for rows already
                // soft-deleted.
                var entity = Get<T>(id);

                bool response;
                string sql;
                object parameters;

                if (HasProperty<T>("DeletedAt"))
                {
                    // Soft delete only stamps deletedAt; "deletedAt IS NULL" keeps the first
                    // deletion time, so a repeat call affects no row and returns false.
                    sql = $"UPDATE {tableName} SET deletedAt = @DeletedAt WHERE {keyName} = @Id AND deletedAt IS NULL";
                    parameters = new { Id = id, DeletedAt = DateTime.Now };
                }
                else
                {
                    // Hard delete, used when T has no DeletedAt property.
                    sql = $"DELETE FROM {tableName} WHERE {keyName} = @Id";
                    parameters = new { Id = id };
                }

                // No audit entry is written when no row was affected.
                response = connection.Execute(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds) > 0;

                cloudSyncWriter?.EnqueueIfEnabled(sql, parameters, SendToCloud, connectionString);

                if (response)
                {
                    auditWriter?.WriteDelete(connection, tableName, id, entity, this);
                }

                return response;
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.Delete: {id}", ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes all records from the database table that corresponds to the type T where the specified column matches the given value.
        /// This method is a wrapper around DeleteByColumns to support generic column inspection.
        /// </summary>
        public bool DeleteByColumn<T>(object value, string columnName) where T : class
        {
            // Single-pair dictionary, so it gets the column check and the soft or hard delete
            // choice of DeleteByColumns.
            return DeleteByColumns<T>(new Dictionary<string, object> { { columnName, value } });
        }

        /// <summary>
        /// Deletes all records from the database table that corresponds to the type T where all specified column-value pairs match.
        /// Uses soft delete if DeletedAt property exists, otherwise performs hard delete.
        /// </summary>
        /// <typeparam name="T">The model type representing the table.</typeparam>
        /// <param name="conditions">Dictionary of column names and values to match for deletion.</param>
        /// <returns>True if deletion was successful; otherwise false.</returns>
        public bool DeleteByColumns<T>(Dictionary<string, object> conditions) where T : class
        {
            try
            {
                // Empty conditions return false instead of deleting every row.
                if (string.IsNullOrEmpty(connectionString) || conditions == null || !conditions.Any())
                    return false;

                // Explicit validation: ensure ALL filter columns exist before executing
                foreach (var columnName in conditions.Keys)
                {
                    // Columns are checked against T's properties ignoring case; any unknown column
                    // stops the call before SQL runs.
                    if (!ValidateColumnExists<T>(columnName))
                    {
                        AppLog.Log.Error($"GenericRepository.DeleteByColumns<{typeof(T).Name}>: Column '{columnName}' does not exist on type.");
                        return false;
                    }
                }

                using var connection = CreateConnection();

                var tableName = GetTableName<T>();

                if (string.IsNullOrEmpty(tableName))
                    return false;

                var parameters = new DynamicParameters();
                var whereClauses = new List<string>();
                var paramIndex = 0;

                // Example: {idEmployees: e, idPackage: p} gives idEmployees = @p0 AND idPackage =
                // @p1. Keys enter the SQL as given; values go in only as parameters.
                foreach (var kvp in conditions)
                {
                    whereClauses.Add($"{kvp.Key} = @p{paramIndex}");
                    parameters.Add($"p{paramIndex}", kvp.Value);
                    paramIndex++;
                }

                var whereClause = string.Join(" AND ", whereClauses);

                bool response;
                string sql;

                if (HasProperty<T>("DeletedAt"))
                {
                    // Added to the same parameter bag as the conditions, so one object serves both
                    // the command and the cloud queue.
                    parameters.Add("DeletedAt", DateTime.Now);
                    sql = $"UPDATE {tableName} SET deletedAt = @DeletedAt WHERE {whereClause} AND deletedAt IS NULL";
                    response = connection.Execute(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds) > 0;
                }
                else
                {
                    sql = $"DELETE FROM {tableName} WHERE {whereClause}";
                    response = connection.Execute(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds) > 0;
                }

                // No audit writer call is made here; only the cloud queue receives the command.
                cloudSyncWriter?.EnqueueIfEnabled(sql, parameters, SendToCloud, connectionString);

                return response;
            }
            catch (Exception ex)
            {
                AppLog.Log.Error($"GenericRepository.DeleteByColumns<{typeof(T).Name}>: {string.Join(", ", conditions.Select(c => $"{c.Key}={c.Value}"))}", ex);
                return false;
            }
        }

        private Guid GetGuidRecordId<T>(T entity) where T : class
        {
            // The same key as Update and Delete use, the type-name convention included.
            var keyProperty = GetKeyProperty<T>();
            if (keyProperty == null)
                return Guid.Empty;
            // A key value that is not a Guid gives Guid.Empty.
            var recordIdValue = keyProperty.GetValue(entity);
            return recordIdValue is Guid recordId
                ? recordId
                : Guid.Empty;
        }

        private Guid GetDynamicValue(dynamic obj, string propertyName)
        {
            // Rows from Dapper's non-generic Query can be cast to IDictionary<string, object>
            // keyed by column name. A missing column or a non-Guid value gives Guid.Empty.
            var dict = (IDictionary<string, object>)obj;
            if (!dict.ContainsKey(propertyName))
                return Guid.Empty;
            return dict[propertyName] is Guid recordId ? recordId : Guid.Empty;
        }

        private void BulkInsertAuditLogs(List<AuditLogDto> auditLogs, IDbConnection connection)
        {
            try
            {
                const string insertSql = @"
                    INSERT INTO AuditLog 
                    (id, idEmployees, app, ipAddress, tableName, recordId, action, actionDate, oldValues, newValues, operationType, operationResult, pageName, browser, device, searchCriteria, searchResults)
                    VALUES 
                    (@Id, @IdEmployees, @App, @IpAddress, @TableName, @RecordId, @Action, @ActionDate, @OldValues, @NewValues, @OperationType, @OperationResult, @PageName, @Browser, @Device, @SearchCriteria, @SearchResults)";

                // Given a list, Dapper runs the INSERT once per audit entry.
                connection.Execute(insertSql, auditLogs);

                cloudSyncWriter?.EnqueueIfEnabled(insertSql, auditLogs, SendToCloud, connectionString);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed audit insert never fails the
                // caller's main command.
                AppLog.Log.Error($"GenericRepository.BulkInsertAuditLogs: Error inserting audit logs", ex);
            }
        }

        private string GetTableName<T>() where T : class
        {
            // Matched by the attribute's type name rather than its type, so any attribute class
            // named TableNameAttribute with a public Name property works.
            var tableAttribute = typeof(T).GetCustomAttributes(true)
                .FirstOrDefault(x => string.Equals(x.GetType().Name, "TableNameAttribute", StringComparison.Ordinal));

            if (tableAttribute == null)
                return null;

            var nameProperty = tableAttribute.GetType().GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);

            if (nameProperty == null)
                return null;

            // Brackets the name for SQL, so a Name of Employees gives [Employees]. A null, empty
            // or non-string Name gives null, which callers treat as failure.
            if (nameProperty.GetValue(tableAttribute) is string tableName && !string.IsNullOrEmpty(tableName))
                return $"[{tableName}]";

            return null;
        }

        private static PropertyInfo GetKeyPropertyStatic(Type type)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo? result = null;

            try
            {
                // The first property carrying an attribute named KeyAttribute wins. If reading
                // attributes throws, the empty catch lets the search fall through to the Id rule.
                result = properties.FirstOrDefault(p => p.GetCustomAttributes(false)
                    .Any(a => string.Equals(a.GetType().Name, "KeyAttribute", StringComparison.Ordinal)));
            }
            catch
            {
            }

            if (result != null)
                return result;

            // Exact, case-sensitive match; a property named ID or id is not picked up here.
            var defaultKey = properties.FirstOrDefault(p => string.Equals(p.Name, "Id", StringComparison.Ordinal));
            if (defaultKey != null)
                return defaultKey;

            return null;
        }

        private PropertyInfo GetKeyProperty<T>() where T : class
        {
            var type = typeof(T);
            
            var keyProperty = GetKeyPropertyStatic(type);
            if (keyProperty != null)
                return keyProperty;

            // Convention fallback: a trailing Dto is removed, then Id plus the name, or Id plus
            // the name and s, is matched case-sensitively. Example: EmployeeDto matches IdEmployee
            // or IdEmployees, taking the first such property reflection returns; no match gives
            // null.
            string typeName = type.Name;
            if (typeName.EndsWith("Dto", StringComparison.Ordinal))
            {
                typeName = typeName.Substring(0, typeName.Length - 3);
            }

            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => string.Equals(p.Name, "Id" + typeName, StringComparison.Ordinal)
                    || string.Equals(p.Name, "Id" + typeName + "s", StringComparison.Ordinal));
        }

        private static bool HasNotMappedAttribute(PropertyInfo property)
        {
            // Matched by attribute name through GetCustomAttributesData, which reads attribute
            // metadata without constructing the attribute.
            return property.GetCustomAttributesData()
                .Any(x => string.Equals(x.AttributeType.Name, "NotMappedAttribute", StringComparison.Ordinal));
        }

        private IEnumerable<PropertyInfo> GetProperties<T>(bool ignoreKey) where T : class
        {
            // Write-only properties are excluded but read-only ones stay, so a computed getter
            // becomes an INSERT or UPDATE column unless it is marked NotMapped.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && !HasNotMappedAttribute(x))
                .ToList();

            if (ignoreKey)
            {
                var keyProperty = GetKeyProperty<T>();
                if (keyProperty != null)
                {
                    // Removes the key so Update's SET list never assigns it.
                    properties = properties.Where(x => x != keyProperty).ToList();
                }
            }

            return properties;
        }

        private bool HasProperty<T>(string propertyName) where T : class
        {
            // Case-sensitive public lookup, so DeletedAt must be spelled exactly to switch on
            // soft-delete handling.
            return typeof(T).GetProperty(propertyName) != null;
        }

        private static PropertyInfo[] GetCachedProperties(Type type)
        {
            // Built once per type and shared by all instances; read-only and NotMapped properties
            // are included.
            return PropertiesCache.GetOrAdd(type, static t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(x => x.CanRead)
                    .ToArray());
        }

        private static Dictionary<string, object[]> GetDifferencesOptimized<T>(T oldObject, T newObject)
        {
            // Null on either side gives null, meaning no change set at all rather than an empty
            // one.
            if (oldObject == null || newObject == null)
            {
                return null;
            }

            Dictionary<string, object[]> changes = null;
            var properties = GetCachedProperties(typeof(T));

            foreach (var prop in properties)
            {
                var oldValue = prop.GetValue(oldObject);
                var newValue = prop.GetValue(newObject);

                // object.Equals compares boxed values by value and other objects through their
                // Equals override, so reference-type properties without such an override count as
                // changed unless both sides are the same instance.
                if (!Equals(oldValue, newValue))
                {
                    // Created lazily, so a call with no differences also returns null. Example:
                    // Name changing from A to B gives {"Name": ["A", "B"]}.
                    if (changes == null)
                    {
                        changes = new Dictionary<string, object[]>();
                    }

                    changes[prop.Name] = new object[] { oldValue, newValue };
                }
            }

            return changes;
        }

        /// <summary>
        /// Executes a custom SQL command (INSERT, UPDATE, DELETE) on the database.
        /// By default, custom commands are treated as bulk operations and do not record audit trail on individual rows.
        /// </summary>
        public int ExecuteCustom(string sql, object parameters = null)
        {
            try
            {
                // Returns Dapper's affected-row count, and returns 0 both for an empty connection
                // string and for errors; nothing is sent to the cloud queue.
                if (string.IsNullOrEmpty(connectionString))
                    return 0;

                using var connection = CreateConnection();
                return connection.Execute(sql, parameters, commandTimeout: DefaultCommandTimeoutSeconds);
            }
            catch (Exception ex)
            {
                // Logged under the executing method's name, obtained through reflection.
                AppLog.Log.Error($"{MethodBase.GetCurrentMethod()?.Name}: Error on execute command, {sql}", ex);
                return 0;
            }
        }
    }
}
