using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface IScaleRepository
{
    List<ScaleServiceDto> GetScaleServiceListDtoByUser(Guid idUsers);
    List<EmployeeScaleServiceDto> GetEmployeeScaleServiceListDto(List<Guid> idEmployeesList);
    int GetNumberOfHoursCompensation(Guid idScalesServices, Guid idEmployees, DateTime startDate, DateTime endDate);
}
