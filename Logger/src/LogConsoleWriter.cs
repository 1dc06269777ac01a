/*
 * Prints log lines to standard output and drops the subsystem and severity.
 */
using System;

namespace Logger
{
	public class LogConsoleWriter : LogWriter
	{
		public override void WriteLine(string subSystem, LogSeverity severity, string format, params object[] args)
		{
			Console.WriteLine(format, args);
		}

		public override void WriteLine(string subSystem, LogSeverity severity, string message)
		{
			Console.WriteLine(message);
		}
	}
}
