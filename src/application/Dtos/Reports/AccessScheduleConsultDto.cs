using System;

namespace track.application.Dtos.Reports;

public class AccessScheduleConsultDto
{
    public Guid Id { get; set; }
    public int Code { get; set; }
    public string Name { get; set; }
    public string Device { get; set; }
    public string Schedule { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
