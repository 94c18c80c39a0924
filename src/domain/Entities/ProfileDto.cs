/*
 * Holds a profile's id and name plus a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class ProfileDto
{
    public Guid IdProfile { get; set; }
    public DateTime? DeletedAt { get; set; }
    public string Name { get; set; }
}
