/*
 * Holds a production record's id, an employee id, a start date and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class TaskManagementProductionDto
{
    public Guid IdTaskManagementProduction { get; set; }
    public Guid IdEmployees { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? DeletedAt { get; set; }
}
