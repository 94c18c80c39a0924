using System;

namespace track.application.ReportViewModel;

public class EmployeeChangeHistory
{
    public int Number { get; set; }
    public string Name { get; set; }
    public string Department { get; set; }
    public int RelatedNumber { get; set; }
    public string RelatedName { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string Type { get; set; }
}
