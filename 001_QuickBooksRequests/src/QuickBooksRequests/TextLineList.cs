/*
 * Collects sales tax entries and, unlike the base, builds its output by joining each entry's
 * display name with no separator; an empty list yields an empty string.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class TextLineList : LineGroup
	{
		internal TextLineList(Object owner, String namespaceVal, String ln, String parentLn, String parentN, int lc, int iv, int sp) : base(owner, namespaceVal, ln, parentLn, parentN, lc, iv, sp)
		{
		}

		public override void AddEntry(string s)
		{
			Items.Add(new ItemSalesTax(s));
		}

		internal override String BuildXml()
		{
			String goRet;
			goRet = "";
			for (int i = 0; i < Items.ig(); i++)
			{
				goRet += ((ItemSalesTax)Items.I(i)).GetDisplayName();
			}
			return goRet;
		}
	}
}
