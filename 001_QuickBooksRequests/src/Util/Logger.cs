using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QuickBooksRequests
{
	// A log by name: a file path, or "sinkevent://id" for a log that only feeds a diagnostics sink. The connection
	// opens it with its verbosity and maximum file size; the qbXML components write to it by path (a log nobody
	// opened writes every level). Past the maximum size a new file is started, named with the date and time.
	internal sealed class Logger
	{
		private static readonly Dictionary<string, Logger> Logs = new Dictionary<string, Logger>();
		private readonly string name;
		private string path;
		private int verbosity = int.MaxValue;
		private long maxSize;
		private int openCount;
		private IDiagnosticsSink sink;

		private Logger(string name)
		{
			this.name = name;
			this.path = name.StartsWith("sinkevent://") ? null : name;
		}

		// Opens the log for a connection; maxSize is like "10MB" (KB, MB, GB or bytes), empty for no limit.
		public static Logger p(string name, int verbosity, string maxSize)
		{
			lock (Logs)
			{
				Logger log = I(name);
				log.verbosity = verbosity;
				log.maxSize = ParseSize(maxSize);
				log.openCount++;
				return log;
			}
		}

		// Releases a log opened with p(name, verbosity, maxSize); the last release forgets it.
		public static void p(string name)
		{
			if (name == null)
			{
				return;
			}
			lock (Logs)
			{
				Logger log;
				if (Logs.TryGetValue(name, out log) && --log.openCount <= 0)
				{
					Logs.Remove(name);
				}
			}
		}

		public static Logger I(string name)
		{
			lock (Logs)
			{
				Logger log;
				if (!Logs.TryGetValue(name, out log))
				{
					log = new Logger(name);
					Logs.Add(name, log);
				}
				return log;
			}
		}

		public static Logger GetLogger(string name)
		{
			return I(name);
		}

		public static Logger ForFile(string name)
		{
			return I(name);
		}

		public static Logger Get(string name)
		{
			return I(name);
		}

		public string v()
		{
			return this.name;
		}

		public void J(IDiagnosticsSink sink)
		{
			this.sink = sink;
		}

		// Writes the message, with {0}, {1}... replaced by args when given, if level is within the verbosity.
		public void D(int level, string format, string[] args)
		{
			if (level > this.verbosity)
			{
				return;
			}
			string text = args == null ? format : string.Format(format, args);
			lock (this)
			{
				if (this.sink != null)
				{
					this.sink.Log(text, level);
				}
				if (this.path == null)
				{
					return;
				}
				string line = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\t" + level + "\t" + text + "\r\n";
				if (this.maxSize > 0 && File.Exists(this.path) && new FileInfo(this.path).Length + line.Length > this.maxSize)
				{
					string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
					this.path = Path.Combine(Path.GetDirectoryName(this.name), Path.GetFileNameWithoutExtension(this.name) + "_" + stamp + Path.GetExtension(this.name));
				}
				File.AppendAllText(this.path, line);
			}
		}

		public void e(int level, string message)
		{
			this.D(level, message, null);
		}

		public void Write(int level, string message)
		{
			this.e(level, message);
		}

		public void Log(int level, string message)
		{
			this.e(level, message);
		}

		private static long ParseSize(string text)
		{
			text = (text ?? "").Trim().ToUpperInvariant();
			long unit = 1;
			if (text.EndsWith("KB")) unit = 1L << 10;
			else if (text.EndsWith("MB")) unit = 1L << 20;
			else if (text.EndsWith("GB")) unit = 1L << 30;
			text = text.TrimEnd('K', 'M', 'G', 'B').Trim();
			double size;
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out size) ? (long)(size * unit) : 0;
		}
	}
}
