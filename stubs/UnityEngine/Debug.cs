// Stand-in for UnityEngine.Debug: every log goes to Console.Out as one "log: ..." line.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);

        public static void LogWarning(object message) => Write(message, LogType.Warning);

        public static void LogError(object message) => Write(message, LogType.Error);

        public static void LogException(Exception exception) => Engine.ReportException(exception);

        /// <summary>
        /// Unlike Unity, which shows the line in the Scene view for duration seconds, this stub
        /// draws nothing.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        private static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.Out.WriteLine("log: " + Engine.OneLine(text));
            Application.RaiseLog(text, "", type);
        }
    }
}
