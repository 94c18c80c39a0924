/*
 * Holds only a statistics id, a date and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class StatisticDto
{
    public Guid IdStatistics { get; set; }
    public DateTime Date { get; set; }
    public DateTime? DeletedAt { get; set; }
}
