using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using track.application.Enums;
using track.application.Models;
using track.domain;
using track.domain.Entities;
using Xunit;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class GenericRepositoryTests
{
    private readonly DatabaseFixture fixture;

    public GenericRepositoryTests(DatabaseFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// Every column is set, with values that test round trips: a fractional day count, an end time
    /// with hours, and observations holding "$0" and an apostrophe, which the synced INSERT must
    /// double. TypeVacation and IdVacationsType share one Guid; UpdatedAt and DeletedAt stay null.
    /// </summary>
    private static VacationDto NewVacation()
    {
        var type = Guid.NewGuid();
        return new VacationDto
        {
            IdVacations = Guid.NewGuid(),
            IdEmployees = Seed.Carla,
            StartDate = new DateTime(2025, 7, 1),
            EndDate = new DateTime(2025, 7, 3, 18, 0, 0),
            NumberDays = 2.5f,
            Observations = "Summer $0 O'Neil",
            Approved = true,
            TypeVacation = type,
            IdVacationsType = type,
            ApprovedBySuperior = false,
            DateOfProccess = new DateTime(2025, 6, 2, 9, 15, 30),
            CreatedAt = new DateTime(2025, 6, 1, 8, 30, 0)
        };
    }

    /// <summary>
    /// Maps only the key of the Parameters table, which has no deletedAt column, so Delete must
    /// remove the row instead of stamping it.
    /// </summary>
    [TableName("Parameters")]
    private class ParameterDto
    {
        public Guid IdParameters { get; set; }
    }

    /// <summary>
    /// AuditLogDto bound to AuditLog through TableName, so Insert writes straight into the audit
    /// table; used to show such writes are not audited again.
    /// </summary>
    [TableName("AuditLog")]
    private class AuditLogRow : AuditLogDto
    {
    }

    /// <summary>
    /// Each queued row holds Base64 of UTF-8 SQL text; decoding lets tests search for an exact
    /// statement.
    /// </summary>
    private string[] SyncedStatements()
    {
        return fixture.NewRepository().QueryCustom<string>("SELECT query FROM SyncToServer")
            .Select(query => Encoding.UTF8.GetString(Convert.FromBase64String(query))).ToArray();
    }

    [Fact]
    public void RawSqlRunsWithParametersScalarsSplitsCountsAndRejections()
    {
        var repository = fixture.NewRepository();

        // ORDER BY number fixes the order of the two Sales employees, so index 1 is Bruno.
        var employees = repository.QueryCustom<EmployeeDto>("SELECT * FROM Employees WHERE idDepartment = @IdDepartment ORDER BY number", new { IdDepartment = Seed.Sales }).ToList();
        Assert.Equal([Seed.Ana, Seed.Bruno], employees.Select(e => e.IdEmployees));
        Assert.Equal("Bruno", employees[1].Name);
        Assert.True(employees[1].Enable);

        Assert.Equal(2, repository.QueryScalar<int>("SELECT COUNT(*) FROM Employees WHERE idDepartment = @IdDepartment", new { IdDepartment = Seed.Sales }));

        // The empty Split1 column marks where Employees columns end and Department columns begin;
        // the last argument names it as the split, and the mapper gets one object per listed type
        // in that order.
        var pairs = repository.QueryMultipleObjects(
            "SELECT e.*, '' AS Split1, d.* FROM Employees e JOIN Department d ON d.idDepartment = e.idDepartment WHERE e.idEmployees = @Id",
            [typeof(EmployeeDto), typeof(DepartmentDto)],
            objects => (Employee: (EmployeeDto)objects[0], Department: (DepartmentDto)objects[1]),
            new { Id = Seed.Carla }, "Split1").ToList();
        Assert.Equal("Carla", Assert.Single(pairs).Employee.Name);
        Assert.Equal("Support", pairs[0].Department.Name);

        var idCity = Guid.NewGuid();
        Assert.Equal(1, repository.ExecuteCustom("INSERT INTO City (idCity, name) VALUES (@Id, @Name)", new { Id = idCity, Name = "Porto" }));
        Assert.Equal(1, repository.ExecuteCustom("UPDATE City SET name = 'Faro' WHERE idCity = @Id", new { Id = idCity }));

        // A failed query returns an empty sequence, and the method name with the SQL goes to
        // standard error, which CapturedLog collects.
        Assert.Contains("GenericRepository.QueryCustom: SELECT * FROM NoSuchTable", CapturedLog.Of(() => Assert.Empty(repository.QueryCustom<EmployeeDto>("SELECT * FROM NoSuchTable"))));
        // No test here inserts Employees, so this count rests only on the seed data whatever order
        // the tests run in.
        Assert.Equal(3, repository.QueryScalar<int>("SELECT COUNT(*) FROM Employees WHERE deletedAt IS NULL AND number <= 3"));
    }

    [Fact]
    public void InsertStoresEveryPropertyAuditsItAndQueuesItForTheCloudOnlyWhenAsked()
    {
        var repository = fixture.NewRepository();
        repository.SendToCloud = true;
        repository.App = "Portal";
        var vacation = NewVacation();

        Assert.True(repository.Insert(vacation));

        // Comparing JSON of the original and the reloaded row checks every property at once,
        // including NumberDays 2.5, the time parts and the null dates.
        Assert.Equal(JsonConvert.SerializeObject(vacation), JsonConvert.SerializeObject(repository.Get<VacationDto>(vacation.IdVacations)));
        // Matching the id inside newValues picks this insert's audit row out of those other tests
        // wrote.
        var audit = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE newValues LIKE @Id", new { Id = $"%{vacation.IdVacations}%" }).Single();
        Assert.Equal("Insert", audit.Action);
        Assert.Equal(vacation.IdVacations, audit.RecordId);
        Assert.Equal("[Vacations]", audit.TableName);
        Assert.Equal("Portal", audit.App);
        Assert.Equal(JsonConvert.SerializeObject(vacation), audit.NewValues);
        // Expected queued text: bracketed table and columns in property order, dates to
        // milliseconds, booleans as 1 or 0, NULL for unset dates, the apostrophe doubled and "$0"
        // kept as is.
        var expected = "INSERT INTO [Vacations] ([IdVacations], [IdEmployees], [StartDate], [EndDate], [NumberDays], [Observations], [Approved], [TypeVacation], [IdVacationsType], [ApprovedBySuperior], [DateOfProccess], [CreatedAt], [UpdatedAt], [DeletedAt]) "
            + $"VALUES ('{vacation.IdVacations}', '{Seed.Carla}', '2025-07-01 00:00:00.000', '2025-07-03 18:00:00.000', 2.5, 'Summer $0 O''Neil', 1, '{vacation.TypeVacation}', '{vacation.TypeVacation}', 0, '2025-06-02 09:15:30.000', '2025-06-01 08:30:00.000', NULL, NULL)";
        Assert.Contains(expected, SyncedStatements());

        // With SendToCloud off, the second insert must queue no statement naming its id.
        repository.SendToCloud = false;
        var quiet = NewVacation();
        Assert.True(repository.Insert(quiet));
        Assert.DoesNotContain(SyncedStatements(), statement => statement.Contains(quiet.IdVacations.ToString()));
    }

    [Fact]
    public void ReadsByConventionHideSoftDeletedRowsOrderAndFilter()
    {
        var repository = fixture.NewRepository();
        var employee = Guid.NewGuid();
        var names = new[] { "alpha", "beta", "gamma", "delta" };
        // Four vacations for a fresh employee, starting on the 10th of January to April 2030; beta
        // is unapproved, gamma has no process date and delta is soft-deleted, so delta must never
        // appear in the reads below.
        var vacations = names.Select((name, i) => NewVacation()).ToArray();
        for (var i = 0; i < vacations.Length; i++)
        {
            vacations[i].IdEmployees = employee;
            vacations[i].Observations = names[i];
            vacations[i].StartDate = new DateTime(2030, i + 1, 10);
        }
        vacations[1].Approved = false;
        vacations[2].DateOfProccess = null;
        vacations[3].DeletedAt = new DateTime(2030, 5, 1);
        Assert.All(vacations, vacation => Assert.True(repository.Insert(vacation)));
        // Keeps only this test's rows, since the shared table also holds rows from other tests.
        string[] Observations(IEnumerable<VacationDto> list) => list.Where(v => v.IdEmployees == employee).Select(v => v.Observations).ToArray();
        var byStart = new CrudOrderBy { ColumnName = "startDate" };
        CrudFilter Filter(string column, FilterOperator op, object value = null, params object[] values) => new CrudFilter { ColumnName = column, Operator = op, Value = value, Values = values };

        // Descending by start gives gamma (March), beta, alpha; delta is hidden by its deletedAt.
        Assert.Equal(["gamma", "beta", "alpha"], Observations(repository.GetAll<VacationDto>(new CrudOrderBy { ColumnName = "startDate", Descending = true })));
        Assert.Equal("alpha", repository.Get<VacationDto>(vacations[0].IdVacations).Observations);
        // Get answers null both for a soft-deleted row and for an id that was never stored.
        Assert.Null(repository.Get<VacationDto>(vacations[3].IdVacations));
        Assert.Null(repository.Get<VacationDto>(Guid.NewGuid()));
        Assert.Equal(["alpha", "beta", "gamma"], Observations(repository.GetByColumn<VacationDto>(employee, "idEmployees", byStart)));
        Assert.Equal(["beta"], Observations(repository.GetByColumns<VacationDto>(new Dictionary<string, object> { { "idEmployees", employee }, { "approved", false } })));
        Assert.Equal(["gamma"], Observations(repository.GetByFilters<VacationDto>([CrudFilter.Equal("idEmployees", employee), Filter("observations", FilterOperator.Like, "g%")])));
        // The In list names alpha, gamma and delta; delta is soft-deleted, so two come back,
        // ordered by start.
        Assert.Equal(["alpha", "gamma"], Observations(repository.GetByFilter<VacationDto>(Filter("idVacations", FilterOperator.In, null, vacations[0].IdVacations, vacations[2].IdVacations, vacations[3].IdVacations), byStart)));
        // Beta starts exactly on 2030-02-10, the upper bound, and is returned, so Between includes
        // its bounds.
        Assert.Equal(["alpha", "beta"], Observations(repository.GetByFilters<VacationDto>([Filter("idEmployees", FilterOperator.Equal, employee), Filter("startDate", FilterOperator.Between, null, new DateTime(2030, 1, 1), new DateTime(2030, 2, 10))], byStart)));
        // Beta starts exactly on the bound and is left out, so GreaterThan is strict; delta is
        // soft-deleted, leaving gamma.
        Assert.Equal(["gamma"], Observations(repository.GetByFilters<VacationDto>([Filter("idEmployees", FilterOperator.Equal, employee), Filter("startDate", FilterOperator.GreaterThan, new DateTime(2030, 2, 10))])));
        Assert.Equal(["gamma"], Observations(repository.GetByFilters<VacationDto>([Filter("idEmployees", FilterOperator.Equal, employee), Filter("dateOfProccess", FilterOperator.IsNull)])));

        // A column not on VacationDto makes the whole read return empty and log the name instead
        // of throwing.
        Assert.Contains("Column 'idEmployee' does not exist on type", CapturedLog.Of(() => Assert.Empty(repository.GetByFilters<VacationDto>([Filter("idEmployees", FilterOperator.Equal, employee), Filter("idEmployee", FilterOperator.Equal, employee)]))));
    }

    [Fact]
    public void UpdateStampsUpdatedAtChangesTheRowAndAuditsTheChangedColumns()
    {
        var repository = fixture.NewRepository();
        var vacation = NewVacation();
        Assert.True(repository.Insert(vacation));
        vacation.Observations = "Moved to August";

        Assert.True(repository.Update(vacation));

        // Update stamps UpdatedAt on the passed object with local time, so it falls within the
        // last minute.
        Assert.InRange(vacation.UpdatedAt.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Equal("Moved to August", repository.Get<VacationDto>(vacation.IdVacations).Observations);
        var audit = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE action = 'Update' AND recordId = @Id", new { Id = vacation.IdVacations }).Single();
        // For an update, OldValues maps each changed property to an [old, new] pair; here the
        // edited Observations and the stamped UpdatedAt.
        var changes = JsonConvert.DeserializeObject<Dictionary<string, object[]>>(audit.OldValues);
        Assert.Equal(["Observations", "UpdatedAt"], changes.Keys.OrderBy(k => k));
        Assert.Equal(["Summer $0 O'Neil", "Moved to August"], changes["Observations"]);
    }

    [Fact]
    public void DeleteSoftDeletesOnceAndAuditsTheOldEntity()
    {
        var repository = fixture.NewRepository();
        repository.SendToCloud = true;
        var vacation = NewVacation();
        Assert.True(repository.Insert(vacation));
        // Reads deletedAt by raw SQL, since Get hides soft-deleted rows.
        DateTime? DeletedAt(Guid id) => repository.QueryScalar<DateTime?>("SELECT deletedAt FROM Vacations WHERE idVacations = @Id", new { Id = id });

        Assert.True(repository.Delete<VacationDto>(vacation.IdVacations));
        var deletedAt = DeletedAt(vacation.IdVacations);
        Assert.NotNull(deletedAt);
        var audit = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE action = 'Delete' AND recordId = @Id", new { Id = vacation.IdVacations }).Single();
        Assert.Equal(JsonConvert.SerializeObject(vacation), audit.OldValues);
        // The pause makes any second stamp differ, so the equality below proves the repeat Delete
        // left deletedAt alone; it reports false because the row is already deleted.
        Thread.Sleep(10);
        Assert.False(repository.Delete<VacationDto>(vacation.IdVacations));
        Assert.Equal(deletedAt, DeletedAt(vacation.IdVacations));

        var employee = Guid.NewGuid();
        var first = NewVacation();
        var second = NewVacation();
        first.IdEmployees = second.IdEmployees = employee;
        second.Approved = false;
        Assert.True(repository.Insert(first) && repository.Insert(second));
        // Only second matches both columns; the queued statement ends with "deletedAt IS NULL", so
        // rows already deleted are not stamped again.
        Assert.True(repository.DeleteByColumns<VacationDto>(new Dictionary<string, object> { { "idEmployees", employee }, { "approved", false } }));
        Assert.NotNull(DeletedAt(second.IdVacations));
        Assert.Null(DeletedAt(first.IdVacations));
        Assert.Contains(SyncedStatements(), s => s.StartsWith("UPDATE [Vacations] SET deletedAt = '20") && s.EndsWith($"WHERE idEmployees = '{employee}' AND approved = 0 AND deletedAt IS NULL"));
        // In the queued copy of a custom statement the parameters appear inlined as literals.
        Assert.True(repository.UpdateDeleteCustom("UPDATE Vacations SET observations = @Obs WHERE idEmployees = @Emp", parameters: new { Obs = "bulk edit", Emp = employee }));
        Assert.Contains($"UPDATE Vacations SET observations = 'bulk edit' WHERE idEmployees = '{employee}'", SyncedStatements());
        Assert.True(repository.DeleteByColumn<VacationDto>(employee, "idEmployees"));
        Assert.NotNull(DeletedAt(first.IdVacations));
        // Both rows are already deleted, so nothing changes and DeleteByColumn reports false.
        Assert.False(repository.DeleteByColumn<VacationDto>(employee, "idEmployees"));
    }

    [Fact]
    public void DeleteRemovesARowWithoutDeletedAtAndAuditsItsOldValues()
    {
        var repository = fixture.NewRepository();
        var parameter = new ParameterDto { IdParameters = Guid.NewGuid() };
        Assert.True(repository.Insert(parameter));

        Assert.True(repository.Delete<ParameterDto>(parameter.IdParameters));

        Assert.Null(repository.Get<ParameterDto>(parameter.IdParameters));
        // The delete's audit row stores the removed entity in OldValues, found here by its
        // recordId.
        var audit = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE action = 'Delete' AND recordId = @Id", new { Id = parameter.IdParameters }).Single();
        Assert.Equal(JsonConvert.SerializeObject(parameter), audit.OldValues);
    }

    [Fact]
    public void ServiceWritesAndAuditLogRowsAreNotAuditedWhileOtherWritesAre()
    {
        var repository = fixture.NewRepository();
        var byService = NewVacation();
        var byPortal = NewVacation();
        int Audits(VacationDto vacation) => repository.QueryScalar<int>("SELECT COUNT(*) FROM AuditLog WHERE newValues LIKE @Id", new { Id = $"%{vacation.IdVacations}%" });

        // Writes under App "Service" are not audited while those under "Portal" are, so each
        // insert's audit rows are counted by its own id.
        repository.App = "Service";
        Assert.True(repository.Insert(byService));
        repository.App = "Portal";
        Assert.True(repository.Insert(byPortal));

        Assert.Equal(0, Audits(byService));
        Assert.Equal(1, Audits(byPortal));
        // A row inserted into AuditLog itself gets no audit entry: no newValues mentions its Id.
        var row = new AuditLogRow { Action = "Login", ActionDate = DateTime.Now };
        Assert.True(repository.Insert(row));
        Assert.Equal(0, repository.QueryScalar<int>("SELECT COUNT(*) FROM AuditLog WHERE newValues LIKE @Id", new { Id = $"%{row.Id}%" }));
    }
}
