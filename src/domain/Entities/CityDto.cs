using System;

namespace track.domain.Entities;

public class CityDto
{
    public Guid IdCity { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
