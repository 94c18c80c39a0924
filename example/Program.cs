/*
 * Adds one vacation through the library against the database that the first argument names, lists
 * the employee's July 2026 vacations, then deletes that vacation with a justification, using the
 * id that the add returned.
 */
using System;
using track.infrastructure.data.Repositories;

namespace track.example;

/// <summary>
/// The library in use: a vacation added, listed and deleted with a justification, against the
/// database that the connection string names.
/// Usage: dotnet run --project example -- "connection string" [employee id]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: VacationExample <connection string> [employee id]");
            // Exit code 2 marks a missing connection string, and 0 marks a completed run.
            return 2;
        }

        // Without a second argument a fresh random employee id is used.
        var idEmployees = args.Length > 1 ? Guid.Parse(args[1]) : Guid.NewGuid();
        var repository = new GenericRepository(args[0], new RepositoryAuditWriter(), new RepositoryCloudSyncWriter());
        var vacations = new VacationRepository(repository);

        var idVacations = vacations.AddVacation(idEmployees, new DateTime(2026, 7, 6), new DateTime(2026, 7, 10), 5, "Summer holidays", true, Guid.NewGuid(), true);
        Console.WriteLine($"AddVacation for employee {idEmployees}: {idVacations}");

        // The window ends at 23:59:59 on 31 July, so it spans the whole month, including the 6–10
        // July vacation just added.
        var list = vacations.GetVacationListDto([idEmployees], new DateTime(2026, 7, 1), new DateTime(2026, 7, 31, 23, 59, 59));
        Console.WriteLine($"GetVacationListDto from 2026-07-01 to 2026-07-31: {list.Count} vacation(s)");
        foreach (var vacation in list)
        {
            Console.WriteLine($"  {vacation.IdVacations}: {vacation.StartDate:yyyy-MM-dd} to {vacation.EndDate:yyyy-MM-dd}, {vacation.NumberDays} days, \"{vacation.Observations}\"");
        }

        // Guid.Parse throws unless AddVacation returned Guid text.
        var deleted = vacations.DeleteVacationWithJustification(idEmployees, Guid.Parse(idVacations), "Plans changed");
        Console.WriteLine($"DeleteVacationWithJustification: {deleted}");
        return 0;
    }
}
