/*
 * Checks that a GenericRepository built with an empty connection string fails soft: every read
 * answers with an empty sequence, null or zero, and every write with false or zero rows, so
 * nothing in it throws.
 */
using System;
using System.Collections.Generic;
using track.domain.Entities;
using track.infrastructure.data.Repositories;
using Xunit;

namespace track.infrastructure.data.Tests;

public class GenericRepositoryOfflineTests
{
    [Fact]
    public void EmptyConnectionStringAnswersReadsWithNoRowsAndWritesWithFalse()
    {
        var repository = new GenericRepository(string.Empty, new RepositoryAuditWriter(), new RepositoryCloudSyncWriter());
        // Only the id is set; IdEmployees stays Guid.Empty, which the GetByColumn call below
        // passes on, and no assertion depends on these values.
        var vacation = new VacationDto { IdVacations = Guid.NewGuid() };

        Assert.Empty(repository.QueryCustom<VacationDto>("SELECT * FROM Vacations"));
        Assert.Empty(repository.GetAll<VacationDto>());
        Assert.Null(repository.Get<VacationDto>(vacation.IdVacations));
        Assert.Empty(repository.GetByColumn<VacationDto>(vacation.IdEmployees, "idEmployees"));
        Assert.Equal(0, repository.QueryScalar<int>("SELECT COUNT(*) FROM Vacations"));
        Assert.False(repository.Insert(vacation));
        Assert.False(repository.Update(vacation));
        Assert.False(repository.Delete<VacationDto>(vacation.IdVacations));
        Assert.False(repository.DeleteByColumns<VacationDto>(new Dictionary<string, object> { { "idEmployees", Guid.Empty } }));
        Assert.False(repository.UpdateDeleteCustom("UPDATE Vacations SET approved = 1"));
        Assert.Equal(0, repository.ExecuteCustom("DELETE FROM Vacations"));
    }
}
