namespace QuickBooksRequests
{
	/// <summary>
	/// An item line of an estimate (EstimateLineAdd / EstimateLineMod / EstimateLineRet): a sales
	/// item line (ServiceLine) written in the mode of its request, unlike ItemLine2 which is
	/// always a Mod line.
	/// </summary>
	internal sealed class ItemLine : ServiceLine
	{
		public ItemLine() : base()
		{
		}

		public ItemLine(string data) : base(data)
		{
		}
	}
}
