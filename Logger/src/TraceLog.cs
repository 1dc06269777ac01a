/*
 * Sends Trace output to a file and flushes after every write; each Init call adds another
 * listener.
 */
using System.Diagnostics;

namespace Logger
{
	public static class TraceLog
	{
		public static void Init(string logFileName)
		{
			Trace.Listeners.Add(new TextWriterTraceListener(logFileName));
			Trace.AutoFlush = true;
		}
	}
}
