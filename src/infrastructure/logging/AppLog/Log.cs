using System;

namespace track.infrastructure.logging.AppLog;

/// <summary>
/// The library's log: each line goes to standard error, with the exception when one is given.
/// </summary>
public static class Log
{
    public static void Error(string message)
    {
        Write("ERROR", message, null);
    }

    public static void Error(string message, Exception exception)
    {
        Write("ERROR", message, exception);
    }

    public static void Warn(string message)
    {
        Write("WARN", message, null);
    }

    private static void Write(string level, string message, Exception? exception)
    {
        Console.Error.WriteLine(exception == null ? $"{level} {message}" : $"{level} {message}: {exception}");
    }
}
