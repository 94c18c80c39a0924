/*
 * Checks the schedule queries against the read-side seed rows: schedule lists by department, a
 * schedule's departments and breaks, who is on a schedule on a date, change requests and sequence
 * elements. Lists drawn from shared tables are narrowed with Mine so that rows seeded elsewhere do
 * not change the expected results.
 */
using System;
using System.Linq;
using track.domain;
using track.infrastructure.data.Repositories;
using Xunit;
using static track.infrastructure.data.Tests.ReadSideSeed;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class ScheduleRepositoryTests
{
    private static readonly DateTime May1 = new(2030, 5, 1), May31 = new(2030, 5, 31);
    private readonly DatabaseFixture fixture;
    private readonly ScheduleRepository repository;

    public ScheduleRepositoryTests(DatabaseFixture fixture)
    {
        this.fixture = fixture;
        repository = new ScheduleRepository(fixture.NewRepository());
    }

    [Fact]
    public void SchedulesAllOrForDepartments()
    {
        // AppIdentifiers.idSchedules is kept alongside the seeded rows and appears in both calls,
        // whatever the department filter.
        var fixedId = AppIdentifiers.idSchedules;
        // An empty department list returns every schedule, SchedC included.
        Assert.Equal([SchedA, SchedB, SchedC, fixedId], repository.GetScheduleListDtos([]).Select(s => s.IdSchedules).Where(id => Mine(id) || id == fixedId));
        // Filtering by DeptA and Seed.Sales drops SchedC.
        Assert.Equal([SchedA, SchedB, fixedId], repository.GetScheduleListDtos([DeptA, Seed.Sales]).Select(s => s.IdSchedules).Where(id => Mine(id) || id == fixedId));
    }

    [Fact]
    public void DepartmentsAndBreaksOfASchedule()
    {
        Assert.Equal(DeptA, Assert.Single(repository.GetDepartmentListDtoBySchedule(SchedA)).IdDepartment);
        Assert.Equal([new TimeSpan(10, 0, 0), new TimeSpan(13, 0, 0)], repository.GetBreakListDtoBySchedule(SchedA).Select(b => b.ExitHour.TimeOfDay));
    }

    [Fact]
    public void EmployeesAndProfileSchedulesOnADate()
    {
        var date = new DateTime(2030, 5, 15);
        var employee = Assert.Single(repository.GetEmployeesOnScheduleOnDate(date, SchedA));
        Assert.Equal((EmpDept, 502, "Emp5 Dept", "Dept5 A"), (employee.IdEmployee, employee.Number, employee.Name, employee.DepartmentName));
        // Several profiles can have a schedule on a date, so the test picks the row for profile
        // Id(15, 1), which must be SchedA.
        Assert.Equal(SchedA, Assert.Single(repository.GetDateIdSchedules(date), p => p.IdProfile == Id(15, 1)).IdSchedule);
    }

    [Fact]
    public void ChangeRequestsAndChangesWithSchedules()
    {
        var changes = new ScheduleChangeRepository(fixture.NewRepository());
        Assert.Equal([Id(24, 1), Id(24, 2)], changes.GetScheduleChangeRequestListDto([EmpDept], May1, May31).Select(r => r.IdSchedulesChangesRequests));
        // Asking for both EmpDept and EmpSub still yields one change, paired with the names of its
        // schedules before and after.
        var change = Assert.Single(changes.GetScheduleChangeViewModel([EmpDept, EmpSub], May1, May31));
        Assert.Equal((Id(25, 1), "Sched5 A", "Sched5 B"), (change.ScheduleChange.IdSchedulesChanges, change.ScheduleBefore.Name, change.ScheduleAfter.Name));
    }

    [Fact]
    public void SequenceElementsWithSchedules()
    {
        var elements = new ScheduleSequenceRepository(fixture.NewRepository()).GetSsElementWithScheduleDtoByScheduleSequence(Id(27, 1));
        // Elements come ordered by Number, 1 then 2, each joined to its own schedule.
        Assert.Equal([(1, SchedA), (2, SchedB)], elements.Select(e => (e.SsElement.Number, e.Schedule.IdSchedules)));
    }
}
