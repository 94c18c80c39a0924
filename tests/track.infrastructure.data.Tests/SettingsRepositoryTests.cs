/*
 * Checks the write operations of SettingsRepository: resetting parameters to defaults, moving a
 * department's employees to the default department with audit rows, and upserting an employee's
 * named parameters. Each test reads results back with raw SQL through QueryCustom or QueryScalar
 * on the same repository it gave to SettingsRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain;
using track.domain.Entities;
using track.infrastructure.data.Repositories;
using Xunit;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class SettingsRepositoryTests
{
    private static readonly Guid Closing = new("4d000000-0000-0000-0000-000000000001");
    private static readonly Guid[] ClosingEmployees = [new("4e000000-0000-0000-0000-000000000001"), new("4e000000-0000-0000-0000-000000000002")];
    /// <summary>
    /// The deleted employee under Closing must keep that department, unlike the two live ones.
    /// </summary>
    private static readonly Guid DeletedEmployee = new("4e000000-0000-0000-0000-000000000003");

    private readonly DatabaseFixture fixture;

    public SettingsRepositoryTests(DatabaseFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void SetDefaultParametersPutsEveryValueBackToItsDefault()
    {
        var repository = fixture.NewRepository();

        Assert.True(new SettingsRepository(repository).SetDefaultParameters());

        // The two parameters whose ids start with 4 end up as 15 and en, sorted as text.
        Assert.Equal(["15", "en"], repository.QueryCustom<string>("SELECT value FROM Parameters WHERE idParameters LIKE '4%' ORDER BY value"));
        // No parameter may keep a null updatedAt, so the reset writes every row.
        Assert.Equal(0, repository.QueryScalar<int>("SELECT COUNT(*) FROM Parameters WHERE updatedAt IS NULL"));
    }

    [Fact]
    public void SetDefaultDepartmentToEmployeesMovesTheLiveEmployeesAndAuditsEachAsUpdate()
    {
        var repository = fixture.NewRepository();

        Assert.True(new SettingsRepository(repository).SetDefaultDepartmentToEmployees(Closing));

        var departments = repository.QueryCustom<EmployeeDto>("SELECT * FROM Employees WHERE idEmployees LIKE '4e%'").ToDictionary(e => e.IdEmployees, e => e.IdDepartment);
        Assert.All(ClosingEmployees, id => Assert.Equal(AppIdentifiers.idDepartment, departments[id]));
        // The deleted employee keeps Closing, while the live ones now point at
        // AppIdentifiers.idDepartment.
        Assert.Equal(Closing, departments[DeletedEmployee]);
        // Audit rows are found by the Closing id inside their old values. Exactly the two moved
        // employees must have one, each with action Update.
        var audits = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE tableName = 'Employees' AND oldValues LIKE @Department", new { Department = $"%{Closing}%" }).ToList();
        Assert.Equal(ClosingEmployees.OrderBy(id => id), audits.Select(a => a.RecordId).OrderBy(id => id));
        Assert.All(audits, audit => Assert.Equal("Update", audit.Action));
    }

    [Fact]
    public void UpsertEmployeeParametersInsertsNewNamesUpdatesChangedValuesAndLeavesEqualOnes()
    {
        var repository = fixture.NewRepository();
        var settings = new SettingsRepository(repository);
        var employee = Guid.NewGuid();
        List<EmployeeParameterDto> Parameters() => repository.QueryCustom<EmployeeParameterDto>("SELECT * FROM EmployeesParameters WHERE idEmployees = @Id ORDER BY name", new { Id = employee }).ToList();

        // An empty list still returns true.
        Assert.True(settings.UpsertEmployeeParameters(employee, []));
        Assert.True(settings.UpsertEmployeeParameters(employee, [new("Theme", "dark"), new("Zoom", "100")]));
        var inserted = Parameters();
        // Names match ignoring case. THEME with the same value leaves Theme alone, zoom with a new
        // value updates Zoom, and Lang is inserted. Stored names keep their first spelling.
        Assert.True(settings.UpsertEmployeeParameters(employee, [new("THEME", "dark"), new("zoom", "125"), new("Lang", "pt")]));

        var parameters = Parameters();
        Assert.Equal(["Lang=pt", "Theme=dark", "Zoom=125"], parameters.Select(p => $"{p.Name}={p.Value}"));
        // Ordered by name, Theme is index 1 now and was index 0 before. The same id and a null
        // UpdatedAt show its row was not rewritten, while Zoom received an UpdatedAt.
        Assert.Equal(inserted[0].IdEmployeeParameters, parameters[1].IdEmployeeParameters);
        Assert.Null(parameters[1].UpdatedAt);
        Assert.NotNull(parameters[2].UpdatedAt);
        // The two rows inserted by the first real call got distinct ids.
        Assert.NotEqual(inserted[0].IdEmployeeParameters, inserted[1].IdEmployeeParameters);
    }
}
