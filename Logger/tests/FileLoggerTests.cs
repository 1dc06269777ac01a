using System;
using System.IO;
using Xunit;

namespace Logger.Tests
{
	public class FileLoggerTests
	{
		private static string Unique(string label)
		{
			return label + " " + Guid.NewGuid().ToString("N");
		}

		[Fact]
		public void EachLevelIsAppendedToTheFileInsideTheLogsFolder()
		{
			string info = Unique("info"), warning = Unique("warning"), error = Unique("error"), critical = Unique("critical");

			FileLogger.WriteInfo(info);
			FileLogger.WriteWarning(warning);
			FileLogger.WriteError(error);
			FileLogger.WriteCritical(critical);

			Assert.Equal(Path.Combine(Path.GetTempPath(), FileLogger.LOGS_FOLDER), Path.GetDirectoryName(FileLogger.CurrentLogFileName));
			string[] lines = File.ReadAllLines(FileLogger.CurrentLogFileName);
			Assert.Contains(lines, l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\[\d\d:\d\d:\d\d\] INFO: " + info + "$"));
			Assert.Contains(lines, l => l.EndsWith("] WARNING! " + warning));
			Assert.Contains(lines, l => l.EndsWith("] ERROR! " + error));
			Assert.Contains(lines, l => l.EndsWith("] CRITICAL! " + critical));
		}

		[Fact]
		public void AnExceptionMessageIsWrittenOnceWithItsStackTrace()
		{
			string message = Unique("failure");
			Exception first;
			try
			{
				throw new InvalidOperationException(message);
			}
			catch (InvalidOperationException e)
			{
				first = e;
			}

			FileLogger.Write(first);
			string text = File.ReadAllText(FileLogger.CurrentLogFileName);
			Assert.Contains("ERROR! " + message, text);
			Assert.Contains(first.StackTrace, text);

			FileLogger.Write(new ArgumentException(message));
			FileLogger.Write((Exception)null);
			Assert.Equal(text, File.ReadAllText(FileLogger.CurrentLogFileName));
		}
	}
}
