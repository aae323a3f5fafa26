/*
 * Defines an invoice line that reuses the inherited service-line fields and adds a transaction
 * link. Both constructors call Initialize with the same arguments. OnInitialized then rebuilds the
 * child list so the link is the last of 22 children, and sets the prefixes and element names. The
 * remaining methods forward to the link: two read its state and two set its transaction id and
 * line id.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class InvoiceLine : ServiceLine
	{
		private LinkToTxn linkToTxn;

		public InvoiceLine()
		{
			Initialize("InvoiceLine", 1, 1, 2);
		}

        public InvoiceLine(String LabelVal)
        {
			// Besides initializing, this overload stores the label both as the value and as
			// fallbackValue.
			Initialize("InvoiceLine", 1, 1, 2);
			SetValue(LabelVal);
        	this.fallbackValue = LabelVal;
        }

		protected internal override void OnInitialized()
		{
			// The base setup runs first. ChildCount is then reset and Children is replaced, so any
			// child list built earlier gives way to this 22-entry order.
			base.OnInitialized();
			this.linkToTxn = new LinkToTxn(null, "LinkToTxn", "LinkToTxn", 1, 2, 1);
			this.linkToTxn.SetMinVersion("6.0");
			
    		ChildCount = 0;
			Children = new FieldBase[22];
    		Children[ChildCount++] = this.nameField;
    		Children[ChildCount++] = this.ItemRef;
    		Children[ChildCount++] = this.refField;
    		Children[ChildCount++] = this.Description;
    		Children[ChildCount++] = this.memoField;
    		Children[ChildCount++] = this.typeField;
    		Children[ChildCount++] = this.OverrideUomSetRef;
    		Children[ChildCount++] = this.Rate;
    		Children[ChildCount++] = this.RatePercent;
    		Children[ChildCount++] = this.PriceLevelRef;
    		Children[ChildCount++] = this.ClassRef;
    		Children[ChildCount++] = this.Amount;
    		Children[ChildCount++] = this.InventorySiteRef;
    		Children[ChildCount++] = this.SerialNumber;
    		Children[ChildCount++] = this.LotNumber;
    		Children[ChildCount++] = this.ServiceDate;
    		Children[ChildCount++] = this.SalesTaxCodeRef;
    		Children[ChildCount++] = this.IsTaxable;
    		Children[ChildCount++] = this.OverrideItemAccountRef;
    		Children[ChildCount++] = this.CustomField1;
    		Children[ChildCount++] = this.CustomField2;
    		Children[ChildCount++] = this.linkToTxn;
			
    		SetPrefix("InvoiceLine");
    		SetRefPrefix("InvoiceLineGroup");
    		((AddModField)this).SetOverrideName("InvoiceLineRet");
    		SetElementName("InvoiceLineGroupRet");
    	}
		
		public String GetParent()
		{
			String goRet;
			goRet = this.linkToTxn.IsFlagged();
    		return goRet;
    	}
		
		public String ParentHasQuery()
		{
			String goRet;
			goRet = this.linkToTxn.ParentHasUpdate();
    		return goRet;
    	}
		
		public void SetSalesTaxCodeListId(String TxnIDVal)
		{
			this.linkToTxn.SetTxnId(TxnIDVal);
		}
		
		public void SetQuantity(String TxnLineIDVal)
		{
			this.linkToTxn.SetTxnLineId(TxnLineIDVal);
		}
	}
}
