/*
 * Fills a new array of the requested length with bytes from the platform's cryptographic random
 * number generator.
 */
using System.Security.Cryptography;

namespace QuickBooksRequests
{
	// Cryptographically random bytes.
	internal static class RandomBytes
	{
		public static byte[] e(int count)
		{
			byte[] data = new byte[count];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(data);
			}
			return data;
		}
	}
}
