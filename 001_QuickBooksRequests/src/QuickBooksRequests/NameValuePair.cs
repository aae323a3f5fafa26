/*
 * Plain name and value pair; property H reads and writes the same value field.
 */
using System.Data.Common;
using System.Security.Cryptography;
namespace QuickBooksRequests
{
	internal class NameValuePair {
		public string name = null;
		public string value = null;
		public string H { get { return value; } set { this.value = value; } }
	}
}
