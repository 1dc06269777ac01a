/*
 * Callback signature LogCatcher uses to pass each entry to its handler.
 */
namespace Logger
{
	public delegate void NewLogMessageEventDelegate(LogEntry entry);
}
