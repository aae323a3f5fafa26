namespace QuickBooksRequests
{
	// Internal object behind a public wrapper: the charset its string/byte[] property pairs are converted with.
	internal interface INativeHandle
	{
		/// <summary>
		/// Both halves of every string/byte[] property pair are converted with this charset.
		/// </summary>
		string GetCharset();
	}
}
