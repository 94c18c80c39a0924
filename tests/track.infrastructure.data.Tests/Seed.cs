/*
 * Several test classes refer to these as Seed.X. For example, Sales is passed as a department id
 * to the schedule list query. Their de and e0 first groups keep them apart from the 5-prefixed
 * read-side ids.
 */
using System;

namespace track.infrastructure.data.Tests;

/// <summary>
/// Ids of the rows in SeedData.sql.
/// </summary>
public static class Seed
{
    public static readonly Guid Sales = new("de000000-0000-0000-0000-000000000001");
    public static readonly Guid Support = new("de000000-0000-0000-0000-000000000002");
    public static readonly Guid Ana = new("e0000000-0000-0000-0000-000000000001");
    public static readonly Guid Bruno = new("e0000000-0000-0000-0000-000000000002");
    public static readonly Guid Carla = new("e0000000-0000-0000-0000-000000000003");
}
