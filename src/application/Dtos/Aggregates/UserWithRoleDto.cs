using track.domain.Entities;

namespace track.application.Dtos.Aggregates;

public class UserWithRoleDto
{
    public UserDto User { get; set; }
    public RoleDto Role { get; set; }
}
