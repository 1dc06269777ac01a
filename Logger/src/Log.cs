/*
 * Static entry point that forwards formatted lines to a replaceable LogWriter, which is a
 * LogCatcherWriter by default.
 */
namespace Logger
{
	public static class Log
	{
		private static LogWriter __LogWriter;

		static Log()
		{
			__LogWriter = new LogCatcherWriter();
		}

		public static void WriteLine(string subSystem, LogSeverity severity, string format, params object[] args)
		{
			if (__LogWriter != null)
			{
				__LogWriter.WriteLine(subSystem, severity, format, args);
			}
		}

		public static bool IsAvailable
		{
			get
			{
				return __LogWriter != null;
			}
		}

		/// <summary>
		/// Setting null makes WriteLine a no-op and IsAvailable false.
		/// </summary>
		public static LogWriter Writer
		{
			get
			{
				return __LogWriter;
			}
			set
			{
				__LogWriter = value;
			}
		}
	}
}
