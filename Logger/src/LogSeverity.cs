/*
 * Severity levels ordered from plain message (0) to error (2).
 */
namespace Logger
{
	public enum LogSeverity
	{
		Message = 0,
		Warning = 1,
		Error = 2
	}
}
