/*
 * A task's id, code and name, a required cost-center id, an optional machine id and a deletion
 * time.
 */
using System;

namespace track.domain.Entities;

public class TaskManagementDto
{
    public Guid IdTaskManagement { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public Guid IdCostCenter { get; set; }
    public Guid? IdMachine { get; set; }
    public DateTime? DeletedAt { get; set; }
}
