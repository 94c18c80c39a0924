using System;

namespace track.domain.Constants;

public static class AppConstants
{
    /// <summary>
    /// The last second of the given day.
    /// </summary>
    public static DateTime GetEndDay(DateTime date)
    {
        return date.Date.AddDays(1).AddSeconds(-1);
    }
}
