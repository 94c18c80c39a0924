using System;

namespace track.application.Dtos.Reports;

public class ReportAccessZonesCapacityDto
{
    public int Status { get; set; }
    public int ActualCapacity { get; set; }
    public int ActualMaxCapacity { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public string Name { get; set; }
    public string StatusText { get; set; }
}
