using System;

namespace track.domain.Entities;

public class BreakDto
{
    public Guid IdBreaks { get; set; }
    public Guid IdSchedules { get; set; }
    public Guid BreakType { get; set; }
    public DateTime ExitHour { get; set; }
    public DateTime? DeletedAt { get; set; }
}
