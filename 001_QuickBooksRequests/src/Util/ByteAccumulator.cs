using System.IO;
using System.Text;

namespace QuickBooksRequests
{
	// Growable byte buffer (Java ByteArrayOutputStream port).
	internal sealed class ByteAccumulator : MemoryStream
	{
		public void E(byte[] buffer, int offset, int count)
		{
			this.Write(buffer, offset, count);
		}

		// The collected bytes as UTF-8 text.
		public string Q()
		{
			return Encoding.UTF8.GetString(this.GetBuffer(), 0, (int)this.Length);
		}
	}
}
