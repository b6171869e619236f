using UnityEngine;

/// <summary>
/// One captured log message of the in-game console.
/// </summary>
public class Log
{
    public string message;
    public string stackTrace;
    public LogType type;
}
