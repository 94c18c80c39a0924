/*
 * Reads approved schedule change requests and applied schedule changes for a set of employees
 * within a date range. Both methods return an empty list without querying when no employees are
 * given, since the Guid list is written into an IN clause. The second method maps each row into
 * three objects through GenericRepository's multi-object query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class ScheduleChangeRepository : IScheduleChangeRepository
{
    private readonly GenericRepository _repository;

    public ScheduleChangeRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    public List<ScheduleChangeRequestDto> GetScheduleChangeRequestListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
    {
        if (idEmployeesList == null || !idEmployeesList.Any())
        {
            return new List<ScheduleChangeRequestDto>();
        }

        // The same rendered list serves both target columns below.
        string employees = DomainLogicHelper.ListGuidToStringSql(idEmployeesList);

        // Only requests with status and statusSuperior both equal to 1 are returned. A request
        // matches if either target is in the list, so a swap between two listed employees comes
        // back once, not twice.
        string query = $@"
                SELECT sc.*
                FROM SchedulesChangesRequests sc
                WHERE sc.deletedAt IS NULL AND sc.status = 1 AND sc.statusSuperior = 1
                    AND (sc.idEmployeesTarget1 in ({employees}) OR sc.idEmployeesTarget2 in ({employees}))
                    AND sc.date BETWEEN '{startDate.DateTimeToString()}' AND '{endDate.DateTimeToString()}' 
                ORDER BY sc.idEmployeesTarget1, sc.date";

        return _repository.QueryCustom<ScheduleChangeRequestDto>(query, null).ToList();
    }

    public List<ScheduleChangeViewModel> GetScheduleChangeViewModel(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
    {
        if (idEmployeesList == null || !idEmployeesList.Any())
        {
            return new List<ScheduleChangeViewModel>();
        }

        // The empty Split1 and Split2 columns mark where the change's columns end and each
        // schedule's begin, and they are passed as split names below so the three column groups
        // map to the three types in order. Because the joins are LEFT, a missing schedule gives a
        // NULL deletedAt and still passes the filter, while a schedule that exists but is deleted
        // drops the whole change.
        string query = $@"
                SET DATEFORMAT ymd;

                SELECT sc.*, '' AS Split1, s1.*, '' AS Split2, s2.*
                FROM SchedulesChanges sc
                LEFT JOIN Schedules s1 ON s1.idSchedules = sc.idScheduleBefore
                LEFT JOIN Schedules s2 ON s2.idSchedules = sc.idScheduleAfter

                WHERE sc.deletedAt IS NULL AND s1.deletedAt IS NULL AND s2.deletedAt IS NULL 
                AND sc.date BETWEEN '{startDate.DateTimeToString()}' AND '{endDate.DateTimeToString()}' 
                AND sc.idEmployee IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY sc.date;
            ";

        return _repository.QueryMultipleObjects<ScheduleChangeViewModel>(
            query,
            [typeof(ScheduleChangeDto), typeof(ScheduleDto), typeof(ScheduleDto)],
            (objects) =>
            {
                // The casts rely on the type array order: change, schedule before, then schedule
                // after.
                ScheduleChangeDto sc = (ScheduleChangeDto)objects[0];
                ScheduleDto s1 = (ScheduleDto)objects[1];
                ScheduleDto s2 = (ScheduleDto)objects[2];
                return new ScheduleChangeViewModel { ScheduleChange = sc, ScheduleBefore = s1, ScheduleAfter = s2 };
            },
            null, "Split1,Split2").ToList();
    }
}
