/*
 * A schedule's id and name, a flag for all departments, and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class ScheduleDto
{
    public Guid IdSchedules { get; set; }
    public string Name { get; set; }
    public bool AvailableToAllDepartments { get; set; }
    public DateTime? DeletedAt { get; set; }
}
