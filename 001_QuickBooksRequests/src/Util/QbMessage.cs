using System;
using System.Text;

namespace QuickBooksRequests
{
	// Encodes bytes as text in the format chosen by Format; the Remote Connector compares password hashes in
	// hex (format 8).
	internal sealed class QbMessage
	{
		private const int Hex = 8;
		private byte[] input = new byte[0];
		private byte[] output = new byte[0];

		public QbMessage(object owner, object sync)
		{
		}

		public int Format { get; set; }

		public void SetInput(byte[] data)
		{
			this.input = data;
		}

		public void Encode()
		{
			if (this.Format != Hex)
			{
				throw new NotSupportedException("Unsupported encoding format: " + this.Format + ".");
			}
			this.output = Encoding.ASCII.GetBytes(NameMapper.wf(this.input));
		}

		public byte[] GetOutput()
		{
			return this.output;
		}
	}
}
