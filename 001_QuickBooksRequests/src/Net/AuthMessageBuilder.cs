using System.Security.Cryptography;
using System.Text;

namespace QuickBooksRequests
{
	// Hash of a message (the Remote Connector hashes account passwords with it). Algorithms by number:
	// 0 SHA-1, 2 SHA-256, 3 SHA-384, 4 SHA-512, 5 RIPEMD-160, 7 MD5. With EncodeOutput the result is the hash as hex text.
	internal sealed class AuthMessageBuilder
	{
		private int algorithm;
		private bool encodeOutput;
		private byte[] input = new byte[0];
		private byte[] result = new byte[0];

		public AuthMessageBuilder(object owner, object sync)
		{
		}

		public void SetAlgorithm(int value)
		{
			this.algorithm = value;
		}

		public void SetEncodeOutput(bool value)
		{
			this.encodeOutput = value;
		}

		public void SetInput(byte[] data)
		{
			this.input = data;
		}

		public void Compute()
		{
			byte[] hash;
			using (HashAlgorithm hasher = this.CreateHash())
			{
				hash = hasher.ComputeHash(this.input);
			}
			if (this.encodeOutput)
			{
				hash = Encoding.ASCII.GetBytes(NameMapper.wf(hash));
			}
			this.result = hash;
		}

		public byte[] GetResult()
		{
			return this.result;
		}

		private HashAlgorithm CreateHash()
		{
			switch (this.algorithm)
			{
				case 0: return SHA1.Create();
				case 2: return SHA256.Create();
				case 3: return SHA384.Create();
				case 4: return SHA512.Create();
				case 5: return RIPEMD160.Create();
				case 7: return MD5.Create();
				default: throw new SdkException(700, "Unsupported hash algorithm: " + this.algorithm + ".");
			}
		}
	}
}
