/*
 * Records an employee id with before and after schedule ids, a Date, separate Year, Month and Day
 * integers, and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class ScheduleChangeDto
{
    public Guid IdSchedulesChanges { get; set; }
    public Guid IdEmployee { get; set; }
    public Guid IdScheduleBefore { get; set; }
    public Guid IdScheduleAfter { get; set; }
    public DateTime Date { get; set; }
    public DateTime? DeletedAt { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
}
