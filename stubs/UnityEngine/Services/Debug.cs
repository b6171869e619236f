// Stand-in for UnityEngine.Debug: logs to standard output (skeleton; the services owner fills it in).
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
        public static void LogWarning(object message) { System.Console.WriteLine(message); }
        public static void LogError(object message) { System.Console.WriteLine(message); }
        public static void LogException(System.Exception exception) { System.Console.WriteLine(exception); }
    }
}
