/*
 * Reads scale-service data through GenericRepository using SQL text with Guids and dates written
 * in, and returns lists or a single sum. Each query leaves out rows whose deletedAt is set on any
 * joined table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class ScaleRepository : IScaleRepository
{
    private readonly GenericRepository _repository;

    public ScaleRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Returns the scale services linked to the user through UsersScales, ordered by name. A
    /// service whose link row is deleted is left out.
    /// </summary>
    public List<ScaleServiceDto> GetScaleServiceListDtoByUser(Guid idUsers)
    {
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT s.*
                FROM ScalesServices AS s
                JOIN UsersScales AS us ON s.id_ScalesServices = us.id_ScalesServices
                WHERE s.deletedAt IS NULL AND us.deletedAt IS NULL AND us.idUsers = '{idUsers}'
                ORDER BY s.name";

        return _repository.QueryCustom<ScaleServiceDto>(query, null).ToList();
    }

    public List<EmployeeScaleServiceDto> GetEmployeeScaleServiceListDto(List<Guid> idEmployeesList)
    {
        // An empty list returns early because it would render IN (), which SQL Server rejects.
        if (idEmployeesList == null || !idEmployeesList.Any())
        {
            return new List<EmployeeScaleServiceDto>();
        }

        string query = $@"
                SET DATEFORMAT ymd;
                SELECT es.*
                FROM EmployeesScalesServices es
                JOIN ScalesServices s ON s.id_ScalesServices = es.id_ScalesServices
                WHERE es.deletedAt IS NULL AND s.deletedAt IS NULL 
                AND es.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY es.idEmployees, es.startDate ";

        return _repository.QueryCustom<EmployeeScaleServiceDto>(query, null).ToList();
    }

    /// <summary>
    /// Only schedules that a Scale row assigns to this employee and service in the inclusive date
    /// range are summed. SUM over no matching rows yields NULL, which reads as a null int? and
    /// becomes 0.
    /// </summary>
    public int GetNumberOfHoursCompensation(Guid idScalesServices, Guid idEmployees, DateTime startDate, DateTime endDate)
    {
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT 
                    SUM(sss.numberOfHoursCompensation)
                FROM ScalesServicesSchedules sss
                INNER JOIN Scale s 
                    ON sss.id_ScalesServices = s.id_scalesServices 
                   AND sss.idSchedules = s.idSchedules
                WHERE sss.deletedAt IS NULL
                  AND s.deletedAt IS NULL
                  AND s.id_scalesServices = '{idScalesServices}'
                  AND s.idEmployees = '{idEmployees}'
                  AND s.date BETWEEN '{startDate.DateTimeToString()}' AND '{endDate.DateTimeToString()}';
            ";
        return _repository.QueryScalar<int?>(query, null) ?? 0;
    }
}
