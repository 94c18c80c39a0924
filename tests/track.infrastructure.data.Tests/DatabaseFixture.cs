using System;
using System.IO;
using SqlServerStandIn;
using track.infrastructure.data.Repositories;

namespace track.infrastructure.data.Tests;

/// <summary>
/// Starts the SQL Server stand-in on a free port with the schema and the seed data, and builds the
/// repositories as a caller does.
/// </summary>
public sealed class DatabaseFixture : IDisposable
{
    private readonly StandInServer server;

    public DatabaseFixture()
    {
        server = new StandInServer(0, [Path.Combine(AppContext.BaseDirectory, "Schema.sql"), Path.Combine(AppContext.BaseDirectory, "SeedData.sql")]);
        ConnectionString = $"Data Source=127.0.0.1,{server.Port};User ID=track;Password=track;Encrypt=False";
    }

    public string ConnectionString { get; }

    public GenericRepository NewRepository()
    {
        return new GenericRepository(ConnectionString, new RepositoryAuditWriter(), new RepositoryCloudSyncWriter());
    }

    public void Dispose()
    {
        server.Dispose();
    }
}
