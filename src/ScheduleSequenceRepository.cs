/*
 * Loads the elements of one schedule sequence, each paired with its schedule, in element Number
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.application.Dtos.Aggregates;
using track.application.Interfaces;
using track.domain.Entities;

namespace track.infrastructure.data.Repositories;

public class ScheduleSequenceRepository : IScheduleSequenceRepository
{ 
    private readonly GenericRepository _repository;

    public ScheduleSequenceRepository(GenericRepository repository)
    {
        _repository = repository;
    }

    public List<SsElementWithScheduleDto> GetSsElementWithScheduleDtoByScheduleSequence(Guid idScheduleSequence)
    {
        // The inner join drops any element whose schedule is missing or deleted. Split1 marks
        // where SSElement columns end and Schedules columns begin, so each row maps to an
        // SsElementDto and a ScheduleDto in that order, which the lambda pairs up.
        string query = $@"
                SET DATEFORMAT ymd;
                SELECT ss.*, '' AS Split1, s.*
                FROM SSElement ss
                JOIN Schedules s ON ss.idSchedule = s.idSchedules
                WHERE ss.deletedAt IS NULL AND s.deletedAt IS NULL AND ss.idScheduleSequence = '{idScheduleSequence}'
                ORDER BY ss.Number ";

        return _repository.QueryMultipleObjects<SsElementWithScheduleDto>(
            query,
            [typeof(SsElementDto), typeof(ScheduleDto)],
            (objects) =>
            {
                SsElementDto sse = (SsElementDto)objects[0];
                ScheduleDto s = (ScheduleDto)objects[1];
                return new SsElementWithScheduleDto { SsElement = sse, Schedule = s };
            },
            null, "Split1").ToList();
    }
}
