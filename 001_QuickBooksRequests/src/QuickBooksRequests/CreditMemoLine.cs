/*
 * Configures a ServiceLine as a credit memo line. After the base initialization it sets the
 * prefix, ref prefix, override name and element name. The string constructor also sets the value
 * and keeps it as fallbackValue.
 */
namespace QuickBooksRequests
{
	internal sealed class CreditMemoLine : ServiceLine
	{
		public CreditMemoLine()
		{
			this.Initialize("CreditMemoLine", 1, 1, 2);
		}

		public CreditMemoLine(string value)
		{
			this.Initialize("CreditMemoLine", 1, 1, 2);
			SetValue(value);
			this.fallbackValue = value;
		}

		protected internal override void OnInitialized()
		{
			base.OnInitialized();
			this.SetPrefix("CreditMemoLine");
			this.SetRefPrefix("CreditMemoLineGroup");
			((AddModField)this).SetOverrideName("CreditMemoLineRet");
			this.SetElementName("CreditMemoLineGroupRet");
		}
	}
}
