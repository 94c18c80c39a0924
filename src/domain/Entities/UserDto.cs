/*
 * Holds a user's two login names, a Password string, an active flag and a name, optionally linked
 * to an employee or visitor id.
 */
using System;

namespace track.domain.Entities;

public class UserDto
{
    public Guid IdUsers { get; set; }
    public string Username { get; set; }
    public string UsernameAD { get; set; }
    public string Password { get; set; }
    public Guid? IdEmployees { get; set; }
    public Guid? IdVisitors { get; set; }
    public bool Active { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string Name { get; set; }
}
