using System;

namespace track.domain.Entities;

public class CostCenterDto
{
    public Guid IdCostCenter { get; set; }
    public string Name { get; set; }
    public DateTime? DeletedAt { get; set; }
}
