using System;

namespace track.application.ViewModels;

public class EmployeViewModel
{
    public Guid IdEmployee { get; set; }
    public int Number { get; set; }
    public string Name { get; set; }
    public string DepartmentName { get; set; }
    public string PhotoUrl { get; set; }
}
