/*
 * Holds a list of ship-to Address entries and renders them as XML. AddEntry and SetCount create
 * each address under the list's parent, with minimum and alternate version 12.0. BuildXml joins
 * only the addresses that have a value.
 */
namespace QuickBooksRequests
{
	internal sealed class ShipToAddressList : LineGroup
	{
		internal ShipToAddressList(object owner, string elementName, string groupName, string retName, string groupRetName, int addRequirement, int modRequirement, int queryRequirement)
			: base(owner, elementName, groupName, retName, groupRetName, addRequirement, modRequirement, queryRequirement)
		{
		}

		/// <summary>
		/// Items is created on the first call. Each call appends one new address, loaded from value
		/// through ResetAndLoad with false.
		/// </summary>
		public override void AddEntry(string value)
		{
			bool flag = this.Items == null;
			if (flag)
			{
				this.Items = new ConnectionList();
			}
			Address address = new Address(this.GetParent(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
			address.SetMinVersion("12.0");
			address.SetAltVersion("12.0");
			address.ResetAndLoad(value, false);
			this.Items.Add(address);
		}

		/// <summary>
		/// Null Items gives the empty string. No wrapper tags are added here, so each address's own
		/// BuildXml output is joined as it is, and addresses without a value are left out.
		/// </summary>
		internal override string BuildXml()
		{
			bool flag = this.Items == null;
			string result;
			if (flag)
			{
				result = "";
				return result;
			}
			string text = "";
			int num = 0;
			while (num < this.Items.ig())
			{
				Address address = (Address)this.Items.I(num);
				flag = address.HasValue();
				if (flag)
				{
					text += address.BuildXml();
				}
				num++;
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Items must already exist, because neither this method nor SetCount creates it.
		/// </summary>
		public int GetCount()
		{
			int result = this.Items.ig();
			return result;
		}

		/// <summary>
		/// Example: with 1 address, SetCount(3) appends two empty addresses. Any smaller count is
		/// passed to Items.a instead.
		/// </summary>
		public void SetCount(int count)
		{
			int num = count - this.GetCount();
			bool flag = num < 0;
			if (flag)
			{
				this.Items.a(count);
			}
			else
			{
				while (num > 0)
				{
					Address address = new Address(this.GetParent(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
					address.SetMinVersion("12.0");
					address.SetAltVersion("12.0");
					this.Items.Add(address);
					num--;
				}
			}
		}
	}
}
