/*
 * Checks ReportRepository's access, people-count, dashboard, statistic and schedule-consult
 * queries against fixed seed rows. Each result is flattened to one string per row, so a changed
 * column, value or row order fails the test. xUnit runs the constructor once per test, so every
 * test gets its own ReportRepository over fixture.NewRepository(). Row ids come from Id, whose
 * first group is 6 followed by a hex table digit. Hours reads the 24 hourly pivot columns back by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Reports;
using track.infrastructure.data.Repositories;
using Xunit;

namespace track.infrastructure.data.Tests;

/// <summary>
/// The access, people-count and schedule reports over the 2031 rows of SeedData.sql's ReportRepository section.
/// </summary>
[Collection("database")]
public class ReportRepositoryAccessTests
{
    /// <summary>
    /// In this numbering employees are table 0, devices table 1 and visitors table 4. For example,
    /// GateB is 61000000-0000-0000-0000-000000000002.
    /// </summary>
    private static readonly Guid Rui = Id(0, 1), Sara = Id(0, 2), GateA = Id(1, 1), GateB = Id(1, 2), Vera = Id(4, 1), Vitor = Id(4, 2);
    private readonly ReportRepository reports;

    public ReportRepositoryAccessTests(DatabaseFixture fixture)
    {
        reports = new ReportRepository(fixture.NewRepository());
    }

    public static Guid Id(int table, int row)
    {
        // The table goes in as a single hex digit, so it must be 0 to 15. For example, Id(14, 1)
        // gives 6e000000-0000-0000-0000-000000000001.
        return new Guid($"6{table:x}000000-0000-0000-0000-{row:d12}");
    }

    // The non-zero hour columns of a pivot row as "hour=value".
    public static string Hours(object row, string format)
    {
        // Each property name comes from format and the hour 0 to 23, so "Hour{0:00}" reads Hour08
        // and "H{0}" reads H8. Each value must be a boxed int or the cast throws, and a missing
        // property makes GetValue throw. A row with 2 at hour 8 and 1 at hour 17 gives "8=2 17=1",
        // and an all-zero row gives an empty string.
        return string.Join(" ", Enumerable.Range(0, 24).Select(h => (h, v: (int)row.GetType().GetProperty(string.Format(format, h)).GetValue(row))).Where(x => x.v != 0).Select(x => $"{x.h}={x.v}"));
    }

    [Fact]
    public void AccessMovementReportsKeepAccessMovementsOfTheListedPeopleOrDevices()
    {
        // Movements at exactly 08:15 on the 10th and 09:00 on the 11th both come back, so both
        // ends of the window are inclusive here.
        DateTime from = new(2031, 1, 10, 8, 15, 0), to = new(2031, 1, 11, 9, 0, 0);

        Assert.Equal(["601 Rui Ops6 2031-01-10T08:15:00 Gate6A Saida", "601 Rui Ops6 2031-01-10T08:40:00 Gate6A Entrada", "601 Rui Ops6 2031-01-11T09:00:00 Gate6B Saida"],
            reports.GetReportAccessMovementsListDto([Rui], from, to).Select(r => $"{r.Number} {r.Name} {r.DepartmentName} {r.Date:s} {r.DeviceName} {r.MovimentDirection}"));
        Assert.Equal(["08:15:00 Hall6 Acesso concedido", "08:40:00 Hall6 Acesso negado", "09:00:00 Dock6 Acesso concedido"],
            reports.GetReportAccessEmployeeMovementsListDto([Rui], from, to).Select(r => $"{r.Date.TimeOfDay} {r.Location} {r.MovimentsType}"));
        // With the device list [GateA], Rui's Gate6B exit drops out, and so does his denied 08:40
        // movement at Gate6A. Rows still come Rui first although Sara is listed first.
        Assert.Equal([$"{Rui} 601 08:15:00 Gate6A Saida", $"{Sara} 602 17:30:00 Gate6A Entrada"],
            reports.GetReportAccessEmployeeMovementsListDto([Sara, Rui], from, to, [GateA]).Select(r => $"{r.IdEmployees} {r.Number} {r.Date.TimeOfDay} {r.DeviceName} {r.MovimentDirection}"));
        Assert.Equal(["Rui 08:15:00 Acesso concedido Hall6", "Rui 08:40:00 Acesso negado Hall6", "Sara 17:30:00 Acesso concedido Hall6"],
            reports.GetReportAccessDeviceMovementsListDto([GateA], from, to).Select(r => $"{r.Name} {r.Date.TimeOfDay} {r.MovimentsType} {r.Location}"));
        Assert.Equal([$"{Vera} 61 Vera Acme6 Acesso concedido Saida card61 2031-01-10T10:00:00 Gate6A Hall6"],
            reports.GetReportAccessVisitorsMovementsListDto([Vera], from, to).Select(r => $"{r.IdVisitors} {r.Number} {r.Name} {r.Company} {r.MovimentsType} {r.MovimentDirection} {r.InfoString} {r.Date:s} {r.DeviceName} {r.Location}"));
    }

    [Fact]
    public void DeviceHourReportPivotsAccessMovementsIntoHoursByMovementType()
    {
        // The window covers all of the 10th and 11th. Each row is one device on one day, and the
        // option decides which movements are counted.
        string Pivot(int option) => string.Join(" | ", reports.GetReportAccessDeviceHourListDto([GateA, GateB], new DateTime(2031, 1, 10), new DateTime(2031, 1, 11, 23, 59, 59), option)
            .Select(r => $"{r.IdDevice == GateA} {r.DeviceName} {r.Day:s} {Hours(r, "Hour{0:00}")} {r.TotalDay}"));

        // Tracing the movements above: option 0 counts all three at Gate6A on the 10th (08:15 and
        // 08:40 in hour 8, 17:30 in hour 17). Option 1 counts only the two granted ones. Option 2
        // counts only the denied 08:40, which also removes the Gate6B row, since that row has no
        // denied movement.
        Assert.Equal("True Gate6A 2031-01-10T00:00:00 8=2 17=1 3 | False Gate6B 2031-01-11T00:00:00 9=1 1", Pivot(0));
        Assert.Equal("True Gate6A 2031-01-10T00:00:00 8=1 17=1 2 | False Gate6B 2031-01-11T00:00:00 9=1 1", Pivot(1));
        Assert.Equal("True Gate6A 2031-01-10T00:00:00 8=1 1", Pivot(2));
    }

    [Fact]
    public void EvacuationListsThoseWhoseLastMovementIsAGrantedExitWithVisitorsWhenAsked()
    {
        List<ReportAccessEvacuationDto> Evacuation(bool visitors) => reports.GetReportAccessEvacuationListDto([Rui, Sara], new DateTime(2031, 1, 10), new DateTime(2031, 1, 11, 23, 59, 59), [GateA, GateB], visitors);

        var employee = $"{Rui} 601 Rui Ops6 Acesso concedido 2031-01-11T09:00:00 Gate6B";
        // Sara's last movement is an entry, so she is absent. Rui appears with his granted 09:00
        // exit at Gate6B on the 11th, not his earlier exit on the 10th.
        Assert.Equal([employee], Evacuation(false).Select(r => $"{r.IdEmployees} {r.Number} {r.Name} {r.DepartmentName} {r.Type} {r.Date:s} {r.DeviceName}"));
        // Asking for visitors adds Vera's granted 10:00 exit. She has no department, hence the
        // double space.
        Assert.Equal([$"{Vera} 61 Vera  Acesso concedido 2031-01-10T10:00:00 Gate6A", employee],
            Evacuation(true).Select(r => $"{r.IdEmployees} {r.Number} {r.Name} {r.DepartmentName} {r.Type} {r.Date:s} {r.DeviceName}"));
    }

    [Fact]
    public void DashboardCountsFilterByDeviceOrZonesAndZoneCapacityLogsTellTheirStatus()
    {
        DateTime from = new(2031, 2, 1), to = new(2031, 2, 1, 23, 59, 59);
        string Row(DashboardCountPeopleDto r) => $"{r.IdCountPeople} {r.IdDevices} {r.IdAccessZones} {r.EntryValue} {r.ExitValue} {r.RegisterDate:s} {r.Device} {r.Zone}";

        // A device with an empty zone list selects by device, and a null device with zone Id(6, 2)
        // selects by zone. Each call gives one count row of table 7.
        Assert.Equal([$"{Id(7, 1)} {GateA} {Id(6, 1)} 5 1 2031-02-01T08:00:00 Gate6A Zone6A"], reports.GetDashboardCountPeopleListDto(from, to, GateA, []).Select(Row));
        Assert.Equal([$"{Id(7, 2)} {GateB} {Id(6, 2)} 2 0 2031-02-01T09:00:00 Gate6B Zone6B"], reports.GetDashboardCountPeopleListDto(from, to, null, [Id(6, 2)]).Select(Row));
        // Status 1 goes with a full zone (10 of 10) and status 0 with a free one (3 of 10). The
        // 12:00 log comes before the 08:00 one.
        Assert.Equal(["1 10/10 12:00:00 12:30:00 Zone6A Lotação máxima atingida", "0 3/10 08:00:00 08:00:00 Zone6A Lotação livre"],
            reports.GetReportAccessZonesCapacityListDto([Id(6, 1)], from, to).Select(r => $"{r.Status} {r.ActualCapacity}/{r.ActualMaxCapacity} {r.CreatedAt.TimeOfDay} {r.UpdatedAt.TimeOfDay} {r.Name} {r.StatusText}"));
    }

    /// <summary>
    /// Type 3 is types 1 and 2 added per hour. For Gate6A on the 1st, hour 8 is 3 + 1 = 4 and the
    /// total is 7 + 3 = 10. A device-day with nothing to count stays as a row with total 0. The
    /// by-day report adds the devices together, so for type 1, hour 8 on the 1st is 3 + 1 = 4.
    /// </summary>
    [Theory]
    [InlineData(1, "2031-02-01 Gate6A 8=3 9=4 7|2031-02-01 Gate6B 8=1 1|2031-02-02 Gate6A 10=7 7", "2031-02-01 8=4 9=4 8|2031-02-02 10=7 7")]
    [InlineData(2, "2031-02-01 Gate6A 8=1 9=2 3|2031-02-01 Gate6B 8=5 5|2031-02-02 Gate6A  0", "2031-02-01 8=6 9=2 8|2031-02-02  0")]
    [InlineData(3, "2031-02-01 Gate6A 8=4 9=6 10|2031-02-01 Gate6B 8=6 6|2031-02-02 Gate6A 10=7 7", "2031-02-01 8=10 9=6 16|2031-02-02 10=7 7")]
    public void CountPeopleReportsSumEntriesExitsOrBothPerHourAndDay(int type, string perDevice, string perDay)
    {
        DateTime from = new(2031, 2, 1), to = new(2031, 2, 2, 23, 59, 59);

        Assert.Equal(perDevice, string.Join("|", reports.GetReportCountPeopleListDto([GateA, GateB], from, to, type).Select(r => $"{r.Date} {r.DeviceName} {Hours(r, "H{0}")} {r.Total}")));
        Assert.Equal(perDay, string.Join("|", reports.GetReportCountPeopleByDayListDto([GateA, GateB], from, to, type).Select(r => $"{r.Date} {Hours(r, "H{0}")} {r.Total}")));
    }

    [Fact]
    public void DistinctEntriesCountEachEmployeeOncePerZoneOrDeviceAndStatisticsAreReadByDay()
    {
        DateTime from = new(2031, 4, 2), to = new(2031, 4, 2, 23, 59, 59);

        // Area6 totals 2 while each Gate6 device totals 1. Devices are ordered by name so the
        // check does not depend on the query's row order.
        Assert.Equal(2, reports.GetTotalDistinctEntriesByZones(from, to).Single(z => z.Name == "Area6").Total);
        Assert.Equal([1, 1], reports.GetTotalDistinctEntriesByDevices(from, to).Where(d => d.Name.StartsWith("Gate6")).OrderBy(d => d.Name).Select(d => d.Total));
        // Passing 15:00 rather than midnight checks that the statistic of 2031-05-03 is matched by
        // its day.
        Assert.Equal(Id(14, 1), reports.GetStatisticListDtoByDate(new DateTime(2031, 5, 3, 15, 0, 0)).IdStatistics);
    }

    [Fact]
    public void AccessScheduleConsultListsPeopleAndGroupsWithOrWithoutATimeZoneSchedule()
    {
        // The listing spans every seeded row, so it is narrowed to these ids. Rows with a schedule
        // carry table-13 ids rather than the person's id, which is why those ids are included.
        var mine = new[] { Rui, Sara, Vera, Vitor, Id(13, 1), Id(13, 2), Id(13, 3) };
        // StartDate is formatted but EndDate is appended raw. An empty end date therefore leaves
        // nothing, and rows without a schedule end in spaces.
        string[] Listing(int option) => reports.GetAccessScheduleConsultListDto(option).Where(r => mine.Contains(r.Id))
            .Select(r => $"{r.Id} {r.Code} {r.Name} {r.Device} {r.Schedule} {r.StartDate:yyyy-MM-dd}{r.EndDate}").ToArray();

        // Each even option lists rows with a device and the TZ6 schedule, and the odd option after
        // it lists rows without one. Options 0 and 1 are employees, 2 and 3 visitors, and 4 and 5
        // groups with code 0. Option 6 returns no rows at all.
        Assert.Equal([$"{Id(13, 1)} 601 Rui Gate6A TZ6 2031-01-01"], Listing(0));
        Assert.Equal([$"{Sara} 602 Sara   "], Listing(1));
        Assert.Equal([$"{Id(13, 2)} 62 Vitor Gate6A TZ6 2031-01-01"], Listing(2));
        Assert.Equal([$"{Vera} 61 Vera   "], Listing(3));
        Assert.Equal([$"{Id(13, 3)} 0 Group6A Gate6B TZ6 2031-01-01"], Listing(4));
        Assert.Equal([$"{Id(13, 2)} 0 Group6B   "], Listing(5));
        Assert.Empty(reports.GetAccessScheduleConsultListDto(6));
    }
}
