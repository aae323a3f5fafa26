namespace QuickBooksRequests
{
	/// <summary>
	/// The Estimate qbXML component (EstimateAdd / EstimateMod / EstimateRet).
	/// </summary>
	internal sealed class Estimate : SalesTransaction
	{
		internal BoolField IsActiveField;
		internal TextField PoNumber;
		internal ListReferenceField Terms;
		internal DollarAmount TotalAmount;
		internal DepositLineList EstimateLines;

		internal override string ElementName()
		{
			return "Estimate";
		}

		internal override int GetGroupIndex()
		{
			return 30;
		}

		internal override int GetLineItemIndex()
		{
			return -1;
		}

		protected internal override void ClearFields()
		{
			base.ClearFields();
			this.Fields = new FieldBase[38];
			this.FieldCount = 38;
			this.Customer = new ListReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.IsActiveField = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.PoNumber = new TextField(this, "", "PONumber", "PONumber", 1, 1, 2, 25);
			this.Terms = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.TotalAmount = new DollarAmount(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.EstimateLines = new DepositLineList(this, "EstimateLine", "EstimateLineGroup", "EstimateLineRet", "EstimateLineGroupRet", 1, 1, 2);
			this.Other = new TextField(this, "", "Other", "Other", 1, 1, 2);
			this.LinkedRef.SetMinVersion("3.0");
			this.Other.SetMinVersion("6.0");
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TxnNumber;
			this.Fields[5] = this.Customer;
			this.Fields[6] = this.Class;
			this.Fields[7] = this.LinkedRef;
			this.Fields[8] = this.TxnDate;
			this.Fields[9] = this.RefNumber;
			this.Fields[10] = this.BillAddress;
			this.Fields[11] = this.ShipAddress;
			this.Fields[12] = this.IsActiveField;
			this.Fields[13] = this.PoNumber;
			this.Fields[14] = this.Terms;
			this.Fields[15] = this.DueDate;
			this.Fields[16] = this.SalesRep;
			this.Fields[17] = this.Fob;
			this.Fields[18] = this.Subtotal;
			this.Fields[19] = this.ItemSalesTax;
			this.Fields[20] = this.SalesTaxPercentage;
			this.Fields[21] = this.SalesTaxTotal;
			this.Fields[22] = this.TotalAmount;
			this.Fields[23] = this.Memo3;
			this.Fields[24] = this.CustomerMessage;
			this.Fields[25] = this.IsToBeEmailed;
			this.Fields[26] = this.IsTaxIncluded;
			this.Fields[27] = this.CustomerSalesTax;
			this.Fields[28] = this.Other;
			this.Fields[29] = this.ExchangeRate;
			this.Fields[30] = this.EstimateLines;
			this.Fields[31] = this.LineList;
			this.Fields[32] = this.Total;
			this.Fields[33] = this.Balance;
			this.Fields[34] = this.CanadianExchangeRate;
			this.Fields[35] = this.Currency;
			this.Fields[36] = this.BillAddressBlock;
			this.Fields[37] = this.ShipAddressBlock;
		}

		public Estimate(object notifier, object owner)
			: base(owner)
		{
			if (notifier is EstimateContext)
			{
				this.Notifier = (EstimateContext)notifier;
			}
			this.ClearFields();
		}

		public override ConnectionList GetLineItems()
		{
			return this.EstimateLines.GetItems();
		}

		public ConnectionList GetLinkedTxns()
		{
			return this.LineList.GetItems();
		}

		// The fields under the names the estimate wrapper (ItemRecordWrapper) uses; several hide
		// members of the base classes that read or write other fields.

		// TxnID, RefNumber, TxnDate
		public string GetConnectionString() { return this.TxnId.GetValue(); }
		public string ModRequestCloseTag() { return this.RefNumber.GetValue(); }
		public void IsCurrentVersionNewer(string value) { this.RefNumber.AssignValue(value); }
		public string HasQboeCredentials() { return this.TxnDate.GetValue(); }
		public void SetTransactionDate(string value) { this.TxnDate.AssignValue(value); }

		// CustomerRef
		public string GetCustomerListId() { return this.Customer.GetListId(); }
		public void SetCustomerListId(string value) { this.Customer.SetListId(value); }
		public string IsEnforceMaxLength() { return this.Customer.GetFullName(); }
		public void ImportAcctSync(string value) { this.Customer.SetFullName(value); }

		// BillAddress (the address aggregate), DueDate, PONumber, IsActive, Memo
		public string GetIncludeLineItems() { return this.BillAddress.GetXmlString(); }
		public string IsDebugTrace() { return this.DueDate.GetValue(); }
		public string GetPONumber() { return this.PoNumber.GetValue(); }
		public void SetPONumber(string value) { this.PoNumber.AssignValue(value); }
		public bool IsActive() { return this.IsActiveField.GetValue(); }
		public void SetIsActive(bool value) { this.IsActiveField.SetValue(value); }
		public string GetQbxmlVersion() { return this.Memo3.GetValue(); }
		public void HasXPathResult(string value) { this.Memo3.AssignValue(value); }

		// TermsRef
		public string GetTermsListId() { return this.Terms.GetListId(); }
		public void SetTermsListId(string value) { this.Terms.SetListId(value); }
		public string GetTermsFullName() { return this.Terms.GetFullName(); }
		public void SetTermsFullName(string value) { this.Terms.SetFullName(value); }

		// CustomerMsgRef
		public string GetConnectionMode() { return this.CustomerMessage.GetListId(); }
		public void SetCustomerMessageListId(string value) { this.CustomerMessage.SetListId(value); }
		public string GetExpenseLines() { return this.CustomerMessage.GetFullName(); }
		public void SetCustomerMessageFullName(string value) { this.CustomerMessage.SetFullName(value); }

		// SalesRepRef
		public string GetSalesRepListId() { return this.SalesRep.GetListId(); }
		public void SetSalesRepListId(string value) { this.SalesRep.SetListId(value); }
		public string BuildAcctSyncExport() { return this.SalesRep.GetFullName(); }
		public void SetSalesRepFullName(string value) { this.SalesRep.SetFullName(value); }

		// ItemSalesTaxRef
		public string GetTaxItemListId() { return this.ItemSalesTax.GetListId(); }
		public void SetXPath(string value) { this.ItemSalesTax.SetListId(value); }
		public string IsQbpos() { return this.ItemSalesTax.GetFullName(); }
		public void GetRequest(string value) { this.ItemSalesTax.SetFullName(value); }

		// Amounts of the response: Subtotal, SalesTaxTotal, TotalAmount
		public string GetMessageSetId() { return this.Subtotal.GetValue(); }
		public string GetSalesTaxTotal() { return this.SalesTaxTotal.GetValue(); }
		public string GetTotalAmount() { return this.TotalAmount.GetValue(); }

		protected internal override string GetContextValue(QueryRequest2 context)
		{
			if (context.v("IncludeLinkedTxns"))
			{
				if (context.D())
				{
					return "" + ((TransactionBase)this).GetIncludeLinkedTxns();
				}
				this.SetIncludeLinkedTxns(context.K());
				return "";
			}
			return base.GetContextValue(context);
		}
	}
}
