using System;

namespace track.application.Dtos.Reports;

public class ReportAccessVisitorsMovementsDto
{
    public Guid IdVisitors { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string Company { get; set; }
    public string MovimentsType { get; set; }
    public string MovimentDirection { get; set; }
    public string InfoString { get; set; }
    public DateTime Date { get; set; }
    public string DeviceName { get; set; }
    public string Location { get; set; }
}
