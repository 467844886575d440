using System;
using System.Diagnostics;

namespace SharedCS
{
    /// <summary>
    /// Writes to the system event log under the program's name, and always to the log file too, as
    /// the event log may be missing or do nothing (as under Mono).
    /// </summary>
    public static class NXEventLogger
    {
        public enum EventID { StopFatal = 2001, DetectFatal = 2002, SuccessRestoreROFail = 2003 }

        public static void LogStopFatal(string message)
        {
            Write((long)EventID.StopFatal, message, EventLogEntryType.Error);
        }

        public static void LogDetectFatal(string message)
        {
            Write((long)EventID.DetectFatal, message, EventLogEntryType.Error);
        }

        public static void LogInfo(long id, string message)
        {
            Write(id, message, EventLogEntryType.Information);
        }

        public static void LogError(int id, string[] parameters)
        {
            Write(id, string.Join(Environment.NewLine, parameters), EventLogEntryType.Error);
        }

        private static void Write(long id, string message, EventLogEntryType type)
        {
            string line = string.Format("Event {0}: {1}", id, message);
            if (type == EventLogEntryType.Error)
            {
                NXLogger.LogError(line);
            }
            else
            {
                NXLogger.LogInfo(line);
            }
            try
            {
                EventLog.WriteEntry(Process.GetCurrentProcess().ProcessName, message, type, (int)id);
            }
            catch (Exception e)
            {
                NXLogger.LogDebug("Event log not written: " + e.Message);
            }
        }
    }
}
