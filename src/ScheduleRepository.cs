/*
 * Reads schedules and the data tied to them: departments, breaks, the employees following a
 * schedule on a date, and each profile's schedule for a date. Daily assignments live in
 * MonthSchedules columns day1 to day31, picked by the day of the date. ProfileMonthSchedules gives
 * each profile's year and month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Helpers;
using track.application.Helpers;
using track.application.Interfaces;
using track.application.ViewModels;
using track.domain;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class ScheduleRepository : IScheduleRepository
{
    private readonly GenericRepository _repository;

    public ScheduleRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    public List<ScheduleDto> GetScheduleListDtos(List<Guid> idDepartmentList)
    {
        // An empty department list applies no filter and returns every live schedule. Otherwise a
        // schedule qualifies if it is open to all departments, is the fixed
        // AppIdentifiers.idSchedules, or is linked through SchedulesDepartments to one of the
        // listed departments.
        string departmentFilter =
            idDepartmentList.Count == 0 ? string.Empty :
                $@"AND (availableToAllDepartments = 1 OR idSchedules = '{AppIdentifiers.idSchedules}' OR idSchedules in (SELECT idSchedules FROM SchedulesDepartments WHERE idDepartment in ({DomainLogicHelper.ListGuidToStringSql(idDepartmentList)})))";

        string query = $@"
                SET DATEFORMAT ymd;
                SELECT *
                FROM Schedules 
                WHERE deletedAt IS NULL 
                {departmentFilter}
                ORDER BY name ";

        return _repository.QueryCustom<ScheduleDto>(query, null).ToList();
    }

    public List<DepartmentDto> GetDepartmentListDtoBySchedule(Guid idSchedules)
    {
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT d.*
                FROM SchedulesDepartments sd
                JOIN Department d ON sd.idDepartment = d.idDepartment
                WHERE sd.deletedAt IS NULL AND d.deletedAt IS NULL
                    AND sd.idSchedules = '{idSchedules}' ";

        return _repository.QueryCustom<DepartmentDto>(query, null).ToList();
    }

    /// <summary>
    /// Breaks come in exitHour order, and a break whose BreakType row is deleted is left out.
    /// </summary>
    public List<BreakDto> GetBreakListDtoBySchedule(Guid idSchedules)
    {
        string query = $@"
                SET DATEFORMAT ymd
                SELECT b.*
                FROM Breaks b
                JOIN BreakType bt ON bt.idBreakType = b.breakType
                WHERE b.deletedAt IS NULL AND bt.deletedAt IS NULL 
                  AND b.idSchedules = '{idSchedules}'
                ORDER BY b.exitHour";

        return _repository.QueryCustom<BreakDto>(query, null).ToList();
    }

    /// <summary>
    /// An employee qualifies when an EmployeeProfile covering the date (dataInit to dataEnd, both
    /// inclusive) links to a profile whose month schedule for that year and month holds idSchedule
    /// on that day. For the 15th, the filter reads ms.day15. Only enabled employees with
    /// typeOfApproval 0, 3 or 4 are included, and PhotoUrl is always returned empty.
    /// </summary>
    public List<EmployeViewModel> GetEmployeesOnScheduleOnDate(DateTime date, Guid idSchedule)
    {
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees AS idEmployee, e.number AS Number, e.name AS Name, d.name AS DepartmentName, '' AS PhotoUrl
                FROM Employees e
                INNER JOIN Department d ON e.idDepartment = d.idDepartment
                INNER JOIN EmployeeProfile ep ON e.idEmployees = ep.idEmployee
                INNER JOIN ProfileMonthSchedules pms ON ep.idProfile = pms.idProfile
                INNER JOIN MonthSchedules ms ON pms.idMonthSchedules = ms.idMonthSchedules
                WHERE e.deletedAt IS NULL AND d.deletedAt IS NULL AND ep.deletedAt IS NULL AND pms.deletedAt IS NULL AND ms.deletedAt IS NULL
                  AND e.enable = 'True'
                  AND e.typeOfApproval IN (0, 3, 4)
                  AND pms.year = {date.Year}
                  AND pms.month = {date.Month}
                  AND ms.day{date.Day} = '{idSchedule}'
                  AND '{date.DateTimeToString()}' BETWEEN ep.dataInit AND ep.dataEnd
                ORDER BY e.number";

        return _repository.QueryCustom<EmployeViewModel>(query, null).ToList();
    }

    public List<ProfileScheduleForDateDto> GetDateIdSchedules(DateTime date)
    {
        // The column name is built from the day so one query reads that day's slot for every
        // profile. For example, the 7th reads ms.day7 as IdSchedule.
        string day = $"ms.day{date.Day}";

        string query = $@"
                SET DATEFORMAT ymd;
                SELECT pms.idProfile AS IdProfile, {day} AS IdSchedule
                FROM ProfileMonthSchedules pms
                INNER JOIN MonthSchedules ms ON pms.idMonthSchedules = ms.idMonthSchedules
                WHERE pms.deletedAt IS NULL AND ms.deletedAt IS NULL
                  AND pms.year = {date.Year} AND pms.month = {date.Month}";

        return _repository.QueryCustom<ProfileScheduleForDateDto>(query, null).ToList();
    }
}
