using System;
using System.Collections.Generic;
using track.application.Dtos.Aggregates;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface IUserRepository
{
    UserDto GetByCredentials(string username, string passwordHash);
    UserDto GetByUsername(string username);
    UserDto GetByEmployeeId(Guid employeeId);
    UserDto GetByVisitorId(Guid visitorId);
    RoleDto GetRoleByUserDto(Guid idUsers);
    List<FunctionDto> GetFunctionListDto(Guid idRoles);
    List<DepartmentDto> GetDepartmentListDtoByUser(Guid idUsers, bool isAdmin);
    List<CostCenterDto> GetCostCenterListDtoByUser(Guid idUsers, bool isAdmin);
    List<SectorDto> GetSectorListDtoByUser(Guid idUsers);
    List<TaskManagementDto> GetTaskManagementListDtoByUser(Guid idUsers, bool isAdmin);
    List<EmployeeAggregateDto> GetEmployeeListDtoByUser(Guid idUsers, bool isAdmin, bool onlyIsData, Guid idEmployees);
    List<UserWithRoleDto> GetUserWithRoleListDto();
    int GetUsersCount();
}
