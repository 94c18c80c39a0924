using System;

namespace track.domain.Entities;

public class DepartmentDto
{
    public Guid IdDepartment { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
