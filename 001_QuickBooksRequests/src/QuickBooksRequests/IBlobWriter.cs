/*
 * Contract for setting a file name and writing a byte blob file.
 */
namespace QuickBooksRequests{
	internal interface IBlobWriter{
		
		void SetFileName(string value);
		
		void WriteBlobFile(byte[] value, string value0, string value1, string value2, bool[] value3);
	}
	#pragma warning restore
}
