/*
 * Builds SQL Server report queries as text and runs each through the injected GenericRepository's
 * QueryCustom with no parameter object, mapping the rows onto report DTOs or view models. The
 * reports cover access movements, people counting, zone capacity, HR data, schedules, warnings and
 * tracking requests. Filter values are written straight into the SQL: GUID lists through
 * DomainLogicHelper.ListGuidToStringSql and dates through DateTimeHelper, and most queries begin
 * with SET DATEFORMAT ymd so string date literals are read year-month-day. Most queries drop
 * soft-deleted rows by requiring deletedAt IS NULL on the joined tables. The class keeps no state
 * besides the repository, so its methods can be called in any order; only the tracking-request
 * consult makes a second query, to resolve approver and deleter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using track.application.Interfaces;
using track.domain.Entities;
using track.domain.Constants;
using track.application.ReportViewModel;
using track.application.Helpers;
using track.application.Dtos.Reports;
using track.application.Dtos.Helpers;
using track.application.ViewModels;
using track.application.Dtos.Aggregates;
using track.domain;
using track.domain.Helpers;

namespace track.infrastructure.data.Repositories
{
    /// <summary>
    /// Read-only report source: no method writes data. Each call builds a SQL text, runs it and
    /// returns the mapped rows; the tracking-request consult adds one follow-up lookup query.
    /// </summary>
    public class ReportRepository : IReportRepository
    {

        /// <summary>
        /// Shared query runner. Every method hands it a finished SQL string with a null parameter
        /// object, so all filter values must already be embedded in the text.
        /// </summary>
        private readonly GenericRepository _repository;

        /// <summary>
        /// Receives the runner by constructor injection and keeps it for the life of the instance.
        /// Nothing else is initialized, so a null repository only shows up when a method reaches
        /// its query.
        /// </summary>
        public ReportRepository(GenericRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Lists every access movement of the given employees between startDate and endDate, oldest
        /// first; BETWEEN includes both ends. A movement counts as access when isAccessMoviment is
        /// 'True' or NULL, so rows without the flag are treated as access rows. The MovimentsType
        /// join adds no column here, but it still drops movements whose type id has no matching
        /// row. The department join likewise drops employees without a department row.
        /// </summary>
        public List<ReportAccessMovementsDto> GetReportAccessMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            // SET DATEFORMAT ymd makes SQL Server read the embedded date strings in year-month-day
            // order, whatever the session language, and the SELECT in the same batch relies on it.
            string sqlQuery = @"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees, e.number, e.name, dep.name as DepartmentName, m.date, d.name as DeviceName, md.nameMovimentsDirection as MovimentDirection
                FROM Employees e
                INNER JOIN Moviments m ON m.idEmployee = e.idEmployees
                INNER JOIN MovimentsType mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON m.idMovimentsDirection = md.idMovimentsDirection
                INNER JOIN Devices d ON m.device = d.idDevices
                INNER JOIN department dep ON e.idDepartment = dep.idDepartment
                WHERE e.deletedAt IS NULL AND m.deletedAt IS NULL AND d.deletedAt IS NULL
                    AND e.idEmployees in (" + DomainLogicHelper.ListGuidToStringSql(idEmployeesList) + @")
                    AND (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                    AND m.date BETWEEN '" + DateTimeHelper.DateTimeToString(startDate) + @"' AND '" + DateTimeHelper.DateTimeToString(endDate) + @"'
                ORDER BY m.date";
            // Null is passed as the parameter object because every value is already part of the
            // text; ToList turns the result into the List the interface returns.
            return _repository.QueryCustom<ReportAccessMovementsDto>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Uses the same filters and joins as GetReportAccessMovementsListDto and also returns the
        /// device location and the movement type name, so here the MovimentsType join both filters
        /// and supplies a column. An overload further down adds a device filter and keeps only
        /// granted access.
        /// </summary>
        public List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            string sqlQuery = @"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees, e.number, e.name, dep.name as DepartmentName, m.date, d.name as DeviceName, md.nameMovimentsDirection as MovimentDirection, d.location, mt.name as MovimentsType
                FROM Employees e
                INNER JOIN Moviments m ON m.idEmployee = e.idEmployees
                INNER JOIN MovimentsType mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON m.idMovimentsDirection = md.idMovimentsDirection
                INNER JOIN Devices d ON m.device = d.idDevices
                INNER JOIN department dep ON e.idDepartment = dep.idDepartment
                WHERE e.deletedAt IS NULL AND m.deletedAt IS NULL AND d.deletedAt IS NULL
                    AND e.idEmployees in (" + DomainLogicHelper.ListGuidToStringSql(idEmployeesList) + @")
                    AND (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                    AND m.date BETWEEN '" + DateTimeHelper.DateTimeToString(startDate) + @"' AND '" + DateTimeHelper.DateTimeToString(endDate) + @"'
                ORDER BY m.date";
            return _repository.QueryCustom<ReportAccessEmployeeMovementsDto>(sqlQuery, null).ToList();
        }
        /// <summary>
        /// Visitor counterpart of the access movement report, reading MovimentsVisitors instead of
        /// Moviments. There is no isAccessMoviment test; instead, rows flagged as ignored are left
        /// out by ignored = 0. Every column gets an explicit alias so it maps by name onto the DTO
        /// properties, and rows come back oldest first.
        /// </summary>
        public List<ReportAccessVisitorsMovementsDto> GetReportAccessVisitorsMovementsListDto(List<Guid> idVisitorsList, DateTime startDate, DateTime endDate)
        {
            string sqlQuery = @"
                SET DATEFORMAT ymd;
                SELECT 
                    v.idVisitors AS IdVisitors,
                    v.number AS Number,
                    v.name AS Name,
                    v.company AS Company,
                    mt.name AS MovimentsType,
                    md.nameMovimentsDirection AS MovimentDirection,
                    mv.infoString AS InfoString,
                    mv.date AS Date,
                    d.name AS DeviceName,
                    d.location AS Location
                FROM MovimentsVisitors mv
                INNER JOIN Visitors v ON mv.idVisitors = v.idVisitors
                INNER JOIN Devices d ON mv.device = d.idDevices
                INNER JOIN MovimentsType mt ON mv.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON mv.idMovimentsDirection = md.idMovimentsDirection
                WHERE mv.deletedAt IS NULL 
                  AND v.deletedAt IS NULL 
                  AND d.deletedAt IS NULL 
                  AND mv.ignored = 0
                  AND v.idVisitors IN (" + DomainLogicHelper.ListGuidToStringSql(idVisitorsList) + @")
                  AND mv.date BETWEEN '" + DateTimeHelper.DateTimeToString(startDate) + @"' AND '" + DateTimeHelper.DateTimeToString(endDate) + @"'
                ORDER BY mv.date";

            return _repository.QueryCustom<ReportAccessVisitorsMovementsDto>(sqlQuery, null).ToList();
        }
        /// <summary>
        /// Same row shape as the employee movements report, but filtered by the device that
        /// recorded the movement (m.device) instead of by employee. Employees are not restricted,
        /// apart from not being soft-deleted and having a department row.
        /// </summary>
        public List<ReportAccessDeviceMovementsDto> GetReportAccessDeviceMovementsListDto(List<Guid> idDeviceList, DateTime startDate, DateTime endDate)
        {
            string sqlQuery = @"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees, e.number, e.name, dep.name as DepartmentName, m.date, d.name as DeviceName, md.nameMovimentsDirection as MovimentDirection, d.location, mt.name as MovimentsType
                FROM Employees e
                INNER JOIN Moviments m ON m.idEmployee = e.idEmployees
                INNER JOIN MovimentsType mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON m.idMovimentsDirection = md.idMovimentsDirection
                INNER JOIN Devices d ON m.device = d.idDevices
                INNER JOIN department dep ON e.idDepartment = dep.idDepartment
                WHERE e.deletedAt IS NULL AND m.deletedAt IS NULL AND d.deletedAt IS NULL
                    AND m.device in (" + DomainLogicHelper.ListGuidToStringSql(idDeviceList) + @")
                    AND (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                    AND m.date BETWEEN '" + DateTimeHelper.DateTimeToString(startDate) + @"' AND '" + DateTimeHelper.DateTimeToString(endDate) + @"'
                ORDER BY m.date";
            return _repository.QueryCustom<ReportAccessDeviceMovementsDto>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Builds an hour-by-hour count of access movements per device and calendar day.
        /// filterOption 1 keeps only access-granted movements and 2 only access-denied ones; any
        /// other value, including 0 or a negative, applies no type filter. For example, a device
        /// logging movements at 08:10, 08:40 and 14:05 on one day yields Base rows (hour 8, 2) and
        /// (hour 14, 1). The outer step turns them into one row with Hour08 = 2, Hour14 = 1, the
        /// other hours 0 and TotalDay = 3.
        /// </summary>
        public List<ReportAccessDeviceHourDto> GetReportAccessDeviceHourListDto(
            List<Guid> idDeviceList,
            DateTime startDate,
            DateTime endDate,
            int filterOption
        )
        {
            // An empty string means no movement type condition. The fragment is spliced into the
            // WHERE clause as it is, so it must begin with AND.
            string movimentFilterCondition = "";
            if (filterOption == 1)
            {
                // The spaces on both sides keep the fragment from running into the neighbouring
                // SQL text when it is interpolated; the identifier is compared as a quoted
                // literal.
                movimentFilterCondition = $" AND m.movimentType = '{AppIdentifiers.idMovimentsTypeAccessGranted}' ";
            }
            else if (filterOption == 2)
            {
                movimentFilterCondition = $" AND m.movimentType = '{AppIdentifiers.idMovimentsTypeAccessDenied}' ";
            }

            // These are computed once and then interpolated; no other part of the method uses
            // them.
            string deviceListSql = DomainLogicHelper.ListGuidToStringSql(idDeviceList);
            string startDateStr = DateTimeHelper.DateTimeToString(startDate);
            string endDateStr = DateTimeHelper.DateTimeToString(endDate);

            // The semicolon after SET DATEFORMAT is required, because SQL Server needs the
            // statement before a WITH common table expression to be terminated. Base groups by
            // device, day and hour, giving at most one Qty per slot. The outer SUM(CASE ...) moves
            // each hour into its own column, and ISNULL turns hours with no movements from NULL
            // into 0. Grouping uses the device id, so two devices with the same name still get
            // separate rows, though they sort next to each other.
            string sqlQuery = $@"
            SET DATEFORMAT ymd;

            WITH Base AS (
                SELECT 
                    d.idDevices,
                    d.name AS DeviceName,
                    CAST(m.date AS date) AS Dia,
                    DATEPART(HOUR, m.date) AS HourSlot,
                    COUNT(*) AS Qty
                FROM Moviments m
                INNER JOIN Devices d ON m.device = d.idDevices
                WHERE (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                  AND m.deletedAt IS NULL
                  AND d.deletedAt IS NULL
                  AND m.device IN ({deviceListSql})
                  AND m.date BETWEEN '{startDateStr}' AND '{endDateStr}'
                  {movimentFilterCondition}
                GROUP BY d.idDevices, d.name, CAST(m.date AS date), DATEPART(HOUR, m.date)
            )
            SELECT 
                b.idDevices AS IdDevice,
                b.DeviceName,
                b.Dia AS Day,
                ISNULL(SUM(CASE WHEN HourSlot = 0 THEN Qty END),0) AS Hour00,
                ISNULL(SUM(CASE WHEN HourSlot = 1 THEN Qty END),0) AS Hour01,
                ISNULL(SUM(CASE WHEN HourSlot = 2 THEN Qty END),0) AS Hour02,
                ISNULL(SUM(CASE WHEN HourSlot = 3 THEN Qty END),0) AS Hour03,
                ISNULL(SUM(CASE WHEN HourSlot = 4 THEN Qty END),0) AS Hour04,
                ISNULL(SUM(CASE WHEN HourSlot = 5 THEN Qty END),0) AS Hour05,
                ISNULL(SUM(CASE WHEN HourSlot = 6 THEN Qty END),0) AS Hour06,
                ISNULL(SUM(CASE WHEN HourSlot = 7 THEN Qty END),0) AS Hour07,
                ISNULL(SUM(CASE WHEN HourSlot = 8 THEN Qty END),0) AS Hour08,
                ISNULL(SUM(CASE WHEN HourSlot = 9 THEN Qty END),0) AS Hour09,
                ISNULL(SUM(CASE WHEN HourSlot = 10 THEN Qty END),0) AS Hour10,
                ISNULL(SUM(CASE WHEN HourSlot = 11 THEN Qty END),0) AS Hour11,
                ISNULL(SUM(CASE WHEN HourSlot = 12 THEN Qty END),0) AS Hour12,
                ISNULL(SUM(CASE WHEN HourSlot = 13 THEN Qty END),0) AS Hour13,
                ISNULL(SUM(CASE WHEN HourSlot = 14 THEN Qty END),0) AS Hour14,
                ISNULL(SUM(CASE WHEN HourSlot = 15 THEN Qty END),0) AS Hour15,
                ISNULL(SUM(CASE WHEN HourSlot = 16 THEN Qty END),0) AS Hour16,
                ISNULL(SUM(CASE WHEN HourSlot = 17 THEN Qty END),0) AS Hour17,
                ISNULL(SUM(CASE WHEN HourSlot = 18 THEN Qty END),0) AS Hour18,
                ISNULL(SUM(CASE WHEN HourSlot = 19 THEN Qty END),0) AS Hour19,
                ISNULL(SUM(CASE WHEN HourSlot = 20 THEN Qty END),0) AS Hour20,
                ISNULL(SUM(CASE WHEN HourSlot = 21 THEN Qty END),0) AS Hour21,
                ISNULL(SUM(CASE WHEN HourSlot = 22 THEN Qty END),0) AS Hour22,
                ISNULL(SUM(CASE WHEN HourSlot = 23 THEN Qty END),0) AS Hour23,
                SUM(Qty) AS TotalDay
            FROM Base b
            GROUP BY b.idDevices, b.DeviceName, b.Dia

            ORDER BY DeviceName, Day;";

            return _repository.QueryCustom<ReportAccessDeviceHourDto>(sqlQuery, null).ToList();
        }



        /// <summary>
        /// Overload of the employee movements report that also limits rows to the listed devices
        /// and to access-granted movements. It sorts by employee number and then by date, so each
        /// employee's passages are grouped together.
        /// </summary>
        public List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList)
        {
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees, e.number, e.name, dep.name as DepartmentName, m.date, d.name as DeviceName, md.nameMovimentsDirection as MovimentDirection, d.location, mt.name as MovimentsType
                FROM Employees e
                INNER JOIN Moviments m ON m.idEmployee = e.idEmployees
                INNER JOIN MovimentsType mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON m.idMovimentsDirection = md.idMovimentsDirection
                INNER JOIN Devices d ON m.device = d.idDevices
                INNER JOIN department dep ON e.idDepartment = dep.idDepartment
                WHERE e.deletedAt IS NULL AND m.deletedAt IS NULL AND d.deletedAt IS NULL
                    AND e.idEmployees in ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                    AND d.idDevices in ({DomainLogicHelper.ListGuidToStringSql(idDeviceList)})
                    AND (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                    AND m.movimentType = '{AppIdentifiers.idMovimentsTypeAccessGranted}'
                    AND m.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                ORDER BY e.number, m.date";

            return _repository.QueryCustom<ReportAccessEmployeeMovementsDto>(sqlQuery, null).ToList();
        }


        /// <summary>
        /// Evacuation list. For each employee it finds the latest movement on the listed devices
        /// within the period, and lists the employee only if that latest movement is an
        /// access-granted exit. The MAX subquery ignores type, direction and isAccessMoviment, so a
        /// later entry or denied movement hides an earlier exit. Example: an exit at 17:00 followed
        /// by an entry at 17:30 gives MAX = 17:30, which fails the exit test, so the employee is
        /// not listed. Equality with that MAX also keeps the outer row inside the date range.
        /// </summary>
        public List<ReportAccessEvacuationDto> GetReportAccessEvacuationListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList, bool includeVisitors = false)
        {
            // Employees query
            string employeesQuery = $@"
                SELECT 
                    e.idEmployees AS IdEmployees,
                    e.number AS Number,
                    e.name AS Name,
                    dep.name AS DepartmentName,
                    mt.name AS type,
                    m.date AS Date,
                    d.name AS DeviceName
                FROM Employees e
                INNER JOIN Moviments m ON m.idEmployee = e.idEmployees
                INNER JOIN MovimentsType mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN MovimentsDirection md ON m.idMovimentsDirection = md.idMovimentsDirection
                INNER JOIN Devices d ON m.device = d.idDevices
                INNER JOIN Department dep ON e.idDepartment = dep.idDepartment
                WHERE e.deletedAt IS NULL 
                  AND m.deletedAt IS NULL 
                  AND d.deletedAt IS NULL
                  AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                  AND d.idDevices IN ({DomainLogicHelper.ListGuidToStringSql(idDeviceList)})
                  AND (m.isAccessMoviment = 'True' OR m.isAccessMoviment IS NULL)
                  AND m.movimentType = '{AppIdentifiers.idMovimentsTypeAccessGranted}'
                  AND m.idMovimentsDirection = '{AppIdentifiers.idMovimentsDirectionExit}'
                  AND m.date = (
                      SELECT MAX(m2.date)
                      FROM Moviments m2
                      WHERE m2.idEmployee = m.idEmployee
                        AND m2.deletedAt IS NULL
                        AND m2.device IN ({DomainLogicHelper.ListGuidToStringSql(idDeviceList)})
                        AND m2.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                  )";

            // The employee part has no SET DATEFORMAT or ORDER BY of its own. Both are added once
            // around the final text, so the same fragment works alone or as the first branch of a
            // UNION ALL.
            string finalQuery;

            if (includeVisitors)
            {
                // The visitor branch matches the employee one column for column. The visitor id is
                // returned under IdEmployees and DepartmentName is an empty string, because UNION
                // ALL pairs columns by position and all rows map onto one DTO. Visitors are not
                // filtered by idEmployeesList. The outer rows require ignored = 0, while the MAX
                // subquery does not test ignored.
                string visitorsQuery = $@"
                    SELECT 
                        v.idVisitors AS IdEmployees,
                        v.number AS Number,
                        v.name AS Name,
                        '' AS DepartmentName,
                        mt.name AS type,
                        mv.date AS Date,
                        d.name AS DeviceName
                    FROM Visitors v
                    INNER JOIN MovimentsVisitors mv ON mv.idVisitors = v.idVisitors
                    INNER JOIN Devices d ON mv.device = d.idDevices
                    INNER JOIN MovimentsType mt ON mv.movimentType = mt.idMovimentsType
                    INNER JOIN MovimentsDirection md ON mv.idMovimentsDirection = md.idMovimentsDirection
                    WHERE v.deletedAt IS NULL 
                      AND mv.deletedAt IS NULL 
                      AND d.deletedAt IS NULL
                      AND mv.ignored = 0
                      AND d.idDevices IN ({DomainLogicHelper.ListGuidToStringSql(idDeviceList)})
                      AND mv.movimentType = '{AppIdentifiers.idMovimentsTypeAccessGranted}'
                      AND mv.idMovimentsDirection = '{AppIdentifiers.idMovimentsDirectionExit}'
                      AND mv.date = (
                          SELECT MAX(mv2.date)
                          FROM MovimentsVisitors mv2
                          WHERE mv2.idVisitors = mv.idVisitors
                            AND mv2.deletedAt IS NULL
                            AND mv2.device IN ({DomainLogicHelper.ListGuidToStringSql(idDeviceList)})
                            AND mv2.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                      )";

                // ORDER BY after UNION ALL sorts the combined result, so employees and visitors
                // are interleaved by Number and then Date. UNION ALL keeps duplicates, including
                // several rows for one person when more than one qualifying movement shares the
                // latest timestamp.
                finalQuery = $@"
                    SET DATEFORMAT ymd;
                    {employeesQuery}
                    UNION ALL
                    {visitorsQuery}
                    ORDER BY Number, Date";
            }
            else
            {
                finalQuery = $@"
                    SET DATEFORMAT ymd;
                    {employeesQuery}
                    ORDER BY Number, Date";
            }

            return _repository.QueryCustom<ReportAccessEvacuationDto>(finalQuery, null).ToList();
        }


        /// <summary>
        /// Dashboard people-counter rows of typeRegister 0 in the period, newest first, optionally
        /// narrowed to one device and to a set of access zones. Because CountPeople is joined
        /// through AccessZonesDevices, a device linked to several zones returns each counter row
        /// once per zone. NumberEntryExit and MovimentTypeImg are fixed at 0 by the query.
        /// </summary>
        public List<DashboardCountPeopleDto> GetDashboardCountPeopleListDto(DateTime startDate, DateTime endDate, Guid? idDevices, List<Guid> idAccessZones)
        {
            // Conditions build up with +=, so the device and zone filters can apply together or
            // separately.
            string deviceCondition = "";
            // A null idDevices means all devices. The Guid? is interpolated directly, which writes
            // out the text of the Guid it holds.
            if (idDevices.HasValue)
            {
                deviceCondition += $" AND c.idDevices = '{idDevices}'";
            }

            // idAccessZones must not be null, because Count is read without a check. An empty list
            // adds no zone filter rather than matching nothing.
            if (idAccessZones.Count > 0)
            {
                deviceCondition += " AND az.idAccessZones IN (" + DomainLogicHelper.ListGuidToStringSql(idAccessZones) + ")";
            }

            string sqlQuery = $@"
                SET DATEFORMAT ymd
                SELECT c.idCountPeople, d.idDevices, az.idAccessZones, c.entryValue, c.exitValue, c.registerDate, 0 as NumberEntryExit, d.name as Device, 0 as MovimentTypeImg, az.name as zone
                FROM CountPeople c
                JOIN Devices as d ON c.idDevices = d.idDevices
                JOIN AccessZonesDevices ad ON d.idDevices = ad.idDevices
                JOIN AccessZones az ON az.idAccessZones = ad.idAccessZones
                WHERE c.deletedAt IS NULL AND d.deletedAt IS NULL AND ad.deletedAt IS NULL 
                AND c.typeRegister = 0 AND c.registerDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}' {deviceCondition}
                ORDER BY c.registerDate DESC;";

            return _repository.QueryCustom<DashboardCountPeopleDto>(sqlQuery, null).ToList();
        }

        //ReportAccessZonesCapacityDto
        public List<ReportAccessZonesCapacityDto> GetReportAccessZonesCapacityListDto(List<Guid> idAccessZones, DateTime startDate, DateTime endDate)
        {
            // Capacity log entries for the listed zones, newest first. The comma join with the id
            // match in WHERE behaves as an inner join. ISNULL(updatedAt, createdAt) gives entries
            // that were never updated their creation time as updatedAt. statusText takes the first
            // label only when status is 0; every other value, NULL included, gets the second
            // label. The period filter uses createdAt only.
            string sqlQuery = @"
                SET DATEFORMAT ymd
                SELECT azcl.status, azcl.actualCapacity, azcl.actualMaxCapacity, azcl.createdAt, ISNULL(azcl.updatedAt, azcl.createdAt) as updatedAt, az.name, CASE WHEN azcl.[status] = 0 then 'Lotação livre' ELSE 'Lotação máxima atingida' END AS statusText
                FROM AccessZonesCapacityLog azcl, AccessZones az
                WHERE azcl.deletedAt IS NULL AND azcl.idAccessZones = az.idAccessZones AND az.idAccessZones in (" + DomainLogicHelper.ListGuidToStringSql(idAccessZones) + @") 
                AND azcl.createdAt BETWEEN '" + DateTimeHelper.DateTimeToString(startDate) + @"' AND '" + DateTimeHelper.DateTimeToString(endDate) + @"'
                ORDER BY azcl.createdAt desc ;";
            return _repository.QueryCustom<ReportAccessZonesCapacityDto>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Per-day, per-device counter totals split into 24 hourly columns, H0 to H23, plus Total,
        /// over typeRegister 1 rows only; the dashboard uses typeRegister 0. type chooses the
        /// expression that is summed in every column. Example with type 3: one device with rows at
        /// 09:15 (entry 4, exit 1) and 09:50 (entry 2, exit 3) on the same day gives H9 = 5 + 5 =
        /// 10 and Total = 10. With type 1, the same rows give H9 = 6.
        /// </summary>
        public List<ReportCountPeopleDto> GetReportCountPeopleListDto(
            List<Guid> listIdDevices,
            DateTime startDate,
            DateTime endDate,
            int type)
        {
            // 1 = entradas, 2 = saídas, 3 = ambos
            string typeFilter;
            // Only these fixed column expressions can be spliced into the query, and an unknown
            // type falls back to entries, the same as type 1.
            switch (type)
            {
                case 1: typeFilter = "c.entryValue"; break;
                case 2: typeFilter = "c.exitValue"; break;
                case 3: typeFilter = "(c.entryValue + c.exitValue)"; break;
                default: typeFilter = "c.entryValue"; break;
            }

            // CONVERT with style 23 writes the date part as yyyy-mm-dd text, so Date comes back as
            // a string and ORDER BY Date still sorts chronologically. ELSE 0 makes the other hours
            // add nothing to each column. Grouping uses d.name rather than the device id, so
            // devices sharing a name are merged into one row per day.
            string sqlQuery = $@"
        SET DATEFORMAT ymd;
        SELECT 
            CONVERT(varchar(10), CAST(c.registerDate AS DATE), 23) AS Date,
            d.name AS DeviceName,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 0 THEN {typeFilter} ELSE 0 END) AS H0,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 1 THEN {typeFilter} ELSE 0 END) AS H1,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 2 THEN {typeFilter} ELSE 0 END) AS H2,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 3 THEN {typeFilter} ELSE 0 END) AS H3,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 4 THEN {typeFilter} ELSE 0 END) AS H4,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 5 THEN {typeFilter} ELSE 0 END) AS H5,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 6 THEN {typeFilter} ELSE 0 END) AS H6,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 7 THEN {typeFilter} ELSE 0 END) AS H7,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 8 THEN {typeFilter} ELSE 0 END) AS H8,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 9 THEN {typeFilter} ELSE 0 END) AS H9,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 10 THEN {typeFilter} ELSE 0 END) AS H10,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 11 THEN {typeFilter} ELSE 0 END) AS H11,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 12 THEN {typeFilter} ELSE 0 END) AS H12,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 13 THEN {typeFilter} ELSE 0 END) AS H13,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 14 THEN {typeFilter} ELSE 0 END) AS H14,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 15 THEN {typeFilter} ELSE 0 END) AS H15,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 16 THEN {typeFilter} ELSE 0 END) AS H16,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 17 THEN {typeFilter} ELSE 0 END) AS H17,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 18 THEN {typeFilter} ELSE 0 END) AS H18,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 19 THEN {typeFilter} ELSE 0 END) AS H19,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 20 THEN {typeFilter} ELSE 0 END) AS H20,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 21 THEN {typeFilter} ELSE 0 END) AS H21,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 22 THEN {typeFilter} ELSE 0 END) AS H22,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 23 THEN {typeFilter} ELSE 0 END) AS H23,
            SUM({typeFilter}) AS Total
        FROM CountPeople c
        INNER JOIN Devices d ON c.idDevices = d.idDevices
        WHERE c.deletedAt IS NULL
          AND d.deletedAt IS NULL
          AND c.typeRegister = 1
          AND c.registerDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
          AND c.idDevices IN ({DomainLogicHelper.ListGuidToStringSql(listIdDevices)})
        GROUP BY CAST(c.registerDate AS DATE), d.name
        ORDER BY Date, DeviceName;";

            return _repository.QueryCustom<ReportCountPeopleDto>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Same hourly breakdown as GetReportCountPeopleListDto, but all listed devices are summed
        /// into one row per day. DeviceName is not selected, so that DTO property gets no value
        /// from this query.
        /// </summary>
        public List<ReportCountPeopleDto> GetReportCountPeopleByDayListDto(
            List<Guid> listIdDevices,
            DateTime startDate,
            DateTime endDate,
            int type)
        {
            // Same mapping as the per-device report: 1 is entries, 2 is exits, 3 is both, and
            // anything else is entries.
            string typeFilter;
            switch (type)
            {
                case 1: typeFilter = "c.entryValue"; break;
                case 2: typeFilter = "c.exitValue"; break;
                case 3: typeFilter = "(c.entryValue + c.exitValue)"; break;
                default: typeFilter = "c.entryValue"; break;
            }

            // Grouping only by the date part of registerDate merges all devices into one daily
            // row. The Devices join is still needed so that rows from soft-deleted devices stay
            // excluded.
            string sqlQuery = $@"
        SET DATEFORMAT ymd;
        SELECT 
            CONVERT(varchar(10), CAST(c.registerDate AS DATE), 23) AS Date,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 0 THEN {typeFilter} ELSE 0 END) AS H0,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 1 THEN {typeFilter} ELSE 0 END) AS H1,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 2 THEN {typeFilter} ELSE 0 END) AS H2,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 3 THEN {typeFilter} ELSE 0 END) AS H3,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 4 THEN {typeFilter} ELSE 0 END) AS H4,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 5 THEN {typeFilter} ELSE 0 END) AS H5,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 6 THEN {typeFilter} ELSE 0 END) AS H6,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 7 THEN {typeFilter} ELSE 0 END) AS H7,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 8 THEN {typeFilter} ELSE 0 END) AS H8,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 9 THEN {typeFilter} ELSE 0 END) AS H9,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 10 THEN {typeFilter} ELSE 0 END) AS H10,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 11 THEN {typeFilter} ELSE 0 END) AS H11,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 12 THEN {typeFilter} ELSE 0 END) AS H12,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 13 THEN {typeFilter} ELSE 0 END) AS H13,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 14 THEN {typeFilter} ELSE 0 END) AS H14,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 15 THEN {typeFilter} ELSE 0 END) AS H15,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 16 THEN {typeFilter} ELSE 0 END) AS H16,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 17 THEN {typeFilter} ELSE 0 END) AS H17,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 18 THEN {typeFilter} ELSE 0 END) AS H18,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 19 THEN {typeFilter} ELSE 0 END) AS H19,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 20 THEN {typeFilter} ELSE 0 END) AS H20,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 21 THEN {typeFilter} ELSE 0 END) AS H21,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 22 THEN {typeFilter} ELSE 0 END) AS H22,
            SUM(CASE WHEN DATEPART(HOUR, c.registerDate) = 23 THEN {typeFilter} ELSE 0 END) AS H23,
            SUM({typeFilter}) AS Total
        FROM CountPeople c
        INNER JOIN Devices d ON c.idDevices = d.idDevices
        WHERE c.deletedAt IS NULL
          AND d.deletedAt IS NULL
          AND c.typeRegister = 1
          AND c.registerDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
          AND c.idDevices IN ({DomainLogicHelper.ListGuidToStringSql(listIdDevices)})
        GROUP BY CAST(c.registerDate AS DATE)
        ORDER BY Date;";

            return _repository.QueryCustom<ReportCountPeopleDto>(sqlQuery, null).ToList();
        }


        /// <summary>
        /// Monthly salary total per employee. It sums every EmployeesSalary entry whose date falls
        /// in the year and month of date, so the day and time of date are ignored. A null or empty
        /// id list returns an empty list without touching the database. Employees with no salary
        /// entry that month get no row, because the rows start from EmployeesSalary.
        /// </summary>
        public List<EmployeeSalaryReportViewModel> GetEmployeeSalaryReportViewModelList(List<Guid> idEmployeesList, DateTime date)
        {
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeeSalaryReportViewModel>();

            // The Date column is the literal produced by formatting date as yyyy-MM in C#, so
            // every row carries the same month text rather than a value from the table.
            // rhEmployeeNumber has to be in GROUP BY because it is selected without an aggregate.
            string sqlQuery = $@"
            SET DATEFORMAT ymd;
            SELECT e.idEmployees, e.number, e.name, e.rhEmployeeNumber, e.idDepartment, d.name AS depName, SUM(es.value) AS total, '{date:yyyy-MM}' AS Date
            FROM EmployeesSalary es
            INNER JOIN Employees e ON es.idEmployees = e.idEmployees
            INNER JOIN Department d ON e.idDepartment = d.idDepartment
            WHERE es.deletedAt IS NULL AND e.deletedAt IS NULL AND d.deletedAt IS NULL 
                AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)}) 
                AND YEAR(es.date) = {date.Year} AND MONTH(es.date) = {date.Month}
            GROUP BY e.idEmployees, e.number, e.name, e.idDepartment, d.name, e.rhEmployeeNumber
            ORDER BY e.number;";

            return _repository.QueryCustom<EmployeeSalaryReportViewModel>(sqlQuery, null).ToList();
        }


        /// <summary>
        /// Contracts of the given employees that end between the current moment and date, ordered
        /// by employee number and then end date. If date is earlier than now, the BETWEEN bounds
        /// are reversed and no contract matches. Each contract is its own row, so an employee with
        /// several contracts ending in the window appears several times.
        /// </summary>
        public List<EmployeesContractsReportViewModel> GetEmployeesContractsReportViewModelList(List<Guid> idEmployeesList, DateTime date)
        {
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeesContractsReportViewModel>();

            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT ec.idEmployee, e.number, e.name, e.rhEmployeeNumber, e.idDepartment, d.name AS Department, ec.endDate, c.name AS ContractName
                FROM EmployeeContract ec
                INNER JOIN Contracts c ON ec.idContract = c.idContract
                INNER JOIN Employees e ON ec.idEmployee = e.idEmployees
                INNER JOIN Department d ON e.idDepartment = d.idDepartment
                WHERE ec.deletedAt IS NULL AND c.deletedAt IS NULL AND e.deletedAt IS NULL AND d.deletedAt IS NULL 
                    AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)}) 
                    AND ec.endDate BETWEEN '{DateTimeHelper.DateTimeNowToString()}' AND '{DateTimeHelper.DateTimeToString(date)}'
                ORDER BY e.number, ec.endDate;";

            return _repository.QueryCustom<EmployeesContractsReportViewModel>(sqlQuery, null).ToList();
        }

        //EmployeesCustomExportReportViewModel
        public List<EmployeesCustomExportReportViewModel> GetEmployeesCustomExport(List<Guid> idEmployeesList)
        {
            // Wide export for the listed employees; a null or empty list returns an empty list
            // without a query. Every lookup table is inner-joined and must not be soft-deleted. An
            // employee missing any of department, profile, identity ticket city, passport country,
            // nationality, city, country or academic degree is therefore absent. The profile,
            // identity ticket city, passport country and country joins add no columns and act only
            // as these filters.
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeesCustomExportReportViewModel>();

            // Gender 0 maps to the first label and any other value to the second. maritalStatus 0
            // to 5 each map to a label, and anything else, NULL included, to an empty string. Each
            // correlated subquery takes the newest row by its own ordering, and ISNULL supplies 0
            // or an empty string when there is none. Training sums numberOfHours as minutes into
            // four-digit hours and two-digit minutes, so 90 minutes gives '0001:30'. Inside the
            // subqueries the alias c names Contracts or CareerFunction, not the outer City.
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name,
                       CASE WHEN e.gender = 0 THEN 'Masculino' ELSE 'Feminino' END AS Gender,
                       CASE WHEN e.maritalStatus = 0 THEN 'Solteiro' WHEN e.maritalStatus = 1 THEN 'Casado' WHEN e.maritalStatus = 2 THEN 'Divorciado' WHEN e.maritalStatus = 3 THEN 'Viúvo' WHEN e.maritalStatus = 4 THEN 'União de fato' WHEN e.maritalStatus = 5 THEN 'Separado' ELSE '' END AS MaritalStatus,
                       e.dateBirth AS DateBirth, e.joinDate AS JoinDate, e.rhEmployeeNumber AS RhEmployeeNumber,
                       d.name AS Department, e.identityTicket AS IdentityTicket, e.identityTicketDate AS IdentityTicketDate,
                       e.fiscalNumber AS FiscalNumber, e.socialSecurity AS SocialSecurity,
                       acaDegree.name AS AcademicDegreeName, nat.name AS NationalityName,
                       e.address AS Address, e.postalCode AS PostalCode, city1.name AS CityName,
                       e.companyMobilePhone AS CompanyMobilePhone, e.companyEmail AS CompanyEmail,
                       ISNULL((SELECT TOP(1)(total - used + older) FROM VacationsResume vr WHERE vr.deletedAt IS NULL AND vr.idEmployee = e.idEmployees ORDER BY vr.year DESC), 0) AS Vacations,
                       ISNULL((SELECT TOP(1)balance FROM HoursPackage hp WHERE hp.deletedAt IS NULL AND hp.idEmployee = e.idEmployees ORDER BY hp.year DESC, hp.month DESC), 0) AS HoursPackage,
                       ISNULL((SELECT RIGHT('0000' + CAST((SUM(t.numberOfHours) / 60) AS VARCHAR(8)), 4) + ':' + RIGHT('00' + CAST((SUM(t.numberOfHours) % 60) AS VARCHAR(2)), 2) FROM Training t WHERE t.deletedAt IS NULL AND t.idEmployee = e.idEmployees GROUP BY t.idEmployee), 0) AS Training,
                       ISNULL((SELECT TOP(1)c.name FROM EmployeeContract ec INNER JOIN Contracts c ON ec.idContract = c.idContract WHERE ec.deletedAt IS NULL AND c.deletedAt IS NULL AND ec.idEmployee = e.idEmployees ORDER BY ec.startDate DESC), '') AS ContractName,
                       ISNULL((SELECT TOP(1)ec.startDate FROM EmployeeContract ec WHERE ec.deletedAt IS NULL AND ec.idEmployee = e.idEmployees ORDER BY ec.startDate DESC), '') AS ContractDate,
                       ISNULL((SELECT TOP(1)c.name FROM EmployeeCareerFunction ec INNER JOIN CareerFunction c ON ec.idCareerFunction = c.idCareerFunction WHERE ec.deletedAt IS NULL AND c.deletedAt IS NULL AND ec.idEmployee = e.idEmployees ORDER BY ec.startDate DESC), '') AS Category,
                       ISNULL((SELECT TOP(1)es.value FROM EmployeesSalary es WHERE es.deletedAt IS NULL AND es.idEmployees = e.idEmployees ORDER BY es.date DESC), 0) AS Salary,
                       e.exitDate AS ExitDate
                FROM Employees e
                INNER JOIN Department d ON e.idDepartment = d.idDepartment
                INNER JOIN [Profile] p ON e.idProfile = p.idProfile
                INNER JOIN City c ON e.identityTicketCity = c.idCity
                INNER JOIN Country country ON e.passportCountry = country.idCountry
                INNER JOIN Nationality nat ON e.nationality = nat.idNationality
                INNER JOIN City city1 ON e.city = city1.idCity
                INNER JOIN Country country1 ON e.country = country1.idCountry
                INNER JOIN AcademicDegree acaDegree ON e.idAcademicDegree = acaDegree.idAcademicDegree
                WHERE e.deletedAt IS NULL AND d.deletedAt IS NULL AND p.deletedAt IS NULL
                      AND c.deletedAt IS NULL AND country.deletedAt IS NULL AND nat.deletedAt IS NULL
                      AND city1.deletedAt IS NULL AND country1.deletedAt IS NULL AND acaDegree.deletedAt IS NULL
                      AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY e.number;";

            return _repository.QueryCustom<EmployeesCustomExportReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Employee data-change records with the given approval state, joined to the employee, the
        /// department and the user who made the change. deleted = true drops the soft-delete filter
        /// on the change rows, so removed changes are listed as well; the joined employee,
        /// department and user must still be live. UserName prefers the user's name and falls back
        /// to username when the name is NULL or empty, because NULLIF turns '' into NULL.
        /// </summary>
        public List<EmployeesDataChangedHistoricReportViewModel> GetEmployeesDataChanged(bool approved, bool deleted, string order)
        {
            // The fragment ends with AND, so the WHERE clause reads correctly whether the fragment
            // is present or empty. When it is empty, the clause starts directly at e.deletedAt.
            string filterDeleted = deleted ? "" : "edc.deletedAt IS NULL AND";
            // Accepts DESC in any letter case and with surrounding spaces. Anything else, null
            // included, becomes ASC, so only one of these two words reaches ORDER BY.
            string sortOrder = string.Equals(order?.Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

            // The string.Format slots are {0} for the optional delete filter, {1} for the approved
            // flag as converted by Conversions.BoolToInt, and {2} for the sort direction. The Date
            // column shows updatedAt when it is set, but sorting always uses createdAt.
            string sqlQuery = string.Format(@"
                SET DATEFORMAT ymd;
                SELECT edc.idEmployeesDataChanged AS IdEmployeesDataChanged, e.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, d.name AS Department, edc.name AS NameField, edc.value AS Value, edc.oldValue AS OldValue, edc.approved AS Approved, ISNULL(edc.updatedAt, edc.createdAt) AS Date, ISNULL(NULLIF(u.name, ''), u.username) AS UserName
                FROM EmployeesDataChanged edc
                INNER JOIN Employees e ON e.idEmployees = edc.idEmployees
                INNER JOIN Department d ON d.idDepartment = e.idDepartment
                INNER JOIN Users u ON u.idUsers = edc.idUsers
                WHERE {0}
                      e.deletedAt IS NULL AND d.deletedAt IS NULL AND u.deletedAt IS NULL
                      AND edc.approved = {1}
                ORDER BY edc.createdAt {2};", filterDeleted, Conversions.BoolToInt(approved), sortOrder);

            return _repository.QueryCustom<EmployeesDataChangedHistoricReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Enabled employees with typeOfApproval 0, 3 or 4, listed either with their superiors or
        /// as having none. With hasSuperior true, EmployeeSuperior and the superior's Employees row
        /// are inner-joined, giving one row per active link, so an employee with two superiors
        /// appears twice. With hasSuperior false, no join is added, NumberSup is '0', NameSup is
        /// empty, and only employees without an active EmployeeSuperior row are kept.
        /// </summary>
        public List<EmployeesSuperiorReportViewModel> GetEmployeesSuperiorReportViewModelList(List<Guid> idEmployeesList, bool hasSuperior)
        {
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeesSuperiorReportViewModel>();

            // The three interpolated conditionals must switch together. The select list uses e2,
            // and the WHERE uses es, only when the join text is present; changing one without the
            // others leaves an unknown alias.
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e1.idEmployees AS IdEmployee, e1.number AS Number, e1.name AS Name, d.name AS Department, e1.rhEmployeeNumber AS RhEmployeeNumber, {(hasSuperior ? "e2.number" : "'0'")} AS NumberSup, {(hasSuperior ? "e2.name" : "''")} AS NameSup
                FROM Employees e1
                INNER JOIN Department d ON e1.idDepartment = d.idDepartment
                {(hasSuperior ? "INNER JOIN EmployeeSuperior es ON e1.idEmployees = es.idEmployees INNER JOIN Employees e2 ON e2.idEmployees = es.idEmployeesSuperior" : "")}
                WHERE e1.enable = 'True' AND (e1.typeOfApproval = 0 OR e1.typeOfApproval = 3 OR e1.typeOfApproval = 4) 
                    {(hasSuperior ? "AND es.deletedAt IS NULL" : "AND e1.idEmployees NOT IN (SELECT es.idEmployees FROM EmployeeSuperior es WHERE es.deletedAt IS NULL)")} 
                    AND e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY e1.number;";

            return _repository.QueryCustom<EmployeesSuperiorReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Subordinates of the listed employees. The id filter applies to e2, the superior, and
        /// each row is one subordinate of one listed superior, ordered by the superior's number.
        /// Both sides must be enabled, the superior must have typeOfApproval 0, 3 or 4, and the
        /// subordinate must not be soft-deleted. Number and Name belong to the subordinate;
        /// NumberSup and NameSup belong to the superior.
        /// </summary>
        public List<EmployeesSubordinateReportViewModel> GetEmployeesSubordinateReportViewModelList(List<Guid> idEmployeesList)
        {
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeesSubordinateReportViewModel>();

            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e1.idEmployees AS IdEmployee, e1.number AS Number, e1.name AS Name, d.name AS Department, e1.rhEmployeeNumber AS RhEmployeeNumber, e2.number AS NumberSup, e2.name AS NameSup
                FROM Employees e1
                INNER JOIN Department d ON e1.idDepartment = d.idDepartment
                INNER JOIN EmployeeSuperior es ON e1.idEmployees = es.idEmployees
                INNER JOIN Employees e2 ON e2.idEmployees = es.idEmployeesSuperior
                WHERE e2.enable = 'True' AND (e2.typeOfApproval = 0 OR e2.typeOfApproval = 3 OR e2.typeOfApproval = 4) 
                AND es.deletedAt IS NULL
                AND e1.enable = 'True' AND e1.deletedAt IS NULL
                AND e2.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY e2.number;";

            return _repository.QueryCustom<EmployeesSubordinateReportViewModel>(sqlQuery, null).ToList();
        }



        // RegisterEmployeesReport

        public List<RegisterEmployeesReportViewModel> GetRegisterEmployeesReport(List<Guid> idEmployeesList)
        {
            // Enrolment overview giving 1 or 0 per credential kind for each enabled, non-deleted
            // listed employee. Password is 1 when the column is neither NULL nor empty. The other
            // flags are 1 when at least one non-deleted row exists in the matching table: cards,
            // fingerprints, face, visible-light face, bio photo and palm. EXISTS only tests for
            // presence, so several cards still give 1 and the flags never multiply the employee's
            // rows.
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<RegisterEmployeesReportViewModel>();

            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, d.name AS NameDepartment, e.rhEmployeeNumber AS RhEmployeeNumber,
                       CASE WHEN e.password IS NOT NULL AND e.password <> '' THEN 1 ELSE 0 END AS Password,
                       CASE WHEN EXISTS (SELECT 1 FROM EmployeesRfidCards r WHERE r.idEmployees = e.idEmployees AND r.deletedAt IS NULL) THEN 1 ELSE 0 END AS Card,
                       CASE WHEN EXISTS (SELECT 1 FROM EmployeesFingerPrint f WHERE f.idEmployees = e.idEmployees AND f.deletedAt IS NULL) THEN 1 ELSE 0 END AS FingerPrint,
                       CASE WHEN EXISTS (SELECT 1 FROM EmployeesFace fa WHERE fa.idEmployees = e.idEmployees AND fa.deletedAt IS NULL) THEN 1 ELSE 0 END AS Face,
                       CASE WHEN EXISTS (SELECT 1 FROM EmployeesFaceVisibleLight fv WHERE fv.idEmployees = e.idEmployees AND fv.deletedAt IS NULL) THEN 1 ELSE 0 END AS FaceVisibleLight,
                       CASE WHEN EXISTS (SELECT 1 FROM EmployeesBioPhoto b WHERE b.idEmployees = e.idEmployees AND b.deletedAt IS NULL) THEN 1 ELSE 0 END AS BioPhoto,
                       CASE WHEN EXISTS (SELECT 1 FROM Palm p WHERE p.idEmployees = e.idEmployees AND p.deletedAt IS NULL) THEN 1 ELSE 0 END AS Palm
                FROM Employees e
                INNER JOIN Department d ON e.idDepartment = d.idDepartment
                WHERE e.deletedAt IS NULL 
                      AND e.enable = 'True'
                      AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                ORDER BY e.number;";

            return _repository.QueryCustom<RegisterEmployeesReportViewModel>(sqlQuery, null).ToList();
        }

        // TrainingReportViewModel

        public List<TrainingReportViewModel> GetTrainingAccumulatedByYear(List<Guid> idEmployeesList, int year)
        {
            // Training totals per employee for one calendar year. numberOfHours is summed and then
            // treated as minutes by dividing by 60 and taking the remainder. Only employees with
            // at least one non-deleted training dated in that year get a row, because Training
            // drives the comma joins. A null or empty id list returns an empty list without a
            // query.
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<TrainingReportViewModel>();

            // The hour part is padded to two digits and never cut; for example, 45 minutes shows
            // as "00:45" and 6000 minutes as "100:00".
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, d.name AS DepName, e.rhEmployeeNumber AS RhEmployeeNumber,
                       CASE WHEN SUM(t.numberOfHours) < 600 THEN '0' ELSE '' END + CAST(SUM(t.numberOfHours) / 60 AS VARCHAR(10)) + ':' + RIGHT('0' + CAST(SUM(t.numberOfHours) % 60 AS VARCHAR(2)), 2) AS TotalStr
                FROM Training t, Employees e, Department d
                WHERE t.deletedAt IS NULL AND e.deletedAt IS NULL AND d.deletedAt IS NULL
                      AND t.idEmployee = e.idEmployees AND e.idDepartment = d.idDepartment
                      AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)}) 
                      AND YEAR(t.dateTraining) = {year}
                GROUP BY e.idEmployees, e.number, e.name, e.idDepartment, d.name, e.rhEmployeeNumber
                ORDER BY e.number;";

            return _repository.QueryCustom<TrainingReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Profile assignments of enabled listed employees whose period overlaps the range. The
        /// four OR tests match a period that starts inside the range, ends inside it, contains its
        /// start or contains its end. Example with a range running from day 10 to day 20: a period
        /// from day 5 to day 25 fails the first two tests and passes the third. BETWEEN against
        /// NULL is unknown, so a period with no dataEnd matches only when dataInit lies inside the
        /// range.
        /// </summary>
        public List<ScaleReportViewModel> GetScaleReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<ScaleReportViewModel>();

            // Formatted once so that the same literals appear in all four overlap tests.
            string start = DateTimeHelper.DateTimeToString(startDate);
            string end = DateTimeHelper.DateTimeToString(endDate);

            string sqlQuery = $@"
                SET DATEFORMAT ymd;

                SELECT 
                    e.idEmployees AS IdEmployee,
                    e.number AS Number,
                    e.name AS Name,
                    d.name AS Department,
                    e.rhEmployeeNumber AS RhEmployeeNumber,
                    p.name AS ProfileName,
                    ep.dataInit AS DataInit,
                    ep.dataEnd AS DataEnd
                FROM Employees e
                JOIN Department d ON e.idDepartment = d.idDepartment AND d.deletedAt IS NULL
                JOIN EmployeeProfile ep ON ep.idEmployee = e.idEmployees AND ep.deletedAt IS NULL
                JOIN Profile p ON p.idProfile = ep.idProfile AND p.deletedAt IS NULL
                WHERE e.deletedAt IS NULL
                    AND e.enable = 1
                    AND e.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                    AND (
                            (ep.dataInit BETWEEN '{start}' AND '{end}')
                        OR  (ep.dataEnd BETWEEN '{start}' AND '{end}')
                        OR  ('{start}' BETWEEN ep.dataInit AND ep.dataEnd)
                        OR  ('{end}' BETWEEN ep.dataInit AND ep.dataEnd)
                        )
                ORDER BY e.number, ep.dataInit;
                ";

            return _repository.QueryCustom<ScaleReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Schedule changes of the listed employees in the range. SchedulesChanges stores the
        /// change date as separate year, month and day numbers. The query pads month and day to two
        /// digits and joins the pieces into a yyyymmdd string, so month 3 and day 7 become '03' and
        /// '07'. SQL Server reads that form as DATETIME regardless of DATEFORMAT. The same
        /// expression filters the range and, converted with style 23, becomes the Date text used
        /// for sorting. OldValue is the schedule before the change and NewValue the schedule after
        /// it.
        /// </summary>
        public List<ScheduleChangesReportViewModel> GetScheduleChangesReportViewModelList(
            List<Guid> idEmployeesList,
            DateTime startDate,
            DateTime endDate)
        {
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<ScheduleChangesReportViewModel>();

            string start = DateTimeHelper.DateTimeToString(startDate);
            string end = DateTimeHelper.DateTimeToString(endDate);
            // Built once and interpolated below.
            string employees = DomainLogicHelper.ListGuidToStringSql(idEmployeesList);

            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT 
                    e.idEmployees AS IdEmployee,
                    e.number AS Number,
                    e.name AS Name,
                    d3.name AS Department,
                    e.rhEmployeeNumber AS RhEmployeeNumber,
                    'Horário' AS TypeChange,
                    s2.name AS OldValue,
                    s.name AS NewValue,
                    CONVERT(varchar(10), 
                        CAST(
                            CAST(sc.year AS CHAR(4)) +
                            RIGHT('00' + LTRIM(sc.month), 2) +
                            RIGHT('00' + LTRIM(sc.day), 2)
                        AS DATETIME), 23) AS Date
                FROM Employees e
                JOIN SchedulesChanges sc ON sc.idEmployee = e.idEmployees AND sc.deletedAt IS NULL
                JOIN Schedules s ON s.idSchedules = sc.idScheduleAfter
                JOIN Schedules s2 ON s2.idSchedules = sc.idScheduleBefore
                JOIN Department d3 ON d3.idDepartment = e.idDepartment AND d3.deletedAt IS NULL
                WHERE e.deletedAt IS NULL
                    AND e.idEmployees IN ({employees})
                    AND CAST(CAST(sc.year AS CHAR(4)) 
                        + RIGHT('00' + LTRIM(sc.month), 2) 
                        + RIGHT('00' + LTRIM(sc.day), 2) AS DATETIME) BETWEEN '{start}' AND '{end}'

                ORDER BY Date;
                ";

            return _repository.QueryCustom<ScheduleChangesReportViewModel>(sqlQuery, null).ToList();
        }


        /// <summary>
        /// Movements tagged with a task code for the listed employees in the range, oldest first.
        /// workCode is joined to TaskManagement.code. Each row must be a time movement
        /// (isTimeMoviment 'True' or NULL), not ignored, with approved NULL or 'True', and
        /// approvedBySuperior = 1. ISNULL turns a NULL workCode into '', which is in the excluded
        /// set along with the listed codes, so only codes outside that fixed set reach the report.
        /// </summary>
        public List<TaskManagementMovementReportViewModel> GetTaskManagementMovementReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<TaskManagementMovementReportViewModel>();

            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT e.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, dep.name AS DepName, e.rhEmployeeNumber AS RhEmployeeNumber, mt.name AS MtName, tm.name AS TaskName, m.date AS Date, m.justification AS Justification, d.name AS DeviceName
                FROM Moviments AS m
                INNER JOIN MovimentsType AS mt ON m.movimentType = mt.idMovimentsType
                INNER JOIN Devices AS d ON m.device = d.idDevices
                INNER JOIN Employees AS e ON m.idEmployee = e.idEmployees
                INNER JOIN Department AS dep ON e.idDepartment = dep.idDepartment
                INNER JOIN TaskManagement AS tm ON tm.code = m.workCode
                WHERE 
                    m.deletedAt IS NULL 
                    AND mt.deletedAt IS NULL 
                    AND e.deletedAt IS NULL 
                    AND dep.deletedAt IS NULL 
                    AND tm.deletedAt IS NULL 
                    AND (m.isTimeMoviment = 'True' OR m.isTimeMoviment IS NULL)
                    AND m.idEmployee IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                    AND m.ignored = 0
                    AND m.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                    AND (m.approved IS NULL OR m.approved = 'True')
                    AND m.approvedBySuperior = 1
                    AND ISNULL(m.workCode, '') NOT IN ('0','1','-1','2','3','4','5','6','7','8','9','10','')
                ORDER BY m.date ASC;";

            return _repository.QueryCustom<TaskManagementMovementReportViewModel>(sqlQuery, null).ToList();
        }


        /// <summary>
        /// Access schedule consult for one of six fixed views chosen by option: 0 and 1 are
        /// employees with and without a time zone schedule, 2 and 3 are visitors, 4 and 5 are
        /// groups. Every case returns the same seven columns so one DTO serves them all. The cases
        /// without a schedule fill Device and Schedule with empty strings and both dates with NULL.
        /// Any other option leaves sqlQuery empty, and that empty text is what QueryCustom
        /// receives.
        /// </summary>
        public List<AccessScheduleConsultDto> GetAccessScheduleConsultListDto(int option)
        {
            string sqlQuery = string.Empty;

            switch (option)
            {
                case 0: // Time zone for employees exists
                    // One row per schedule assignment, so an employee scheduled on several devices
                    // or periods appears once for each. Only enabled employees with typeOfApproval
                    // 0, 3 or 4 are listed.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT te.idTimeZonesEmployeesSchedules AS Id,
                           e.number AS Code,
                           e.name AS Name,
                           d.name AS Device,
                           t.name AS Schedule,
                           te.startDate,
                           te.endDate
                    FROM TimeZonesEmployeesSchedules te
                    INNER JOIN Employees e ON e.idEmployees = te.idEmployees
                    INNER JOIN TimeZones t ON t.idTimeZones = te.idTimeZones
                    INNER JOIN Devices d ON d.idDevices = te.idDevices
                    WHERE e.deletedAt IS NULL
                      AND e.enable = 'true'
                      AND te.deletedAt IS NULL
                      AND t.deletedAt IS NULL
                      AND (e.typeOfApproval IN (0, 3, 4))
                    ORDER BY e.number, d.name, te.startDate";
                    break;

                case 1: // Time zone for employees not exists
                    // NOT IN against every non-deleted schedule row keeps only employees with none
                    // at all; a schedule on any device removes the employee from this list.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT e.idEmployees AS Id,
                           e.number AS Code,
                           e.name AS Name,
                           '' AS Device,
                           '' AS Schedule,
                           NULL AS startDate,
                           NULL AS endDate
                    FROM Employees e
                    WHERE e.deletedAt IS NULL
                      AND e.enable = 'true'
                      AND e.idEmployees NOT IN (
                          SELECT idEmployees FROM TimeZonesEmployeesSchedules WHERE deletedAt IS NULL
                      )
                      AND (e.typeOfApproval IN (0, 3, 4))
                    ORDER BY e.number, e.name";
                    break;

                case 2: // Time zone for visitors exists
                    // Visitors are listed whatever their active flag. Soft-deleted visitors,
                    // schedules, time zones and devices are excluded.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT te.idTimeZonesVisitorsSchedules AS Id,
                           e.number AS Code,
                           e.name AS Name,
                           d.name AS Device,
                           t.name AS Schedule,
                           te.startDate,
                           te.endDate
                    FROM TimeZonesVisitorsSchedules te
                    INNER JOIN Visitors e ON e.idVisitors = te.idVisitors
                    INNER JOIN TimeZones t ON t.idTimeZones = te.idTimeZones
                    INNER JOIN Devices d ON d.idDevices = te.idDevices
                    WHERE e.deletedAt IS NULL
                      AND te.deletedAt IS NULL
                      AND t.deletedAt IS NULL
                      AND d.deletedAt IS NULL
                    ORDER BY e.number, d.name, te.startDate";
                    break;

                case 3: // Time zone for visitors not exists
                    // Only active visitors with no non-deleted visitor schedule, sorted by name
                    // alone.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT e.idVisitors AS Id,
                           e.number AS Code,
                           e.name AS Name,
                           '' AS Device,
                           '' AS Schedule,
                           NULL AS startDate,
                           NULL AS endDate
                    FROM Visitors e
                    WHERE e.deletedAt IS NULL
                      AND e.active = 'true'
                      AND e.idVisitors NOT IN (
                          SELECT idVisitors FROM TimeZonesVisitorsSchedules WHERE deletedAt IS NULL
                      )
                    ORDER BY e.name";
                    break;

                case 4: // Time zone for group exists
                    // Group assignments. Code is the constant '0' because the group row supplies
                    // no number here, and rows sort by group name.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT te.idTimeZonesGroupsSchedules AS Id,
                           '0' AS Code,
                           g.name AS Name,
                           d.name AS Device,
                           t.name AS Schedule,
                           te.startDate,
                           te.endDate
                    FROM TimeZonesGroupsSchedules te
                    INNER JOIN Groups g ON g.idGroups = te.idGroups
                    INNER JOIN TimeZones t ON t.idTimeZones = te.idTimeZones
                    INNER JOIN Devices d ON d.idDevices = te.idDevices
                    WHERE g.deletedAt IS NULL
                      AND te.deletedAt IS NULL
                      AND t.deletedAt IS NULL
                    ORDER BY g.name, d.name, te.startDate";
                    break;

                case 5: // Time zone for group not exists
                    // The same NOT IN rule as for employees: a group with any non-deleted schedule
                    // is left out.
                    sqlQuery = $@"
                    SET DATEFORMAT ymd;
                    SELECT g.idGroups AS Id,
                           '0' AS Code,
                           g.name AS Name,
                           '' AS Device,
                           '' AS Schedule,
                           NULL AS startDate,
                           NULL AS endDate
                    FROM Groups g
                    WHERE g.deletedAt IS NULL
                      AND g.idGroups NOT IN (
                          SELECT idGroups FROM TimeZonesGroupsSchedules WHERE deletedAt IS NULL
                      )
                    ORDER BY g.name";
                    break;
            }

            return _repository.QueryCustom<AccessScheduleConsultDto>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Returns the Statistics row for the calendar day of date. The range runs from date.Date,
        /// which is midnight, to the end-of-day value from AppConstants.GetEndDay. FirstOrDefault
        /// yields null when there is no row. When there are several, it takes the first one
        /// returned, and since the query has no ORDER BY, which one that is is unspecified. SELECT
        /// * relies on the column names matching StatisticDto properties.
        /// </summary>
        public StatisticDto GetStatisticListDtoByDate(DateTime date)
        {
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT *
                FROM [Statistics]
                WHERE deletedAt IS NULL
                AND date BETWEEN '{DateTimeHelper.DateTimeToString(date.Date)}' AND '{DateTimeHelper.DateTimeToString(AppConstants.GetEndDay(date))}';";
            return _repository.QueryCustom<StatisticDto>(sqlQuery, null).FirstOrDefault();
        }

        /// <summary>
        /// Counts, per zone, the distinct employees with at least one movement in the period whose
        /// type is one of the three AppIdentifiers entry types listed. An employee entering a zone
        /// five times counts once there, but is counted again in every other zone entered. Grouping
        /// by zone name merges zones that share a name.
        /// </summary>
        public List<TotalDistinctEntriesByZonesViewModel> GetTotalDistinctEntriesByZones(DateTime startDate, DateTime endDate)
        {
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT z.name, COUNT(DISTINCT m.idEmployee) AS total
                FROM Moviments m
                INNER JOIN Zones z ON m.idZones = z.idZones
                WHERE m.deletedAt IS NULL AND z.deletedAt IS NULL
                  AND m.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                  AND m.movimentType IN ('{AppIdentifiers.idMovimentsTypeEntryWork}', '{AppIdentifiers.idMovimentsTypeEntryAfterBreak}', '{AppIdentifiers.idMovimentsTypeEntryExtraHours}')
                GROUP BY z.name";

            return _repository.QueryCustom<TotalDistinctEntriesByZonesViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// The same count per device name. COUNT(DISTINCT m.idEmployee) counts each employee once
        /// per device name, however many qualifying movements they made there.
        /// </summary>
        public List<TotalDistinctEntriesByDevicesViewModel> GetTotalDistinctEntriesByDevices(DateTime startDate, DateTime endDate)
        {
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT d.name, COUNT(DISTINCT m.idEmployee) AS total
                FROM Moviments m
                INNER JOIN Devices d ON m.device = d.idDevices
                WHERE m.deletedAt IS NULL AND d.deletedAt IS NULL
                  AND m.date BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                  AND m.movimentType IN ('{AppIdentifiers.idMovimentsTypeEntryWork}', '{AppIdentifiers.idMovimentsTypeEntryAfterBreak}', '{AppIdentifiers.idMovimentsTypeEntryExtraHours}')
                GROUP BY d.name";

            return _repository.QueryCustom<TotalDistinctEntriesByDevicesViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Change history for the listed employees, combining department moves from
        /// DepartmentHistory with startDate in range and superior assignments from EmployeeSuperior
        /// created in range. EmployeeSuperior is read without a soft-delete filter, so removed
        /// links appear and their deletedAt becomes endDate. department is the employee's current
        /// department in both parts; relatedName is the historic department or the superior. UNION
        /// drops identical rows, and ORDER BY applies to the whole result.
        /// </summary>
        public List<EmployeeChangeHistory> GetEmployeeChangeHistoryDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate)
        {
            if (idEmployeesList == null || !idEmployeesList.Any())
                return new List<EmployeeChangeHistory>();

            string sqlQuery = $@"
            SET DATEFORMAT ymd;
            SELECT e1.number, e1.name, d.name AS department, '' AS relatedNumber, d2.name AS relatedName, dh.startDate AS startDate, dh.endDate AS endDate, 'Departamento' AS type
            FROM Employees e1
            INNER JOIN Department d ON e1.idDepartment = d.idDepartment
            INNER JOIN DepartmentHistory dh ON e1.idEmployees = dh.idEmployee
            INNER JOIN Department d2 ON dh.idDepartment = d2.idDepartment
            WHERE e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
            AND dh.startDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'

            UNION

            SELECT e1.number, e1.name, d.name AS department, e2.number AS relatedNumber, e2.name AS relatedName, es.createdAt AS startDate, es.deletedAt AS endDate, 'Chefia' AS type
            FROM Employees e1
            INNER JOIN Department d ON e1.idDepartment = d.idDepartment
            INNER JOIN EmployeeSuperior es ON e1.idEmployees = es.idEmployees
            INNER JOIN Employees e2 ON es.idEmployeesSuperior = e2.idEmployees
            WHERE e2.enable = 'True' AND e2.typeOfApproval IN (0, 3, 4)
            AND e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
            AND es.createdAt BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'

            ORDER BY number, startDate;";

            return _repository.QueryCustom<EmployeeChangeHistory>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Read and download status per employee for the listed warnings. The first part lists each
        /// document of a warning for each assigned employee. The second part covers warnings with
        /// no live document, taken from EmployeeWarnings, with an empty DocumentName, Download
        /// false and no download date. A row qualifies when its assignment was created, downloaded
        /// or read within the range. Only enabled employees with typeOfApproval 0, 3 or 4 appear.
        /// </summary>
        public List<WarningDocumentEmployeeReportViewModel> GetWarningsDocumentsEmployeesByWarnings(
            List<Guid> idWarningsList,
            List<Guid> idEmployeesList,
            DateTime startDate,
            DateTime endDate)
        {
            // Built once and used by both parts of the UNION.
            string warningsCondition = DomainLogicHelper.ListGuidToStringSql(idWarningsList);
            string employeesCondition = string.Empty;

            // A null or empty employee list means no employee filter at all, not an empty result.
            // The fragment uses the wde alias, which both parts define, so it can be spliced into
            // each.
            if (idEmployeesList != null && idEmployeesList.Count > 0)
            {
                employeesCondition = $" AND wde.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})";
            }

            // CAST(0 AS bit) and NULL give the second part columns compatible with the first so
            // UNION can combine them. UNION also removes exact duplicate rows.
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT wde.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, d.name AS Department, e.rhEmployeeNumber AS RhEmployeeNumber, w.title AS Title, wd.documentName AS DocumentName, wde.download AS Download, wde.dateDownload AS DateDownload, wde.readed AS Readed, wde.dateReaded AS DateReaded
                FROM Warnings w
                JOIN WarningsDocuments wd ON w.idWarnings = wd.idWarnings
                JOIN WarningsDocumentsEmployees wde ON wd.idWarningsDocuments = wde.idWarningsDocuments
                JOIN Employees e ON wde.idEmployees = e.idEmployees
                JOIN Department d ON e.idDepartment = d.idDepartment
                WHERE w.deletedAt IS NULL AND wd.deletedAt IS NULL AND wde.deletedAt IS NULL AND e.deletedAt IS NULL AND d.deletedAt IS NULL
                AND e.enable = 'True' AND e.typeOfApproval IN (0, 3, 4)
                AND w.idWarnings IN ({warningsCondition}) {employeesCondition}
                AND (wde.createdAt BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                OR wde.dateDownload BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                OR wde.dateReaded BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}')

                UNION

                SELECT wde.idEmployees AS IdEmployee, e.number AS Number, e.name AS Name, d.name AS Department, e.rhEmployeeNumber AS RhEmployeeNumber, w.title AS Title, '' AS DocumentName, CAST(0 AS bit) AS Download, NULL AS DateDownload, wde.readed AS Readed, wde.dateReaded AS DateReaded
                FROM Warnings w
                JOIN EmployeeWarnings wde ON w.idWarnings = wde.idWarnings
                JOIN Employees e ON wde.idEmployees = e.idEmployees
                JOIN Department d ON e.idDepartment = d.idDepartment
                WHERE w.deletedAt IS NULL AND wde.deletedAt IS NULL AND e.deletedAt IS NULL AND d.deletedAt IS NULL
                AND e.enable = 'True' AND e.typeOfApproval IN (0, 3, 4)
                AND w.idWarnings NOT IN (SELECT idWarnings FROM WarningsDocuments WHERE deletedAt IS NULL)
                AND w.idWarnings IN ({warningsCondition}) {employeesCondition}
                AND (wde.createdAt BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'
                OR wde.dateReaded BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}')

                ORDER BY Title, DocumentName, Number;";

            return _repository.QueryCustom<WarningDocumentEmployeeReportViewModel>(sqlQuery, null).ToList();
        }

        /// <summary>
        /// Tracking requests of the listed employees from three sources joined through idGeneral:
        /// vacations, absences with their reason, and movements. searchByOccurenceDate chooses
        /// whether the range filters the date of the vacation, absence or movement itself, or the
        /// request date. DateType always carries the occurrence date. Notes is empty for vacations,
        /// the reason name for absences and the justification for movements.
        /// </summary>
        public List<TrackingRequestConsultViewModel> GetTrackingRequestConsultViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, bool searchByOccurenceDate)
        {
            if (idEmployeesList == null || idEmployeesList.Count == 0)
                return new List<TrackingRequestConsultViewModel>();

            // Each branch uses its own alias for the occurrence date, so each needs its own column
            // expression, while tr.dateRequest is shared by all three.
            string vacationDateCondition = searchByOccurenceDate ? "v.startDate" : "tr.dateRequest";
            string absenceDateCondition = searchByOccurenceDate ? "a.startDate" : "tr.dateRequest";
            string movimentDateCondition = searchByOccurenceDate ? "m.date" : "tr.dateRequest";

            // The three SELECTs must keep the same column order, because UNION ALL pairs columns
            // by position. The approver and deleter name columns come back empty, and the raw id
            // fields are kept as text so PopulateTrackingRequestEmployeeNames can parse them
            // afterwards. ISNULL turns missing raw values into empty strings.
            string sqlQuery = $@"
                SET DATEFORMAT ymd;
                SELECT 
                    tr.idTrackingRequests AS IdTrackingRequests,
                    tr.typeOfTracking AS TypeOfTrackingCode,
                    '' AS TypeOfTrackingText,
                    tr.idGeneral AS IdGeneral,
                    tr.idEmployeesRequest AS IdEmployeesRequest,
                    tr.idEmployeesWhoMadeTheRequest AS IdEmployeesWhoMadeTheRequest,
                    tr.dateRequest AS DateRequest,
                    ISNULL(tr.approvedRejected, '') AS ApprovedRejected,
                    ISNULL(tr.idEmployeesApprovedRejected, '') AS IdEmployeesApprovedRejectedRaw,
                    tr.dateApprovedRejected AS DateApprovedRejected,
                    ISNULL(tr.deleted, '') AS Deleted,
                    ISNULL(tr.idEmployeesDeleted, '') AS IdEmployeesDeletedRaw,
                    tr.dateDeleted AS DateDeleted,
                    e1.number AS Number,
                    e1.name AS Name,
                    e4.number AS NumberEmployeesWhoMadeTheRequest,
                    e4.name AS NameEmployeesWhoMadeTheRequest,
                    '' AS NameEmployeeApproveDisplay,
                    '' AS NameEmployeeDeletedDisplay,
                    v.startDate AS DateType,
                    '' AS Notes
                FROM TrackingRequests tr
                INNER JOIN Employees e1 ON tr.idEmployeesRequest = e1.idEmployees
                INNER JOIN Employees e4 ON tr.idEmployeesWhoMadeTheRequest = e4.idEmployees
                INNER JOIN Vacations v ON tr.idGeneral = v.idVacations
                WHERE tr.typeOfTracking = 'vacations'
                  AND e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                  AND {vacationDateCondition} BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'

                UNION ALL

                SELECT 
                    tr.idTrackingRequests AS IdTrackingRequests,
                    tr.typeOfTracking AS TypeOfTrackingCode,
                    '' AS TypeOfTrackingText,
                    tr.idGeneral AS IdGeneral,
                    tr.idEmployeesRequest AS IdEmployeesRequest,
                    tr.idEmployeesWhoMadeTheRequest AS IdEmployeesWhoMadeTheRequest,
                    tr.dateRequest AS DateRequest,
                    ISNULL(tr.approvedRejected, '') AS ApprovedRejected,
                    ISNULL(tr.idEmployeesApprovedRejected, '') AS IdEmployeesApprovedRejectedRaw,
                    tr.dateApprovedRejected AS DateApprovedRejected,
                    ISNULL(tr.deleted, '') AS Deleted,
                    ISNULL(tr.idEmployeesDeleted, '') AS IdEmployeesDeletedRaw,
                    tr.dateDeleted AS DateDeleted,
                    e1.number AS Number,
                    e1.name AS Name,
                    e4.number AS NumberEmployeesWhoMadeTheRequest,
                    e4.name AS NameEmployeesWhoMadeTheRequest,
                    '' AS NameEmployeeApproveDisplay,
                    '' AS NameEmployeeDeletedDisplay,
                    a.startDate AS DateType,
                    r.name AS Notes
                FROM TrackingRequests tr
                INNER JOIN Employees e1 ON tr.idEmployeesRequest = e1.idEmployees
                INNER JOIN Employees e4 ON tr.idEmployeesWhoMadeTheRequest = e4.idEmployees
                INNER JOIN Absences a ON tr.idGeneral = a.idAbsences
                INNER JOIN Reasons r ON r.idReasons = a.reason
                WHERE tr.typeOfTracking = 'absences'
                  AND e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                  AND {absenceDateCondition} BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'

                UNION ALL

                SELECT 
                    tr.idTrackingRequests AS IdTrackingRequests,
                    tr.typeOfTracking AS TypeOfTrackingCode,
                    '' AS TypeOfTrackingText,
                    tr.idGeneral AS IdGeneral,
                    tr.idEmployeesRequest AS IdEmployeesRequest,
                    tr.idEmployeesWhoMadeTheRequest AS IdEmployeesWhoMadeTheRequest,
                    tr.dateRequest AS DateRequest,
                    ISNULL(tr.approvedRejected, '') AS ApprovedRejected,
                    ISNULL(tr.idEmployeesApprovedRejected, '') AS IdEmployeesApprovedRejectedRaw,
                    tr.dateApprovedRejected AS DateApprovedRejected,
                    ISNULL(tr.deleted, '') AS Deleted,
                    ISNULL(tr.idEmployeesDeleted, '') AS IdEmployeesDeletedRaw,
                    tr.dateDeleted AS DateDeleted,
                    e1.number AS Number,
                    e1.name AS Name,
                    e4.number AS NumberEmployeesWhoMadeTheRequest,
                    e4.name AS NameEmployeesWhoMadeTheRequest,
                    '' AS NameEmployeeApproveDisplay,
                    '' AS NameEmployeeDeletedDisplay,
                    m.date AS DateType,
                    m.justification AS Notes
                FROM TrackingRequests tr
                INNER JOIN Employees e1 ON tr.idEmployeesRequest = e1.idEmployees
                INNER JOIN Employees e4 ON tr.idEmployeesWhoMadeTheRequest = e4.idEmployees
                INNER JOIN Moviments m ON tr.idGeneral = m.idMoviments
                WHERE tr.typeOfTracking = 'moviments'
                  AND e1.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                  AND {movimentDateCondition} BETWEEN '{DateTimeHelper.DateTimeToString(startDate)}' AND '{DateTimeHelper.DateTimeToString(endDate)}'

                ORDER BY DateRequest ASC;";

            // The rows are sorted by request date across all three kinds.
            var results = _repository.QueryCustom<TrackingRequestConsultViewModel>(sqlQuery, null).ToList();
            // Name resolution runs after the main query and fills the rows in place, so it needs
            // the materialized list.
            PopulateTrackingRequestEmployeeNames(results);
            return results;
        }

        /// <summary>
        /// Fills NameEmployeeApproveDisplay and NameEmployeeDeletedDisplay with one extra query. It
        /// gathers every parseable id from both raw fields of all rows, looks up their names at
        /// once, then builds each display string from the lookup. Rows keep their order, and none
        /// are added or removed.
        /// </summary>
        private void PopulateTrackingRequestEmployeeNames(List<TrackingRequestConsultViewModel> trackingRequests)
        {
            // A null or empty list has nothing to resolve, so the caller needs no check of its
            // own.
            if (trackingRequests == null || trackingRequests.Count == 0)
            {
                return;
            }

            // The HashSet keeps each id once, so an approver shared by many requests is looked up
            // a single time.
            var employeeIds = new HashSet<Guid>();
            foreach (var item in trackingRequests)
            {
                foreach (var employeeId in ParseTrackingRequestEmployeeIds(item.IdEmployeesApprovedRejectedRaw))
                {
                    employeeIds.Add(employeeId);
                }

                foreach (var employeeId in ParseTrackingRequestEmployeeIds(item.IdEmployeesDeletedRaw))
                {
                    employeeIds.Add(employeeId);
                }
            }

            // When no valid id exists anywhere, the display fields are cleared and the lookup
            // query is skipped, so no empty IN list is ever sent.
            if (employeeIds.Count == 0)
            {
                foreach (var item in trackingRequests)
                {
                    item.NameEmployeeApproveDisplay = string.Empty;
                    item.NameEmployeeDeletedDisplay = string.Empty;
                }

                return;
            }

            // Soft-deleted employees are not excluded here, so names still resolve for employees
            // whose rows are soft-deleted.
            string sqlQuery = $@"
                SELECT idEmployees AS IdEmployees, name AS Name
                FROM Employees
                WHERE idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(employeeIds.ToList())});";

            // GroupBy before ToDictionary keeps the first name per id, since ToDictionary throws
            // on a duplicate key.
            var namesByEmployeeId = _repository.QueryCustom<TrackingRequestEmployeeNameLookup>(sqlQuery, null)
                .ToList()
                .GroupBy(x => x.IdEmployees)
                .ToDictionary(group => group.Key, group => group.First().Name);

            foreach (var item in trackingRequests)
            {
                // Ids missing from the lookup are skipped, so a request whose approver id has no
                // Employees row gets a shorter or empty display string.
                item.NameEmployeeApproveDisplay = ResolveTrackingRequestEmployeeNames(item.IdEmployeesApprovedRejectedRaw, namesByEmployeeId);
                item.NameEmployeeDeletedDisplay = ResolveTrackingRequestEmployeeNames(item.IdEmployeesDeletedRaw, namesByEmployeeId);
            }
        }

        /// <summary>
        /// Splits a raw id field on ';' and ',' and keeps, in their original order, only the pieces
        /// that parse as GUIDs after trimming. Null, empty or whitespace input gives an empty
        /// sequence. Example: two GUIDs separated by '; ' and followed by ',x' yield those two
        /// GUIDs, because 'x' fails TryParse and is dropped. Duplicates are kept, and the callers
        /// remove them.
        /// </summary>
        private static IEnumerable<Guid> ParseTrackingRequestEmployeeIds(string rawEmployeesValue)
        {
            if (string.IsNullOrWhiteSpace(rawEmployeesValue))
            {
                return Enumerable.Empty<Guid>();
            }

            var employeeIds = new List<Guid>();
            // RemoveEmptyEntries drops the empty piece between consecutive separators, as in ';;'.
            // Pieces made only of spaces survive the split, then trim to empty and fail TryParse.
            var rawIds = rawEmployeesValue.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var rawId in rawIds)
            {
                if (Guid.TryParse(rawId.Trim(), out var employeeId))
                {
                    employeeIds.Add(employeeId);
                }
            }

            return employeeIds;
        }

        /// <summary>
        /// Turns a raw id field into display text: the names of the ids found in the lookup, joined
        /// with '; ', in the order the ids appear. Distinct works on names, so an id listed twice,
        /// or two employees with identical names, produce the name once. Unknown ids and blank
        /// names are skipped.
        /// </summary>
        private static string ResolveTrackingRequestEmployeeNames(string rawEmployeesValue, Dictionary<Guid, string> namesByEmployeeId)
        {
            // An empty lookup cannot match anything, so the raw text is not even parsed.
            if (namesByEmployeeId == null || namesByEmployeeId.Count == 0)
            {
                return string.Empty;
            }

            var employeeNames = new List<string>();
            foreach (var employeeId in ParseTrackingRequestEmployeeIds(rawEmployeesValue))
            {
                if (namesByEmployeeId.TryGetValue(employeeId, out var employeeName) && !string.IsNullOrWhiteSpace(employeeName))
                {
                    employeeNames.Add(employeeName);
                }
            }

            return string.Join("; ", employeeNames.Distinct());
        }

        /// <summary>
        /// Row shape for the name lookup. Its property names match the IdEmployees and Name aliases
        /// in that query, so rows map by name; only the tracking-request name resolution uses it.
        /// </summary>
        private class TrackingRequestEmployeeNameLookup
        {
            public Guid IdEmployees { get; set; }

            public string Name { get; set; }
        }
    }
}
