/*
 * Produces a short hexadecimal key from the hash code of a new GUID.
 */
using System;

namespace QuickBooksRequests
{
	internal class KeyGenerator {
		public static string Generate()
		{
			string key = System.Guid.NewGuid().GetHashCode().ToString("x");
			return key;
		}
	}
}
