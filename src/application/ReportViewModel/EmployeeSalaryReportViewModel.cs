using System;

namespace track.application.ReportViewModel;

public class EmployeeSalaryReportViewModel
{
    public Guid IdEmployees { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string RhEmployeeNumber { get; set; }
    public Guid IdDepartment { get; set; }
    public string DepName { get; set; }
    public decimal Total { get; set; }
    public string Date { get; set; }
}
