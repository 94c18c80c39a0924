using System;

namespace track.domain;

/// <summary>
/// The table that GenericRepository reads and writes for an entity.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TableNameAttribute : Attribute
{
    public TableNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
