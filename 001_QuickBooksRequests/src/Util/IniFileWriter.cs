using System.IO;

namespace QuickBooksRequests
{
	// Writes a file from scratch (Java FileOutputStream port), used for the Remote Connector .ini.
	internal sealed class IniFileWriter : FileStream
	{
		public IniFileWriter(string fileName) : base(fileName, FileMode.Create, FileAccess.Write)
		{
		}

		public void YC(byte[] data)
		{
			this.Write(data, 0, data.Length);
		}

		public void PX()
		{
			this.Close();
		}
	}
}
