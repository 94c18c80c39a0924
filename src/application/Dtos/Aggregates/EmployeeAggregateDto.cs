using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

public class EmployeeAggregateDto
{
    public EmployeeDto Employee { get; set; }
    public DepartmentDto Department { get; set; }
    public CityDto City { get; set; }
    public ProfileDto Profile { get; set; }
}
