/*
 * Stores and reads employee vacations, keeping each Vacations row paired with a row in the
 * EmployeeVacations junction table. AddVacation inserts the vacation through GenericRepository and
 * then adds the junction row. Both delete methods first mark the junction row deleted, then remove
 * or mark the vacation itself. Queries write the employee list, date range and approval state
 * straight into the SQL text. SET DATEFORMAT ymd makes SQL Server read date strings as
 * year-month-day.
 */
using track.application.Helpers;
using track.application.Interfaces;
using track.domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.infrastructure.data.Repositories
{
    public class VacationRepository : IVacationRepository
    {
        private readonly GenericRepository _repository;

        public VacationRepository(GenericRepository repository)
        {
            _repository = repository;
        }

        public List<VacationDto> GetVacationListDto(List<Guid> idEmployeesList, DateTime? startDate = null, DateTime? endDate = null, int approvedFilter = 1)
        {
            // An empty list is returned without querying, which also keeps the IN clause below
            // from being built empty.
            if (idEmployeesList == null || !idEmployeesList.Any())
            {
                return new List<VacationDto>();
            }

            var approvedCondition = "";
            // approvedFilter 1, the default, keeps vacations approved both generally and by the
            // superior. 2 keeps those missing either approval. Any other value, such as 0, adds no
            // approval filter.
            switch (approvedFilter)
            {
                case 1:
                    approvedCondition = " AND v.approved = 1 AND v.approvedBySuperior = 1";
                    break;
                case 2:
                    approvedCondition = "  AND (v.approved = 0 OR v.approvedBySuperior = 0)";
                    break;
            }

            string dateFilter = "";
            // The date filter applies only when both bounds are given. A vacation matches if its
            // start, end or processing date falls in the range, with both bounds included, or if
            // it starts before the range and ends after it.
            if (startDate.HasValue && endDate.HasValue)
            {
                dateFilter = $@"
                AND (
                      v.startDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate.Value)}' AND '{DateTimeHelper.DateTimeToString(endDate.Value)}'
                      OR v.endDate BETWEEN '{DateTimeHelper.DateTimeToString(startDate.Value)}' AND '{DateTimeHelper.DateTimeToString(endDate.Value)}'
                      OR '{DateTimeHelper.DateTimeToString(startDate.Value)}' BETWEEN v.startDate AND v.endDate
                      OR v.dateOfProccess BETWEEN '{DateTimeHelper.DateTimeToString(startDate.Value)}' AND '{DateTimeHelper.DateTimeToString(endDate.Value)}'
                  )";
            }
            // Results are grouped by employee and, within each employee, ordered by start date.
            var sqlGetVacationList = $@"
                SET DATEFORMAT ymd;
                SELECT v.*
                FROM Vacations v
                WHERE v.deletedAt IS NULL
                  AND v.idEmployees IN ({DomainLogicHelper.ListGuidToStringSql(idEmployeesList)})
                  {dateFilter}
                  {approvedCondition}
                ORDER BY v.idEmployees, v.startDate";

            return _repository.QueryCustom<VacationDto>(sqlGetVacationList, null).ToList();
        }

        /// <summary>
        /// Returns the new vacation id as text, or "-1" when the insert reports failure; in that
        /// case no junction row is written.
        /// </summary>
        public string AddVacation(Guid idEmployees, DateTime startDate, DateTime endDate, double numberDays, string observations, bool approved, Guid typeVacation, bool approvedBySuperior)
        {
            // typeVacation fills both TypeVacation and IdVacationsType, and numberDays is narrowed
            // to float. A null observation is stored as an empty string, and CreatedAt uses local
            // time.
            var newVacation = new VacationDto
            {
                IdVacations = Guid.NewGuid(),
                IdEmployees = idEmployees,
                StartDate = startDate,
                EndDate = endDate,
                NumberDays = (float)numberDays,
                Observations = observations ?? "",
                Approved = approved,
                TypeVacation = typeVacation,
                IdVacationsType = typeVacation,
                ApprovedBySuperior = approvedBySuperior,
                CreatedAt = DateTime.Now
            };

            var resultado = _repository.Insert(newVacation);
            if (!resultado)
            {
                return "-1";
            }

            // Adiciona relação na tabela de junção EmployeeVacations
            AddEmployeeVacationsJunction(idEmployees, newVacation.IdVacations);

            return newVacation.IdVacations.ToString();
        }

        public bool DeleteVacation(Guid idEmployees, Guid idVacations)
        {
            // Deleta a relação na tabela de junção primeiro (soft delete)
            SoftDeleteEmployeeVacationsJunction(idEmployees, idVacations);

            // The result reflects only the vacation delete, not the junction update before it.
            return _repository.Delete<VacationDto>(idVacations, null);
        }

        public bool DeleteVacationWithJustification(Guid idEmployees, Guid idVacations, string justification)
        {
            // Deleta a relação na tabela de junção primeiro (soft delete)
            SoftDeleteEmployeeVacationsJunction(idEmployees, idVacations);

            // Busca a entidade para fazer soft delete com deletedAt preenchido
            var vacationDto = _repository.Get<VacationDto>(idVacations);
            // A missing or already deleted vacation gives false, so a second call for the same id
            // returns false.
            if (vacationDto == null || vacationDto.DeletedAt != null)
            {
                return false;
            }

            // Soft delete: marca com data/hora de exclusão
            vacationDto.DeletedAt = DateTime.Now;
            // The justification replaces any earlier observations rather than being added to them.
            vacationDto.Observations = justification;

            return _repository.Update<VacationDto>(vacationDto);
        }

        /// <summary>
        /// Public, so a vacation can be linked to an employee outside AddVacation as well. Each
        /// call adds a new junction row with a fresh id and the current time, without checking for
        /// an existing link.
        /// </summary>
        public void AddEmployeeVacationsJunction(Guid idEmployees, Guid idVacations)
        {
            var sqlAddEmployeeVacations = $@"SET DATEFORMAT ymd 
                INSERT INTO EmployeeVacations (idEmployeeVacations, idEmployees, idVacations, createdAt) 
                VALUES('{Guid.NewGuid()}', '{idEmployees}', '{idVacations}', '{DateTimeHelper.DateTimeNowToString()}')";

            _repository.ExecuteCustom(sqlAddEmployeeVacations, null);
        }

        private void SoftDeleteEmployeeVacationsJunction(Guid idEmployees, Guid idVacations)
        {
            // Only rows still live are touched, so a repeated call keeps the first deletion time;
            // if no row matches, nothing changes.
            var sqlSoftDeleteEmployeeVacations = $@"SET DATEFORMAT ymd 
                UPDATE EmployeeVacations SET deletedAt = '{DateTimeHelper.DateTimeNowToString()}' 
                WHERE deletedAt IS NULL AND idEmployees = '{idEmployees}' AND idVacations = '{idVacations}'";

            _repository.ExecuteCustom(sqlSoftDeleteEmployeeVacations, null);
        }

    }
}
