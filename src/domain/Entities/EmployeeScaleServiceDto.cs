/*
 * Links an employee id to an Id_ScalesServices value from StartDate, with a nullable deletion
 * time.
 */
using System;

namespace track.domain.Entities;

public class EmployeeScaleServiceDto
{
    public Guid IdEmployeesScalesServices { get; set; }
    public Guid IdEmployees { get; set; }
    public Guid Id_ScalesServices { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? DeletedAt { get; set; }
}
