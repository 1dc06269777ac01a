using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Logger.Tests
{
	public class TraceLogTests
	{
		[Fact]
		public void ATraceLineIsInTheFileAtOnce()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
			bool autoFlush = Trace.AutoFlush;
			int listeners = Trace.Listeners.Count;
			try
			{
				TraceLog.Init(file);
				Trace.WriteLine("traced line");

				using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					Assert.Equal("traced line" + Environment.NewLine, reader.ReadToEnd());
			}
			finally
			{
				while (Trace.Listeners.Count > listeners)
				{
					TraceListener added = Trace.Listeners[listeners];
					Trace.Listeners.Remove(added);
					added.Dispose();
				}
				Trace.AutoFlush = autoFlush;
				File.Delete(file);
			}
		}
	}
}
