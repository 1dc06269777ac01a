using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Log, LogCatcher.Instance, Console and Trace.Listeners are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logger.Tests
{
	public class LogTests
	{
		private static List<LogEntry> Stored()
		{
			List<LogEntry> entries = new List<LogEntry>();
			LogCatcher.Instance.Attach(entries.Add);
			LogCatcher.Instance.Detach();
			return entries;
		}

		[Fact]
		public void TheDefaultWriterHandsEntriesToTheCatcher()
		{
			Log.WriteLine("disk", LogSeverity.Warning, "{0} of {1}", 3, "five");

			List<LogEntry> received = new List<LogEntry>();
			LogCatcher.Instance.Attach(received.Add);
			try
			{
				LogEntry replayed = received[received.Count - 1];
				Assert.Equal("disk", replayed.SubSystem);
				Assert.Equal(LogSeverity.Warning, replayed.Severity);
				Assert.Equal("3 of five", replayed.Message);

				Log.WriteLine("disk", LogSeverity.Error, "live");
				Assert.Equal("live", received[received.Count - 1].Message);
			}
			finally
			{
				LogCatcher.Instance.Detach();
			}

			int count = received.Count;
			Log.WriteLine("disk", LogSeverity.Message, "after detach");
			Assert.Equal(count, received.Count);
		}

		[Fact]
		public void TheCatcherKeepsOnlyTheLatestThousandEntries()
		{
			for (int i = 0; i <= 1000; i++)
				Log.WriteLine("bulk", LogSeverity.Message, "entry {0}", i);

			List<LogEntry> stored = Stored();
			Assert.Equal(1000, stored.Count);
			Assert.Equal("entry 1", stored[0].Message);
			Assert.Equal("entry 1000", stored[999].Message);
		}

		[Fact]
		public void AnotherWriterOrNoneReplacesTheCatcher()
		{
			LogWriter original = Log.Writer;
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			int stored = Stored().Count;
			try
			{
				Console.SetOut(output);
				Log.Writer = new LogConsoleWriter();
				Log.WriteLine("disk", LogSeverity.Message, "size {0}", 512);
				Assert.Equal("size 512" + Environment.NewLine, output.ToString());

				Log.Writer = null;
				Assert.False(Log.IsAvailable);
				Log.WriteLine("disk", LogSeverity.Message, "dropped");
			}
			finally
			{
				Console.SetOut(console);
				Log.Writer = original;
			}

			Assert.True(Log.IsAvailable);
			Assert.Equal(stored, Stored().Count);
		}

		[Fact]
		public void AFormatWithMissingArgumentsThrowsAndStoresNothing()
		{
			Log.WriteLine("disk", LogSeverity.Message, "before");
			int stored = Stored().Count;

			Assert.Throws<FormatException>(() => Log.WriteLine("disk", LogSeverity.Error, "{0} {1}", "one"));

			List<LogEntry> after = Stored();
			Assert.Equal(stored, after.Count);
			Assert.Equal("before", after[after.Count - 1].Message);
		}
	}
}
