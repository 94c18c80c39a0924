using System;

namespace track.application.ReportViewModel;

public class WarningDocumentEmployeeReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string Department { get; set; }
    public string RhEmployeeNumber { get; set; }
    public string Title { get; set; }
    public string DocumentName { get; set; }
    public bool Download { get; set; }
    public DateTime? DateDownload { get; set; }
    public bool Readed { get; set; }
    public DateTime DateReaded { get; set; }
}
