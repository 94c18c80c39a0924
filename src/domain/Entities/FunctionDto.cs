/*
 * Holds a function's id and name plus a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class FunctionDto
{
    public Guid IdFunctions { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
