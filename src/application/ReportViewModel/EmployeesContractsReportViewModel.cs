using System;

namespace track.application.ReportViewModel;

public class EmployeesContractsReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string RhEmployeeNumber { get; set; }
    public Guid IdDepartment { get; set; }
    public string Department { get; set; }
    public DateTime EndDate { get; set; }
    public string ContractName { get; set; }
}
