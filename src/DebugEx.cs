using System;
using UnityEngine;

/// <summary>
/// The game's gated log: nothing is written while enabled is false, and the plain Log calls are
/// written only at LogLevel.Normal. Warnings and errors pass at every level.
/// </summary>
public static class DebugEx
{
    public enum LogLevel
    {
        Normal,
        Warning,
        Error
    }

    public static bool enabled = true;
    public static LogLevel logLevel = LogLevel.Normal;

    public static void Log(string message)
    {
        if (enabled && logLevel == LogLevel.Normal) Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        if (enabled && logLevel <= LogLevel.Warning) Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        if (enabled) Debug.LogError(message);
    }

    public static void LogError(Exception e)
    {
        if (enabled) Debug.LogError(e.ToString());
    }

    public static void LogFormatted(string format, params object[] args)
    {
        if (enabled && logLevel == LogLevel.Normal) Debug.Log(string.Format(format, args));
    }

    public static void LogWarningFormatted(string format, params object[] args)
    {
        if (enabled && logLevel <= LogLevel.Warning) Debug.LogWarning(string.Format(format, args));
    }

    public static void LogErrorFormatted(string format, params object[] args)
    {
        if (enabled) Debug.LogError(string.Format(format, args));
    }
}

// Four files import the alias target as a namespace (using Debuger;).
namespace Debuger { }
