/*
 * Checks scale-service, compensation-hour and task-management queries against the read-side seed
 * rows. Each test builds ScaleRepository and TaskManagementRepository from the shared database
 * fixture. The last test gives the repositories an unusable connection string and empty employee
 * lists. It expects empty results and no GenericRepository entry in the captured log.
 */
using System;
using System.Linq;
using track.infrastructure.data.Repositories;
using Xunit;
using static track.infrastructure.data.Tests.ReadSideSeed;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class ScaleAndTaskRepositoryTests
{
    private static readonly DateTime May10 = new(2030, 5, 10), May11 = new(2030, 5, 11);
    private readonly ScaleRepository scales;
    private readonly TaskManagementRepository tasks;

    public ScaleAndTaskRepositoryTests(DatabaseFixture fixture)
    {
        scales = new ScaleRepository(fixture.NewRepository());
        tasks = new TaskManagementRepository(fixture.NewRepository());
    }

    [Fact]
    public void ScaleServicesOfAUserOrEmployeesAndCompensationHoursOrZero()
    {
        // Here rows come back with row 2 before row 1; the employee queries below return in the
        // same order.
        Assert.Equal([Id(28, 2), Id(28, 1)], scales.GetScaleServiceListDtoByUser(UserAna).Select(s => s.Id_ScalesServices));
        Assert.Equal([Id(30, 2), Id(30, 1)], scales.GetEmployeeScaleServiceListDto([EmpDept]).Select(s => s.IdEmployeesScalesServices));
        // Ids outside ReadSideSeed, with first groups e1 and e3, select rows 4 and 3 of table 30.
        Assert.Equal([Id(30, 4), Id(30, 3)], scales.GetEmployeeScaleServiceListDto([new("e1000000-0000-0000-0000-000000000002"), new("e3000000-0000-0000-0000-000000000001")]).Select(s => s.IdEmployeesScalesServices));
        Assert.Equal(12, scales.GetNumberOfHoursCompensation(Id(28, 1), EmpDept, May10, May11));
        // Service 28-2 gives EmpDept no compensation on 10–11 May and returns 0 rather than
        // failing.
        Assert.Equal(0, scales.GetNumberOfHoursCompensation(Id(28, 2), EmpDept, May10, May11));
    }

    [Fact]
    public void TasksOpenMovementsAndProductionOfEmployees()
    {
        Assert.Equal([Id(33, 2), Id(33, 1)], tasks.GetEmployeeTaskManagementListDto([EmpDept]).Select(t => t.IdEmployeesTaskManagement));
        // May10 minus 9 days and plus 21 days spans 1 to 31 May.
        var open = tasks.GetTaskManagementEmployeeOrMachineMovementListDtoToClose([EmpDept], May10.AddDays(-9), May10.AddDays(21));
        Assert.Equal([Id(34, 1), Id(34, 2)], open.Select(m => m.IdTaskManagementEmployeesOrMachinesMovements));
        Assert.Equal([Id(35, 2), Id(35, 1)], tasks.GetTaskManagementProductionByDateAndEmployee(EmpDept, May10, May11).Select(p => p.IdTaskManagementProduction));
    }

    [Fact]
    public void EmptyEmployeeListsAnswerEmptyWithoutAQuery()
    {
        // No database can be reached with this string, so the results must come back empty without
        // opening a connection. The CapturedLog check then requires that no GenericRepository
        // entry was logged.
        var offline = new GenericRepository("not a connection string", new RepositoryAuditWriter(), new RepositoryCloudSyncWriter());
        var log = CapturedLog.Of(() =>
        {
            Assert.Empty(new ScheduleChangeRepository(offline).GetScheduleChangeRequestListDto([], May10, May11));
            Assert.Empty(new ScheduleChangeRepository(offline).GetScheduleChangeViewModel([], May10, May11));
            Assert.Empty(new ScaleRepository(offline).GetEmployeeScaleServiceListDto([]));
            Assert.Empty(new TaskManagementRepository(offline).GetEmployeeTaskManagementListDto([]));
            Assert.Empty(new TaskManagementRepository(offline).GetTaskManagementEmployeeOrMachineMovementListDtoToClose([], May10, May11));
        });
        Assert.DoesNotContain("GenericRepository", log);
    }
}
