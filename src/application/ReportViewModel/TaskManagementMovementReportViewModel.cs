using System;

namespace track.application.ReportViewModel;

public class TaskManagementMovementReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string DepName { get; set; }
    public string RhEmployeeNumber { get; set; }
    public string MtName { get; set; }
    public string TaskName { get; set; }
    public DateTime Date { get; set; }
    public string Justification { get; set; }
    public string DeviceName { get; set; }
}
