using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

public class SsElementWithScheduleDto
{
    public SsElementDto SsElement { get; set; }
    public ScheduleDto Schedule { get; set; }
}
