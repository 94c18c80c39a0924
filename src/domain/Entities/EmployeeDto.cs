using System;

namespace track.domain.Entities;

public class EmployeeDto
{
    public Guid IdEmployees { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public Guid IdDepartment { get; set; }
    public Guid City { get; set; }
    public int TypeOfApproval { get; set; }
    public bool Enable { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string RhEmployeeNumber { get; set; }
    public int Gender { get; set; }
    public int MaritalStatus { get; set; }
    public DateTime DateBirth { get; set; }
    public DateTime JoinDate { get; set; }
    public string IdentityTicket { get; set; }
    public DateTime IdentityTicketDate { get; set; }
    public string FiscalNumber { get; set; }
    public string SocialSecurity { get; set; }
    public string Address { get; set; }
    public string PostalCode { get; set; }
    public string CompanyMobilePhone { get; set; }
    public string CompanyEmail { get; set; }
    public DateTime ExitDate { get; set; }
    public Guid IdProfile { get; set; }
    public Guid IdentityTicketCity { get; set; }
    public Guid PassportCountry { get; set; }
    public Guid Nationality { get; set; }
    public Guid Country { get; set; }
    public Guid IdAcademicDegree { get; set; }
    public string Password { get; set; }
}
