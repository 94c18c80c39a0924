/*
 * Reads task-management rows: employee task assignments, open movements to close, and production
 * records in a date range. The two list methods return an empty list without querying when no
 * employee ids are given, since the ids are written into IN clauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class TaskManagementRepository : ITaskManagementRepository
{
    private readonly GenericRepository _repository;

    public TaskManagementRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    public List<EmployeeTaskManagementDto> GetEmployeeTaskManagementListDto(List<Guid> idEmployeesList)
    {
        if (idEmployeesList == null || !idEmployeesList.Any())
        {
            return new List<EmployeeTaskManagementDto>();
        }

        // An assignment whose task is deleted is left out. Rows come grouped by employee, then by
        // task name.
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT et.*
                FROM EmployeesTaskManagement et
                JOIN TaskManagement t ON t.idTaskManagement = et.idTaskManagement
                WHERE et.deletedAt IS NULL AND t.deletedAt IS NULL 
                AND et.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY et.idEmployees, t.name ";

        return _repository.QueryCustom<EmployeeTaskManagementDto>(query, null).ToList();
    }

    public List<TaskManagementEmployeeOrMachineMovementDto> GetTaskManagementEmployeeOrMachineMovementListDtoToClose(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
    {
        if (idEmployeesList == null || !idEmployeesList.Any())
        {
            return new List<TaskManagementEmployeeOrMachineMovementDto>();
        }

        // A movement matches if either its employee or the employee that started it is listed, so
        // the ids are rendered twice, once per column. Only movements not marked done and started
        // within the inclusive range are returned, ordered by employee, then start.
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT tmemm.*
                FROM TaskManagementEmployeesOrMachinesMovements tmemm
                WHERE tmemm.deletedAt IS NULL
                    AND (tmemm.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)}) OR tmemm.idEmployeesThatStarted IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)}))
                    AND tmemm.startDate BETWEEN '{startDate.DateTimeToString()}' AND '{endDate.DateTimeToString()}'
                    AND tmemm.done = 0 
                ORDER BY tmemm.idEmployees, tmemm.startDate";

        return _repository.QueryCustom<TaskManagementEmployeeOrMachineMovementDto>(query, null).ToList();
    }

    public List<TaskManagementProductionDto> GetTaskManagementProductionByDateAndEmployee(Guid idEmployees, DateTime startDate, DateTime endDate)
    {
        // A single employee id needs no empty-list guard. Records whose start falls in the
        // inclusive range come back in start order.
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT tmp.*
                FROM TaskManagementProduction tmp
                WHERE tmp.deletedAt IS NULL
                    AND tmp.idEmployees = '{idEmployees}'
                    AND tmp.startDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                ORDER BY tmp.startDate";

        return _repository.QueryCustom<TaskManagementProductionDto>(query, null).ToList();
    }
}
