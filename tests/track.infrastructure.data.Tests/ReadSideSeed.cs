/*
 * Names read-side seed rows by fixed GUIDs: 5, a two-digit table number, zeros, then the row. Mine
 * tells them apart from rows seeded elsewhere in shared tables.
 */
using System;

namespace track.infrastructure.data.Tests;

/// <summary>
/// Ids of the read-side rows in SeedData.sql: '5TT00000-0000-0000-0000-n', TT numbering the table.
/// </summary>
internal static class ReadSideSeed
{
    public static readonly Guid UserAna = Id(1, 1), UserVisitor = Id(1, 2), Role = Id(2, 1), DeptA = Id(6, 1), DeptB = Id(6, 2);
    public static readonly Guid EmpBoss = Id(13, 1), EmpDept = Id(13, 2), EmpSub = Id(13, 3), EmpType1 = Id(13, 5);
    public static readonly Guid SchedA = Id(18, 1), SchedB = Id(18, 2), SchedC = Id(18, 3);
    public static readonly Guid VisitorA = Id(36, 1), VisitorB = Id(36, 2);

    public static Guid Id(int table, int n)
    {
        // Id(13, 2) gives 51300000-0000-0000-0000-000000000002. The table must be 0 to 99 so the
        // first group stays eight characters long.
        return new Guid($"5{table:D2}00000-0000-0000-0000-{n:D12}");
    }

    public static bool Mine(Guid id)
    {
        return id.ToString().StartsWith('5');
    }
}
