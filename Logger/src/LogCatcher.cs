/*
 * Holds the most recent log entries in memory and forwards each new one to a single handler.
 */
using System.Collections.Generic;

namespace Logger
{
	public class LogCatcher
	{
		private const int MaxLogsCount = 1000;
		private static LogCatcher __Instance;
		private NewLogMessageEventDelegate __OnNewMessage;
		private List<LogEntry> __LogsCollection;

		public static LogCatcher Instance
		{
			get 
			{
				if (__Instance == null)
				{
					__Instance = new LogCatcher();
				}

				return __Instance;
			}
		}

		public LogCatcher()
		{
			__LogsCollection = new List<LogEntry>();
		}

		/// <summary>
		/// Keeps at most MaxLogsCount entries: adding the 1001st drops the oldest before the
		/// handler sees the new one.
		/// </summary>
		public void AddLogMessage(LogEntry entry)
		{
			NewLogMessageEventDelegate onNewMessage = __OnNewMessage;

			__LogsCollection.Add(entry);

			if (__LogsCollection.Count > MaxLogsCount)
			{
				__LogsCollection.RemoveAt(0);
			}

			if (onNewMessage != null)
			{
				onNewMessage(entry);
			}
		}

		/// <summary>
		/// Replays every buffered entry to the handler, then makes it the only subscriber,
		/// replacing any earlier one.
		/// </summary>
		public void Attach(NewLogMessageEventDelegate handler)
		{
			for (int i = 0; i < __LogsCollection.Count; i++)
			{
				handler(__LogsCollection[i]);
			}

			__OnNewMessage = handler;
		}

		public void Detach()
		{
			__OnNewMessage = null;
		}
	}
}
