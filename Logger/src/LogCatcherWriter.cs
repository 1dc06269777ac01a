/*
 * Wraps each line in a LogEntry and hands it to the shared LogCatcher instance.
 */
namespace Logger
{
	internal class LogCatcherWriter : LogWriter
	{
		public override void WriteLine(string subSystem, LogSeverity severity, string format, params object[] args)
		{
			// The format must be a valid composite format string, so literal braces must be
			// doubled.
			LogEntry entry = new LogEntry(subSystem, severity, string.Format(format, args));

			LogCatcher.Instance.AddLogMessage(entry);
		}

		public override void WriteLine(string subSystem, LogSeverity severity, string message)
		{
			LogEntry entry = new LogEntry(subSystem, severity, message);

			LogCatcher.Instance.AddLogMessage(entry);
		}
	}
}
