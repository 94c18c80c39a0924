using System;

namespace track.application.ReportViewModel;

public class RegisterEmployeesReportViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string NameDepartment { get; set; }
    public string RhEmployeeNumber { get; set; }
    public int Password { get; set; }
    public int Card { get; set; }
    public int FingerPrint { get; set; }
    public int Face { get; set; }
    public int FaceVisibleLight { get; set; }
    public int BioPhoto { get; set; }
    public int Palm { get; set; }
}
