/*
 * Holds only a role id and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class RoleDto
{
    public Guid IdRoles { get; set; }
    public DateTime? DeletedAt { get; set; }
}
