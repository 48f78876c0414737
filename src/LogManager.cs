using System.Text;
using UnityEngine;

/// <summary>
/// Switches the game's logging: DebugEx's level, an in-memory copy of the log that Lua can pop,
/// and the on-screen reporter object that GameManager holds.
/// </summary>
public class LogManager
{
    private static LogManager instance;

    public static LogManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LogManager();
            }
            return instance;
        }
    }

    private StringBuilder memoryLog;

    /// <summary>
    /// From now on every log line is also kept in memory until PopInMemoryLogs takes it.
    /// </summary>
    public void EnableInMemoryLogger()
    {
        if (memoryLog != null) return;
        memoryLog = new StringBuilder();
        Application.RegisterLogCallback(OnLog);
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (memoryLog)
        {
            memoryLog.Append('[').Append(type).Append("] ").Append(condition).Append('\n');
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                memoryLog.Append(stackTrace).Append('\n');
            }
        }
    }

    /// <summary>
    /// The lines kept since the last call; empty while the in-memory logger is off.
    /// </summary>
    public string PopInMemoryLogs()
    {
        if (memoryLog == null) return string.Empty;
        lock (memoryLog)
        {
            string logs = memoryLog.ToString();
            memoryLog.Length = 0;
            return logs;
        }
    }

    public void EnableDebugLog(DebugEx.LogLevel level)
    {
        DebugEx.enabled = true;
        DebugEx.logLevel = level;
    }

    public void SetDebugLogLevel(int level)
    {
        EnableDebugLog((DebugEx.LogLevel)level);
    }

    public static void EnableReporter(bool enable)
    {
        ZENVOVIO.GameManager gameManager = ZENVOVIO.GameManager.Instance;
        if (gameManager != null && gameManager.reporter != null)
        {
            gameManager.reporter.SetActive(enable);
        }
    }
}
