using System.IO;

namespace QuickBooksRequests
{
	// Reads a file as bytes (Java FileInputStream port).
	internal sealed class FileByteReader : FileStream
	{
		public FileByteReader(string fileName) : base(fileName, FileMode.Open, FileAccess.Read)
		{
		}

		// Reads up to count bytes; 0 at the end of the file.
		public int s(byte[] buffer, int offset, int count)
		{
			return this.Read(buffer, offset, count);
		}

		public void PX()
		{
			this.Close();
		}
	}
}
