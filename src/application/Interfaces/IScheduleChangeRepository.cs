using System;
using System.Collections.Generic;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface IScheduleChangeRepository
{
    List<ScheduleChangeRequestDto> GetScheduleChangeRequestListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<ScheduleChangeViewModel> GetScheduleChangeViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
}
