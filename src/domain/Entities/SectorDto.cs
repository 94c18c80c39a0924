/*
 * Holds a sector's id and name plus a nullable deletion time.
 */
using System;

namespace track.domain.Entities;

public class SectorDto
{
    public Guid IdSectors { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
