using System;

namespace track.application.ReportViewModel;

public class ScheduleChangesReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string Department { get; set; }
    public string RhEmployeeNumber { get; set; }
    public string TypeChange { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public string Date { get; set; }
}
