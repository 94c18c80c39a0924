using System;
using System.Collections.Generic;
using System.Linq;

namespace track.application.Helpers;

public static class DomainLogicHelper
{
    /// <summary>
    /// The text inside an IN (...) list: each id quoted, comma-separated.
    /// </summary>
    public static string ListGuidToStringSql(List<Guid> idList)
    {
        return string.Join(", ", idList.Select(id => $"'{id}'"));
    }
}
