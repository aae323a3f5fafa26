/*
 * A line-group collection in which each added string value is stored as a new DepositLine.
 */
namespace QuickBooksRequests
{
	internal sealed class ListFieldCollection: LineGroup
	{
		internal ListFieldCollection(object owner, string prefix, string fieldName, string elementName, string itemElementName, int addMode, int modMode, int queryMode): base(owner, prefix, fieldName, elementName, itemElementName, addMode, modMode, queryMode)
		{
		}
		public override void AddEntry(string value)
		{
			this.Items.Add(new DepositLine(value));
		}
	}
}
