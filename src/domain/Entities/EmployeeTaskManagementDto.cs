/*
 * Pairs an employee id with an IdTaskManagement value, plus a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class EmployeeTaskManagementDto
{
    public Guid IdEmployeesTaskManagement { get; set; }
    public Guid IdEmployees { get; set; }
    public Guid IdTaskManagement { get; set; }
    public DateTime? DeletedAt { get; set; }
}
