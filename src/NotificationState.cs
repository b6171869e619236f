/// <summary>
/// Notification badge state; the names match the server's status strings (parsed with Enum.Parse).
/// </summary>
public enum NotificationState
{
    UNDEFINED,
    none,
    active,
    fresh,
    changed,
    completed,
    failed
}
