using System.Data.Common;

namespace QuickBooksRequests
{
	/// <summary>
	/// Base of the data readers over text storage, whose values are all strings (booleans written as
	/// "1"/"0", "true"/"false" or "__1_true__"/"__0_false__"); DataReaderAdapter.GetBoolValue reads them back.
	/// </summary>
	internal abstract class StringValueReader : DbDataReader
	{
	}
}
