using System.IO;

namespace QuickBooksRequests
{
	// A file or folder path (java.io.File port).
	internal sealed class IChannelToken
	{
		private string path;

		public IChannelToken(string path)
		{
			this.path = path;
		}

		// The path separator of the platform.
		public static string x()
		{
			return Path.DirectorySeparatorChar.ToString();
		}

		// Whether a file or a folder exists at the path.
		public bool a()
		{
			return File.Exists(this.path) || Directory.Exists(this.path);
		}

		// Whether the path is an existing file.
		public bool S()
		{
			return File.Exists(this.path);
		}

		// Deletes the file or the (empty) folder; false if nothing was deleted (java.io.File.delete).
		public bool B()
		{
			try
			{
				if (File.Exists(this.path))
				{
					File.Delete(this.path);
					return true;
				}
				if (Directory.Exists(this.path))
				{
					Directory.Delete(this.path);
					return true;
				}
			}
			catch (System.Exception)
			{
			}
			return false;
		}

		// The parent folder of the path, null if it has none.
		public string v()
		{
			return Path.GetDirectoryName(Path.GetFullPath(this.path));
		}

		// Creates the folder and its missing parents; false if that fails (java.io.File.mkdirs).
		public bool W()
		{
			try
			{
				Directory.CreateDirectory(this.path);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		// Last write time in Java epoch milliseconds, 0 if the path does not exist.
		public long t()
		{
			if (!this.a())
			{
				return 0L;
			}
			return TimeConverter.p(File.GetLastWriteTimeUtc(this.path).Ticks);
		}
	}
}
