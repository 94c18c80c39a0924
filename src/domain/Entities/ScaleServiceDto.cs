/*
 * Holds an Id_ScalesServices key, a name and a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class ScaleServiceDto
{
    public Guid Id_ScalesServices { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
