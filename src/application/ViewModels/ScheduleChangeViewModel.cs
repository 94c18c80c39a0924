using track.domain.Entities;

namespace track.application.ViewModels;

public class ScheduleChangeViewModel
{
    public ScheduleChangeDto ScheduleChange { get; set; }
    public ScheduleDto ScheduleBefore { get; set; }
    public ScheduleDto ScheduleAfter { get; set; }
}
