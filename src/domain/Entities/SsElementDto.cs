/*
 * Ties a schedule id to an IdScheduleSequence value with an integer Number and a nullable deletion
 * time.
 */
using System;

namespace track.domain.Entities;

public class SsElementDto
{
    public Guid IdSSElement { get; set; }
    public Guid IdScheduleSequence { get; set; }
    public Guid IdSchedule { get; set; }
    public int Number { get; set; }
    public DateTime? DeletedAt { get; set; }
}
