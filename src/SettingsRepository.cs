/*
 * Writes settings data: resets all parameters to their defaults, moves employees off a department
 * onto the fixed default department, and upserts named per-employee parameters. The first two hand
 * a raw UPDATE to GenericRepository.UpdateDeleteCustom together with the key column and table
 * name. The upsert goes entry by entry through QueryCustom, Update and Insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class SettingsRepository : ISettingsRepository
{
    private readonly GenericRepository _repository;

    public SettingsRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    public bool SetDefaultParameters()
    {
        // Every Parameters row is reset, since there is no WHERE, and all rows share the same
        // updatedAt.
        string query = $@"SET DATEFORMAT ymd UPDATE [Parameters] SET value = defaultValue, updatedAt = '{DateTimeHelper.DateTimeNowToString()}' ";
        return _repository.UpdateDeleteCustom(query, "idParameters", "Parameters", "");
    }

    public bool SetDefaultDepartmentToEmployees(Guid idDepartment)
    {
        // This text is shared by the UPDATE and the SELECT so both cover the same live employees
        // of idDepartment.
        string fromQuery = $@"
                FROM Employees as e
                WHERE e.deletedAt IS NULL 
                    AND e.idDepartment = '{idDepartment}';";

        // Moves those employees to AppIdentifiers.idDepartment and stamps updatedAt.
        string updateQuery = $@"
                SET DATEFORMAT ymd;
                UPDATE e
                SET e.updatedAt = '{DateTimeHelper.DateTimeNowToString()}',
                    e.idDepartment = '{AppIdentifiers.idDepartment}'
                {fromQuery}";

        string selectQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.*
                {fromQuery}";

        return _repository.UpdateDeleteCustom(updateQuery, "idEmployees", "Employees", selectQuery, update: true);
    }

    public bool UpsertEmployeeParameters(Guid idEmployees, IList<KeyValuePair<string, string>> entries)
    {
        // Having nothing to write counts as success.
        if (entries is null || entries.Count == 0)
        {
            return true;
        }

        bool allOk = true;

        foreach (KeyValuePair<string, string> entry in entries)
        {
            string name = entry.Key ?? string.Empty;
            string value = entry.Value ?? string.Empty;

            // Names match regardless of case, so Shift and shift reach the same row, and only a
            // row whose deletedAt is null is taken.
            EmployeeParameterDto existing = _repository.QueryCustom<EmployeeParameterDto>(
@"SELECT TOP 1 *
                          FROM EmployeesParameters
                          WHERE deletedAt IS NULL
                            AND idEmployees = @IdEmployees
                            AND LOWER(name) = LOWER(@Name)",
new { IdEmployees = idEmployees, Name = name }).FirstOrDefault()!;

            if (existing != null)
            {
                // The value comparison is case-sensitive, and only a change leads to a write, so
                // an unchanged entry keeps its UpdatedAt.
                if (existing.Value != value)
                {
                    existing.Value = value;
                    existing.UpdatedAt = DateTime.Now;
                    allOk &= _repository.Update(existing);
                }
            }
            else
            {
                EmployeeParameterDto toInsert = new()
                {
                    IdEmployees = idEmployees,
                    Name = name,
                    Value = value,
                    CreatedAt = DateTime.Now
                };
                // The &= keeps the loop going after a failed write, so every entry is tried and
                // the result is false if any one failed.
                allOk &= _repository.Insert(toInsert);
            }
        }

        return allOk;
    }
}
