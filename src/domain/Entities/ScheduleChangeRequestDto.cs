/*
 * Holds a request for a date naming two target employee ids, with Status and StatusSuperior as
 * plain integers.
 */
using System;

namespace track.domain.Entities;

public class ScheduleChangeRequestDto
{
    public Guid IdSchedulesChangesRequests { get; set; }
    public Guid IdEmployeesTarget1 { get; set; }
    public Guid IdEmployeesTarget2 { get; set; }
    public DateTime Date { get; set; }
    public int Status { get; set; }
    public int StatusSuperior { get; set; }
    public DateTime? DeletedAt { get; set; }
}
