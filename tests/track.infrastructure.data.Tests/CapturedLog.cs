using System;
using System.IO;

namespace track.infrastructure.data.Tests;

/// <summary>
/// Runs an action with standard error, where the library's log writes, captured.
/// </summary>
public static class CapturedLog
{
    public static string Of(Action action)
    {
        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(error);
        }

        return log.ToString();
    }
}
