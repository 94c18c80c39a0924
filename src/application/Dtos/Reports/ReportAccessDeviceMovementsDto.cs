using System;

namespace track.application.Dtos.Reports;

public class ReportAccessDeviceMovementsDto
{
    public Guid IdEmployees { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string DepartmentName { get; set; }
    public DateTime Date { get; set; }
    public string DeviceName { get; set; }
    public string MovimentDirection { get; set; }
    public string Location { get; set; }
    public string MovimentsType { get; set; }
}
