using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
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
            Observations = "Summer O'Neil",
            Approved = true,
            TypeVacation = type,
            IdVacationsType = type,
            ApprovedBySuperior = false,
            DateOfProccess = new DateTime(2025, 6, 2, 9, 15, 30),
            CreatedAt = new DateTime(2025, 6, 1, 8, 30, 0)
        };
    }

    private string[] SyncedStatements()
    {
        return fixture.NewRepository().QueryCustom<string>("SELECT query FROM SyncToServer")
            .Select(query => Encoding.UTF8.GetString(Convert.FromBase64String(query))).ToArray();
    }

    [Fact]
    public void RawSqlRunsWithParametersScalarsSplitsCountsAndRejections()
    {
        var repository = fixture.NewRepository();

        var employees = repository.QueryCustom<EmployeeDto>("SELECT * FROM Employees WHERE idDepartment = @IdDepartment ORDER BY number", new { IdDepartment = Seed.Sales }).ToList();
        Assert.Equal([Seed.Ana, Seed.Bruno], employees.Select(e => e.IdEmployees));
        Assert.Equal("Bruno", employees[1].Name);
        Assert.True(employees[1].Enable);

        Assert.Equal(2, repository.QueryScalar<int>("SELECT COUNT(*) FROM Employees WHERE idDepartment = @IdDepartment", new { IdDepartment = Seed.Sales }));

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

        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            Assert.Empty(repository.QueryCustom<EmployeeDto>("SELECT * FROM NoSuchTable"));
        }
        finally
        {
            Console.SetError(error);
        }
        Assert.Contains("GenericRepository.QueryCustom: SELECT * FROM NoSuchTable", log.ToString());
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

        Assert.Equal(JsonConvert.SerializeObject(vacation), JsonConvert.SerializeObject(repository.Get<VacationDto>(vacation.IdVacations)));
        var audit = repository.QueryCustom<AuditLogDto>("SELECT * FROM AuditLog WHERE newValues LIKE @Id", new { Id = $"%{vacation.IdVacations}%" }).Single();
        Assert.Equal("Insert", audit.Action);
        Assert.Equal("[Vacations]", audit.TableName);
        Assert.Equal("Portal", audit.App);
        Assert.Equal(JsonConvert.SerializeObject(vacation), audit.NewValues);
        var expected = "INSERT INTO [Vacations] ([IdVacations], [IdEmployees], [StartDate], [EndDate], [NumberDays], [Observations], [Approved], [TypeVacation], [IdVacationsType], [ApprovedBySuperior], [DateOfProccess], [CreatedAt], [UpdatedAt], [DeletedAt]) "
            + $"VALUES ('{vacation.IdVacations}', '{Seed.Carla}', '2025-07-01 00:00:00.000', '2025-07-03 18:00:00.000', 2.5, 'Summer O''Neil', 1, '{vacation.TypeVacation}', '{vacation.TypeVacation}', 0, '2025-06-02 09:15:30.000', '2025-06-01 08:30:00.000', NULL, NULL)";
        Assert.Contains(expected, SyncedStatements());

        repository.SendToCloud = false;
        var quiet = NewVacation();
        Assert.True(repository.Insert(quiet));
        Assert.DoesNotContain(SyncedStatements(), statement => statement.Contains(quiet.IdVacations.ToString()));
    }
}
