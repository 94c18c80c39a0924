using System;

namespace track.application.ReportViewModel;

public class TrainingReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string DepName { get; set; }
    public string RhEmployeeNumber { get; set; }
    public string TotalStr { get; set; }
}
