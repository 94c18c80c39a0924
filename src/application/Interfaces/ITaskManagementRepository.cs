using System;
using System.Collections.Generic;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface ITaskManagementRepository
{
    List<EmployeeTaskManagementDto> GetEmployeeTaskManagementListDto(List<Guid> idEmployeesList);
    List<TaskManagementEmployeeOrMachineMovementDto> GetTaskManagementEmployeeOrMachineMovementListDtoToClose(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<TaskManagementProductionDto> GetTaskManagementProductionByDateAndEmployee(Guid idEmployees, DateTime startDate, DateTime endDate);
}
