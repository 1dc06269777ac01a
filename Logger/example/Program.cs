using System;
using System.Diagnostics;
using System.IO;

namespace Logger.Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("usage: dotnet run --project Logger/example -- WORD [WORD...]");
				return;
			}

			LogCatcher.Instance.Attach(delegate(LogEntry entry)
			{
				Console.WriteLine("catcher: {0:HH:mm:ss} {1} {2} {3}", entry.Date, entry.SubSystem, entry.Severity, entry.Message);
			});
			foreach (string arg in args)
				Log.WriteLine("example", LogSeverity.Message, "argument {0}", arg);

			Log.Writer = new LogConsoleWriter();
			foreach (string arg in args)
				Log.WriteLine("example", LogSeverity.Message, "console: argument {0}", arg);

			foreach (string arg in args)
				FileLogger.WriteInfo(arg);
			Console.WriteLine("file log: " + FileLogger.CurrentLogFileName);

			string traceFile = Path.Combine(Path.GetTempPath(), "logger-example-trace.log");
			TraceLog.Init(traceFile);
			foreach (string arg in args)
				Trace.WriteLine(arg);
			Console.WriteLine("trace log: " + traceFile);
		}
	}
}
