/*
 * Holds a name and string value tied to an employee id, with creation, update and deletion times.
 */
using System;
using track.domain;

namespace track.domain.Entities;

[TableName("EmployeesParameters")]
public class EmployeeParameterDto
{
    /// <summary>
    /// Starts as a new random Guid unless one is assigned.
    /// </summary>
    public Guid IdEmployeeParameters { get; set; } = Guid.NewGuid();
    public Guid IdEmployees { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
}
