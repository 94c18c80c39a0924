using System;

namespace track.application.ReportViewModel;

public class ScaleReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string Department { get; set; }
    public string RhEmployeeNumber { get; set; }
    public string ProfileName { get; set; }
    public DateTime DataInit { get; set; }
    public DateTime DataEnd { get; set; }
}
