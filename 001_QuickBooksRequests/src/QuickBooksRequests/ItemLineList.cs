/*
 * Holds item lines whose assembly mode is chosen by SetSkipped. That method switches the alternate
 * and source names between an assembly line and a group line, and records the choice in
 * IsAssembly.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class ItemLineList : LineGroup
	{
		internal bool IsAssembly = false;
		
		internal ItemLineList(Object owner, String namespaceVal, String ln, String parentLn, String parentN, int lc, int iv, int sp) : base(owner, namespaceVal, ln, parentLn, parentN, lc, iv, sp)
		{
		}

		public override void AddEntry(String s)
		{
			Items.Add(new ItemGroupLine(s, IsAssembly));
		}

		internal override String BuildXml()
		{
			// Entries keep the mode they were created with in AddEntry, so the current IsAssembly
			// value is pushed into each one before the base builds the XML.
			for (int i = 0; i < Items.ig(); i++)
			{
				((ItemGroupLine)Items.I(i)).SetInventoryMode(ClearFlag());
			}
			return base.BuildXml();
		}

		public bool ClearFlag()
		{
			bool goRet;
			goRet = IsAssembly;
			return goRet;
		}
		
		public void SetSkipped(bool ivc)
		{
			if (ivc)
			{
				this.SetAltVersion("ItemInventoryAssemblyLine");
				this.SetSourceName("ItemInventoryAssemblyLine");
			}
			else
			{
				this.SetAltVersion("ItemGroupLine");
				this.SetSourceName("ItemGroupLine");
			}
			this.IsAssembly = ivc;
		}

		internal void SetAssemblyAndSource(XmlTextCodec lm, bool ivc)
		{
			SetSkipped(ivc);
			ReadItems(lm);
		}
	}
}
