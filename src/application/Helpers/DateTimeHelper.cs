using System;
using System.Globalization;

namespace track.application.Helpers;

/// <summary>
/// Dates as the repositories write them into T-SQL after SET DATEFORMAT ymd.
/// </summary>
public static class DateTimeHelper
{
    public static string DateTimeToString(this DateTime date)
    {
        return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public static string DateTimeNowToString()
    {
        return DateTimeToString(DateTime.Now);
    }
}
