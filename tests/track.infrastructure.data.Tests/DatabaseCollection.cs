using Xunit;

namespace track.infrastructure.data.Tests;

/// <summary>
/// The tests that share the stand-in's database run one after another.
/// </summary>
[CollectionDefinition("database")]
public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
}
