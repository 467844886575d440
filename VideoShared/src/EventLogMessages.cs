/*
 * Maps event log message ids to localized resource text, building the lookup table on the first
 * call to Message.
 */
using SharedCS;
using System.Collections.Generic;

namespace VideoShared
{
    static public class EventLogMessages
    {
        public enum Id
        {
            // General Events
            ReportGenerated = 1001,
        }

        private static Dictionary<Id, string> _logIdMessages;
        public static string Message(EventLogMessages.Id msgId)
        {
            // The table is filled only on the first call, and later calls reuse it.
            if (null == _logIdMessages)
            {
                _logIdMessages = new Dictionary<EventLogMessages.Id, string>();
                _logIdMessages[EventLogMessages.Id.ReportGenerated] = Properties.Resources.ReportGenerated;
                
            }
            // An id without an entry makes the dictionary indexer throw KeyNotFoundException.
            return _logIdMessages[msgId];
        }
    }
}
