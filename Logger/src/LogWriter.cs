/*
 * Base for log sinks, which must accept a ready message or a format with arguments.
 */
namespace Logger
{
	public abstract class LogWriter
	{
		public abstract void WriteLine(string subSystem, LogSeverity severity, string message);
		public abstract void WriteLine(string subSystem, LogSeverity severity, string format, params object[] args);
	}
}
