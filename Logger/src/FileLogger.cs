/*
 * Appends timestamped lines to a per-day log file in a folder under the temp directory. The static
 * constructor creates the folder, then walks part indexes from 0 past every existing file over
 * MAX_FILE_LENGTH bytes. The first missing or small enough file becomes the target for the whole
 * process, and every tagged helper routes through Write(string).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Logger
{
	public static class FileLogger
	{
		private const int MAX_FILE_LENGTH = 200000;
		
		public const string LOGS_FOLDER = "TorvirixLogs";
		
		private static readonly string __LogsFolder;
		private static readonly string __CurrentLogFileName;
		private static readonly List<string> __LoggedExceptions;
		
		static FileLogger()
		{
			__LoggedExceptions = new List<string>();

			__LogsFolder = Path.Combine(Path.GetTempPath(), LOGS_FOLDER);

			if (!Directory.Exists(__LogsFolder))
				Directory.CreateDirectory(__LogsFolder);
			
			// Example: if part 0 holds 250000 bytes and there is no part 1, an empty part 1 is
			// created and used. Size is checked only here, so appends can grow a file past the
			// limit.
			int partIndex = 0;
			while (true)
			{
				__CurrentLogFileName = CreateLogFileName(partIndex);
				string filePath =  CurrentLogFileName;
				if (!File.Exists(filePath))
				{
					StreamWriter writer = File.CreateText(filePath);
					writer.Close();
					writer.Dispose();
					break;
				}

				byte[] fileData = File.ReadAllBytes(filePath);
				if (fileData.Length > MAX_FILE_LENGTH)
				{
					partIndex++;
					continue;
				}
				break;
			}
		}

		private static string CreateLogFileName(int partIndex)
		{
			return DateTime.Today.ToString("yy-MM-dd") + " " + partIndex + " " + Process.GetCurrentProcess().ProcessName+".log";
			
		}
		
		public static string CurrentLogFileName
		{
			get
			{
				return Path.Combine(__LogsFolder, __CurrentLogFileName);
			}
		}

		public static void Write(string message)
		{
			// Only IOException is ignored; other failures reach the caller.
			try
			{
				string log = string.Format("[{0}] {1}{2}",DateTime.Now.ToString("HH:mm:ss"), message, Environment.NewLine);
				File.AppendAllText(CurrentLogFileName, log);
			}
			catch (IOException)
			{
			}
		}

		public static void WriteCritical(string message)
		{
			Write("CRITICAL! " + message);
		}

		public static void WriteError(string message)
		{
			Write("ERROR! " + message);
		}

		public static void WriteWarning(string message)
		{
			Write("WARNING! " + message);
		}

		public static void WriteInfo(string message)
		{
			Write("INFO: " + message);
		}

		public static void Write(Exception e)
		{
			if (e == null)
				return;
			// Repeats are detected by message text alone, so a later exception with the same
			// message but a different stack is skipped.
			if (__LoggedExceptions.Contains(e.Message))
				return;
			WriteError(e.Message);
			Write(e.StackTrace);
			__LoggedExceptions.Add(e.Message);
		}
	}
}
