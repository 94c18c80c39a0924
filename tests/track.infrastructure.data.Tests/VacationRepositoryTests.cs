/*
 * Exercises VacationRepository's add, soft-delete and list queries against the shared database.
 * AddVacation returns the new id as a string: tests parse it to a Guid for Get and the delete
 * calls, and pass it unchanged to the LiveLinks SQL. LiveLinks reads the EmployeeVacations link
 * rows directly so each test can check that a vacation and its link change together. The list test
 * uses a fresh employee Guid, so no other rows can enter its results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using track.domain.Entities;
using track.infrastructure.data.Repositories;
using Xunit;

namespace track.infrastructure.data.Tests;

[Collection("database")]
public class VacationRepositoryTests
{
    private readonly DatabaseFixture fixture;

    public VacationRepositoryTests(DatabaseFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// Counts only link rows whose deletedAt is null, so a soft-deleted link reads as 0.
    /// </summary>
    private int LiveLinks(Guid employee, string idVacations)
    {
        return fixture.NewRepository().QueryScalar<int>("SELECT COUNT(*) FROM EmployeeVacations WHERE deletedAt IS NULL AND idEmployees = @Employee AND idVacations = @Id", new { Employee = employee, Id = idVacations });
    }

    [Fact]
    public void AddVacationStoresTheVacationAndItsLinkAndDeleteVacationRemovesBoth()
    {
        var repository = fixture.NewRepository();
        var vacations = new VacationRepository(repository);
        var type = Guid.NewGuid();

        // The arguments are employee, start, end, days, observations, approved, type and
        // approved-by-superior, as the tuple on the next line maps them.
        var id = vacations.AddVacation(Seed.Bruno, new DateTime(2026, 3, 2), new DateTime(2026, 3, 6), 5, "Spring", true, type, false);

        var stored = repository.Get<VacationDto>(Guid.Parse(id));
        // The single type Guid is expected in both TypeVacation and IdVacationsType, and the int 5
        // comes back as 5f.
        Assert.Equal((Seed.Bruno, new DateTime(2026, 3, 2), new DateTime(2026, 3, 6), 5f, "Spring", true, type, type, false), (stored.IdEmployees, stored.StartDate, stored.EndDate, stored.NumberDays, stored.Observations, stored.Approved, stored.TypeVacation, stored.IdVacationsType, stored.ApprovedBySuperior));
        Assert.Equal(1, LiveLinks(Seed.Bruno, id));

        Assert.True(vacations.DeleteVacation(Seed.Bruno, Guid.Parse(id)));
        // After DeleteVacation, Get returns null for the id.
        Assert.Null(repository.Get<VacationDto>(Guid.Parse(id)));
        Assert.Equal(0, LiveLinks(Seed.Bruno, id));
    }

    [Fact]
    public void DeleteVacationWithJustificationReplacesTheObservationsAndStampsDeletedAt()
    {
        var repository = fixture.NewRepository();
        var vacations = new VacationRepository(repository);
        var id = vacations.AddVacation(Seed.Bruno, new DateTime(2026, 4, 6), new DateTime(2026, 4, 7), 2, "Easter", true, Guid.NewGuid(), true);

        Assert.True(vacations.DeleteVacationWithJustification(Seed.Bruno, Guid.Parse(id), "Cancelled by HR"));

        // Raw SQL without a deletedAt filter still finds the row, showing it was stamped and not
        // removed.
        var row = repository.QueryCustom<VacationDto>("SELECT * FROM Vacations WHERE idVacations = @Id", new { Id = id }).Single();
        Assert.Equal("Cancelled by HR", row.Observations);
        Assert.NotNull(row.DeletedAt);
        Assert.Equal(0, LiveLinks(Seed.Bruno, id));
        // An unknown vacation id makes the call return false.
        Assert.False(vacations.DeleteVacationWithJustification(Seed.Bruno, Guid.NewGuid(), "Missing"));
    }

    [Fact]
    public void GetVacationListDtoFiltersByApprovalAndByAnyOverlapWithTheDates()
    {
        var repository = fixture.NewRepository();
        var vacations = new VacationRepository(repository);
        var employee = Guid.NewGuid();
        // Inserted directly with dates in July but a DateOfProccess of June 3 at 12:00, which
        // matters to the date-window checks below.
        var processed = new VacationDto { IdVacations = Guid.NewGuid(), IdEmployees = employee, StartDate = new DateTime(2026, 7, 1), EndDate = new DateTime(2026, 7, 2), Observations = "processed", Approved = true, ApprovedBySuperior = true, DateOfProccess = new DateTime(2026, 6, 3, 12, 0, 0), CreatedAt = DateTime.Now };
        Assert.True(repository.Insert(processed));
        vacations.AddVacation(employee, new DateTime(2026, 6, 1), new DateTime(2026, 6, 5), 5, "spanning", true, Guid.NewGuid(), true);
        vacations.AddVacation(employee, new DateTime(2026, 6, 2), new DateTime(2026, 6, 2, 23, 0, 0), 1, "unapproved", true, Guid.NewGuid(), false);
        vacations.AddVacation(employee, new DateTime(2026, 8, 1), new DateTime(2026, 8, 3), 3, "august", true, Guid.NewGuid(), true);
        string[] List(DateTime? start, DateTime? end, int approvedFilter) => vacations.GetVacationListDto([employee], start, end, approvedFilter).Select(v => v.Observations).ToArray();

        // Filter 1 keeps the rows whose last AddVacation argument was true, plus the inserted row
        // with ApprovedBySuperior set. The order follows StartDate: June 1, July 1, August 1.
        Assert.Equal(["spanning", "processed", "august"], List(null, null, 1));
        // Filter 2 returns only the row added with false, and filter 0 returns all four.
        Assert.Equal(["unapproved"], List(null, null, 2));
        Assert.Equal(["spanning", "unapproved", "processed", "august"], List(null, null, 0));
        // Window June 3 to June 4 23:59:59. "spanning" (June 1–5) overlaps it. "processed" has
        // July dates and matches only through its June 3 DateOfProccess. "august" falls outside,
        // and "unapproved" is excluded by both the filter and its dates.
        Assert.Equal(["spanning", "processed"], List(new DateTime(2026, 6, 3), new DateTime(2026, 6, 4, 23, 59, 59), 1));
        // A one-hour window on June 2 falls inside both "spanning" and "unapproved" (June 2 00:00
        // to 23:00).
        Assert.Equal(["spanning", "unapproved"], List(new DateTime(2026, 6, 2, 8, 0, 0), new DateTime(2026, 6, 2, 9, 0, 0), 0));
        // An empty employee list gives an empty result.
        Assert.Empty(vacations.GetVacationListDto([], null, null, 0));
    }
}
