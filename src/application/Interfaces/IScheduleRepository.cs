using System;
using System.Collections.Generic;
using track.application.Dtos.Helpers;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface IScheduleRepository
{
    List<ScheduleDto> GetScheduleListDtos(List<Guid> idDepartmentList);
    List<DepartmentDto> GetDepartmentListDtoBySchedule(Guid idSchedules);
    List<BreakDto> GetBreakListDtoBySchedule(Guid idSchedules);
    List<EmployeViewModel> GetEmployeesOnScheduleOnDate(DateTime date, Guid idSchedule);
    List<ProfileScheduleForDateDto> GetDateIdSchedules(DateTime date);
}
