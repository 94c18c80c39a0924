/*
 * Checks the employee-side reports of ReportRepository against the seed rows, flattening each row
 * to a pipe- or space-separated string. A static using brings in Id from
 * ReportRepositoryAccessTests, so both classes use the same id numbering. Several calls pass Sara
 * before Rui yet expect Rui first, so the output order does not follow the input list. Some
 * reports drop employees without data, while the custom export keeps them with default values.
 */
using System;
using System.Linq;
using track.application.ReportViewModel;
using track.infrastructure.data.Repositories;
using Xunit;
using static track.infrastructure.data.Tests.ReportRepositoryAccessTests;

namespace track.infrastructure.data.Tests;

/// <summary>
/// The employee, warning and request reports over the 2031 rows of SeedData.sql's ReportRepository section.
/// </summary>
[Collection("database")]
public class ReportRepositoryEmployeeTests
{
    /// <summary>
    /// Ops is the table-2 id expected as Rui's IdDepartment beside the name Ops6.
    /// </summary>
    private static readonly Guid Rui = Id(0, 1), Sara = Id(0, 2), Ops = Id(2, 1);
    private readonly ReportRepository reports;

    public ReportRepositoryEmployeeTests(DatabaseFixture fixture)
    {
        reports = new ReportRepository(fixture.NewRepository());
    }

    [Fact]
    public void SalaryContractAndCustomExportReportsSumAndPickTheLatestRecords()
    {
        // Only Rui has a row for March 2031. Sara yields no row rather than a zero row, and Date
        // holds only the year and month.
        var salary = Assert.Single(reports.GetEmployeeSalaryReportViewModelList([Sara, Rui], new DateTime(2031, 3, 15)));
        Assert.Equal($"{Rui}|601|Rui|RH601|{Ops}|Ops6|2031-03", $"{salary.IdEmployees}|{salary.Number}|{salary.Name}|{salary.RhEmployeeNumber}|{salary.IdDepartment}|{salary.DepName}|{salary.Date}");
        Assert.Equal(1200.75m, salary.Total);

        // Asked on 2032-01-01, the report still lists Rui's Term6 contract that ended on
        // 2031-06-30. Sara has no row.
        Assert.Equal([$"{Rui}|601|Rui|RH601|{Ops}|Ops6|2031-06-30|Term6"], reports.GetEmployeesContractsReportViewModelList([Sara, Rui], new DateTime(2032, 1, 1))
            .Select(c => $"{c.IdEmployee}|{c.Number}|{c.Name}|{c.RhEmployeeNumber}|{c.IdDepartment}|{c.Department}|{c.EndDate:yyyy-MM-dd}|{c.ContractName}"));

        var export = reports.GetEmployeesCustomExport([Sara, Rui]);
        // The export keeps Sara, filling her missing data with 0, empty text and 1900-01-01. Rui's
        // training 0100:45 equals his 100:00 of 2031 plus the 00:45 of 2030, with the hours padded
        // to four digits.
        Assert.Equal([$"{Rui}|601|Rui|Masculino|Casado|RH601|Ops6|Master6|Portuguese6|Lisbon|23|45|0100:45|Term6|2030-01-01|Analyst6", $"{Sara}|602|Sara|Feminino|União de fato|RH602|Lab6|Master6|Portuguese6|Lisbon|0|0|0||1900-01-01|"],
            export.Select(e => $"{e.IdEmployee}|{e.Number}|{e.Name}|{e.Gender}|{e.MaritalStatus}|{e.RhEmployeeNumber}|{e.Department}|{e.AcademicDegreeName}|{e.NationalityName}|{e.CityName}|{e.Vacations}|{e.HoursPackage}|{e.Training}|{e.ContractName}|{e.ContractDate:yyyy-MM-dd}|{e.Category}"));
        Assert.Equal([200.25m, 0m], export.Select(e => e.Salary));
    }

    [Fact]
    public void EmployeesDataChangedFiltersByApprovalAndDeletionInTheAskedOrder()
    {
        // Only Rui's and Sara's changes are kept. Joining their field names makes the order of the
        // list part of the check.
        string Changes(bool approved, bool deleted, string order) => string.Join(" ", reports.GetEmployeesDataChanged(approved, deleted, order).Where(c => c.IdEmployee == Rui || c.IdEmployee == Sara).Select(c => c.NameField));

        var change = Assert.Single(reports.GetEmployeesDataChanged(true, false, "ASC"), c => c.IdEmployee == Rui);
        Assert.Equal($"{Id(10, 1)}|601|Rui|Ops6|phone|911|910|True|2031-03-02T09:00:00|Admin6",
            $"{change.IdEmployeesDataChanged}|{change.Number}|{change.Name}|{change.Department}|{change.NameField}|{change.Value}|{change.OldValue}|{change.Approved}|{change.Date:s}|{change.UserName}");
        // The order argument is matched ignoring case and surrounding spaces: "asc" gives phone
        // then email, and " desc " reverses them.
        Assert.Equal("phone email", Changes(true, true, "asc"));
        Assert.Equal("email phone", Changes(true, true, " desc "));
        // A null order is accepted. With both flags false, Sara's change comes back with Approved
        // False and user name sara6.
        Assert.Equal("sara6 False", string.Join(" ", reports.GetEmployeesDataChanged(false, false, null).Where(c => c.IdEmployee == Sara).Select(c => $"{c.UserName} {c.Approved}")));
    }

    [Fact]
    public void SuperiorSubordinateAndChangeHistoryReportsFollowTheSuperiorLinks()
    {
        // With true only Rui returns, with Sara (602) as his superior. With false only Sara
        // returns, with NumberSup 0 and an empty superior name.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|602|Sara"], reports.GetEmployeesSuperiorReportViewModelList([Rui, Sara], true)
            .Select(e => $"{e.IdEmployee}|{e.Number}|{e.Name}|{e.Department}|{e.RhEmployeeNumber}|{e.NumberSup}|{e.NameSup}"));
        Assert.Equal([$"{Sara}|602|Sara|Lab6|0|"], reports.GetEmployeesSuperiorReportViewModelList([Rui, Sara], false).Select(e => $"{e.IdEmployee}|{e.Number}|{e.Name}|{e.Department}|{e.NumberSup}|{e.NameSup}"));
        // Looking up Sara's subordinates finds Rui, mirroring the superior link above.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|602|Sara"], reports.GetEmployeesSubordinateReportViewModelList([Sara])
            .Select(e => $"{e.IdEmployee}|{e.Number}|{e.Name}|{e.Department}|{e.RhEmployeeNumber}|{e.NumberSup}|{e.NameSup}"));
        string History(EmployeeChangeHistory h) => $"{h.Number}|{h.Name}|{h.Department}|{h.RelatedNumber}|{h.RelatedName}|{h.StartDate:yyyy-MM-dd}|{h.EndDate:yyyy-MM-dd}|{h.Type}";
        // In January, Rui's department change is kept even though it ends on 2031-02-01. His
        // superior link has no end date, so that column is empty. Department rows give 0 as the
        // related number and the other department's name.
        Assert.Equal(["601|Rui|Ops6|0|Lab6|2031-01-02|2031-02-01|Departamento", "601|Rui|Ops6|602|Sara|2031-01-05||Chefia", "602|Sara|Lab6|601|Rui|2031-01-06|2031-01-20|Chefia"],
            reports.GetEmployeeChangeHistoryDto([Rui, Sara], new DateTime(2031, 1, 1), new DateTime(2031, 1, 31)).Select(History));
        // Narrowing the window to 1–3 January keeps the change of the 2nd and drops the superior
        // link starting on the 5th.
        Assert.Equal(["601|Rui|Ops6|0|Lab6|2031-01-02|2031-02-01|Departamento"], reports.GetEmployeeChangeHistoryDto([Rui], new DateTime(2031, 1, 1), new DateTime(2031, 1, 3)).Select(History));
    }

    [Fact]
    public void RegisterScaleScheduleChangeAndTaskReportsListTheEmployeesRecords()
    {
        // The seven digits are Password, Card, FingerPrint, Face, FaceVisibleLight, BioPhoto and
        // Palm in that order. Rui's 1101010 has the first, second, fourth and sixth set.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|1101010", $"{Sara}|602|Sara|Lab6|RH602|0010101"], reports.GetRegisterEmployeesReport([Sara, Rui])
            .Select(e => $"{e.IdEmployee}|{e.Number}|{e.Name}|{e.NameDepartment}|{e.RhEmployeeNumber}|{e.Password}{e.Card}{e.FingerPrint}{e.Face}{e.FaceVisibleLight}{e.BioPhoto}{e.Palm}"));
        // The window 15 June to 15 July overlaps two profiles: the one ending 30 June and the one
        // starting 1 July. Both are listed in date order.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|Shift6|2031-01-01|2031-06-30", $"{Rui}|601|Rui|Ops6|RH601|Night6|2031-07-01|2031-12-31"],
            reports.GetScaleReportViewModelList([Rui], new DateTime(2031, 6, 15), new DateTime(2031, 7, 15))
                .Select(s => $"{s.IdEmployee}|{s.Number}|{s.Name}|{s.Department}|{s.RhEmployeeNumber}|{s.ProfileName}|{s.DataInit:yyyy-MM-dd}|{s.DataEnd:yyyy-MM-dd}"));
        // A change dated 2031-03-07 is found by a window starting that same day, so the start is
        // inclusive.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|Horário|Day6|Late6|2031-03-07"], reports.GetScheduleChangesReportViewModelList([Rui], new DateTime(2031, 3, 7), new DateTime(2031, 3, 31))
            .Select(s => $"{s.IdEmployee}|{s.Number}|{s.Name}|{s.Department}|{s.RhEmployeeNumber}|{s.TypeChange}|{s.OldValue}|{s.NewValue}|{s.Date}"));
        // Sara is asked for too but has no task movement on 2 April, so only Rui's row comes back.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|Entrada|Assembly6|2031-04-02T10:00:00|job6|Gate6A"], reports.GetTaskManagementMovementReportViewModelList([Rui, Sara], new DateTime(2031, 4, 2), new DateTime(2031, 4, 2, 23, 59, 59))
            .Select(t => $"{t.IdEmployee}|{t.Number}|{t.Name}|{t.DepName}|{t.RhEmployeeNumber}|{t.MtName}|{t.TaskName}|{t.Date:s}|{t.Justification}|{t.DeviceName}"));
    }

    [Fact]
    public void TrainingAccumulatedByYearKeepsEveryDigitOfTheHours()
    {
        // Sara has no 2031 training and is left out. Rui's 100:00 keeps all three hour digits, and
        // 2030 shows the two-digit 00:45.
        var t = Assert.Single(reports.GetTrainingAccumulatedByYear([Sara, Rui], 2031));
        Assert.Equal($"{Rui}|601|Rui|Ops6|RH601|100:00", $"{t.IdEmployee}|{t.Number}|{t.Name}|{t.DepName}|{t.RhEmployeeNumber}|{t.TotalStr}");
        Assert.Equal("00:45", Assert.Single(reports.GetTrainingAccumulatedByYear([Rui], 2030)).TotalStr);
    }

    [Fact]
    public void WarningsReportListsDocumentReadersAndWarningsWithoutDocumentsOptionallyByEmployee()
    {
        Guid[] warnings = [Id(14, 1), Id(14, 2)];
        DateTime from = new(2031, 6, 1), to = new(2031, 6, 30);
        string Row(WarningDocumentEmployeeReportViewModel w) =>
            $"{w.IdEmployee}|{w.Number}|{w.Name}|{w.Department}|{w.RhEmployeeNumber}|{w.Title}|{w.DocumentName}|{w.Download}|{w.DateDownload:yyyy-MM-dd}|{w.Readed}|{w.DateReaded:yyyy-MM-dd}";

        // Rui's Notice6 warning has no document, so its name and download date are empty.
        // DateReaded, which is not nullable, shows the DateTime default 0001-01-01. Sara has
        // neither downloaded nor read Policy6.
        Assert.Equal([$"{Rui}|601|Rui|Ops6|RH601|Notice6||False||False|0001-01-01", $"{Rui}|601|Rui|Ops6|RH601|Policy6|doc6.pdf|True|2031-06-02|True|2031-06-03", $"{Sara}|602|Sara|Lab6|RH602|Policy6|doc6.pdf|False||False|0001-01-01"],
            reports.GetWarningsDocumentsEmployeesByWarnings([.. warnings], null, from, to).Select(Row));
        // Filtering to Sara leaves only her Policy6 row.
        Assert.Equal([$"{Sara}|602|Sara|Lab6|RH602|Policy6|doc6.pdf|False||False|0001-01-01"], reports.GetWarningsDocumentsEmployeesByWarnings([.. warnings], [Sara], from, to).Select(Row));
    }

    [Fact]
    public void TrackingRequestsJoinTheirVacationAbsenceOrMovementByRequestOrOccurrenceDateAndNameApproversAndDeleters()
    {
        // byOccurrence chooses which date the April window applies to: false uses DateRequest and
        // true uses DateType.
        string Requests(bool byOccurrence) => string.Join(" / ", reports.GetTrackingRequestConsultViewModelList([Rui], new DateTime(2031, 4, 1), new DateTime(2031, 4, 30), byOccurrence)
            .Select(r => $"{r.IdTrackingRequests}|{r.TypeOfTrackingCode}|{r.IdGeneral}|{r.IdEmployeesRequest == Rui}|{r.Number}|{r.Name}|{r.NumberEmployeesWhoMadeTheRequest}|{r.NameEmployeesWhoMadeTheRequest}|{r.DateRequest:s}|{r.ApprovedRejected}|{r.NameEmployeeApproveDisplay}|{r.Deleted}|{r.NameEmployeeDeletedDisplay}|{r.DateType:s}|{r.Notes}"));

        var movement = $"{Id(15, 3)}|moviments|{Id(3, 6)}|True|601|Rui|601|Rui|2031-04-03T10:00:00|||||2031-04-02T10:00:00|job6";
        // By request date, the vacation Sara made for Rui on 1 April (for 10 July) and the
        // movement of 3 April are in. The absence requested on 1 July is out. Approver names are
        // joined with "; ".
        Assert.Equal($"{Id(15, 1)}|vacations|{Id(15, 1)}|True|601|Rui|602|Sara|2031-04-01T10:00:00|approved|Sara; Rui|||2031-07-10T00:00:00| / {movement}", Requests(false));
        // By occurrence, the movement of 2 April and the absence of 15 April are in, and the
        // vacation of 10 July is out. In both runs the rows follow the date being filtered on.
        Assert.Equal($"{movement} / {Id(15, 2)}|absences|{Id(15, 1)}|True|601|Rui|601|Rui|2031-07-01T10:00:00|||deleted|Sara|2031-04-15T00:00:00|Doctor6", Requests(true));
    }
}
