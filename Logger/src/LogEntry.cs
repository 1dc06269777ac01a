/*
 * Immutable record of one log line: its subsystem, severity and message, and the moment it was
 * created.
 */
using System;

namespace Logger
{
    public class LogEntry
    {
        private DateTime __Date;
        private string __SubSystem;
        private LogSeverity __Severity;
        private string __Message;

        /// <summary>
        /// Arguments are stored as given, null included, without checks.
        /// </summary>
        public LogEntry(string subSystem, LogSeverity severity, string message)
        {
            // The timestamp is local time taken at construction, not when the entry is stored or
            // shown.
            __Date = DateTime.Now;
            __SubSystem = subSystem;
            __Severity = severity;
            __Message = message;
        }

        public DateTime Date
        {
            get
            {
                return __Date;
            }
        }

        public string SubSystem
        {
            get
            {
                return __SubSystem;
            }
        }

        public LogSeverity Severity
        {
            get
            {
                return __Severity;
            }
        }

        public string Message
        {
            get
            {
                return __Message;
            }
        }
    }
}
