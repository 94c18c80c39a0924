/*
 * Holds one vacation entry for an employee: start and end dates, a day count, notes, two approval
 * flags, two type Guids and audit times.
 */
using System;
using track.domain;

namespace track.domain.Entities;

[TableName("Vacations")]
public class VacationDto
{
    public Guid IdVacations { get; set; }
    public Guid IdEmployees { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// A float, so a count such as 2.5 days fits.
    /// </summary>
    public float NumberDays { get; set; }
    public string Observations { get; set; }
    public bool Approved { get; set; }
    public Guid TypeVacation { get; set; }
    public Guid IdVacationsType { get; set; }
    public bool ApprovedBySuperior { get; set; }
    public DateTime? DateOfProccess { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
}
