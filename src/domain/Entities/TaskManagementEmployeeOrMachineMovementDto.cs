/*
 * Records an employee id, the employee id that started it, a start date, a Done flag and a
 * nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class TaskManagementEmployeeOrMachineMovementDto
{
    public Guid IdTaskManagementEmployeesOrMachinesMovements { get; set; }
    public Guid IdEmployees { get; set; }
    public Guid IdEmployeesThatStarted { get; set; }
    public DateTime StartDate { get; set; }
    public bool Done { get; set; }
    public DateTime? DeletedAt { get; set; }
}
