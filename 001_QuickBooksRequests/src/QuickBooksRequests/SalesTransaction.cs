/*
 * Base class for sales-type transactions. ClearFields creates each shared header field (IDs,
 * timestamps, reference number, dates, addresses, tax and total fields), then sets version ranges,
 * locks and exclude modes on some of them. Subclasses call it first and then place these fields in
 * their own Fields arrays, as CreditMemo does. The public methods are one-line getters and setters
 * that each forward to one field. GetContextValue handles two property paths itself and passes
 * every other path to its base.
 */
namespace QuickBooksRequests
{
	internal abstract class SalesTransaction : LineItemsTransaction
	{
		internal TextField TxnId;
		internal IntegerField TxnNumber;
		internal TextField TimeCreated;
		internal TextField TimeModified;
		internal TextField EditSequence;
		internal ListReferenceField Customer;
		internal TextField RefNumber;
		internal DateField TxnDate;
		internal DateField ShipDate;
		internal DateField DueDate;
		internal Address ShipAddress;
		internal Address BillAddress;
		internal ListReferenceField ShipMethod;
		internal DollarAmount Subtotal;
		internal ListReferenceField ItemSalesTax;
		internal DollarAmount SalesTaxTotal;
		internal TextField Memo3;
		internal ListReferenceField CustomerMessage;
		internal BoolField IsToBePrinted;
		internal BoolField IsToBeEmailed;
		internal BoolField IsTaxIncluded;
		internal ListReferenceField SalesRep;
		internal ListReferenceField CustomerSalesTax;
		internal FloatField SalesTaxPercentage;
		internal TextField Fob;
		internal ListReferenceField Class;
		internal ListReferenceField Currency;
		internal Address BillAddressBlock;
		internal Address ShipAddressBlock;
		internal TextField Other;
		public SalesTransaction(object owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Does not chain to any base ClearFields. Each call replaces every field listed here with
		/// a new instance, so any values set earlier are dropped.
		/// </summary>
		protected internal override void ClearFields()
		{
			this.TxnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
			this.TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.TxnNumber = new IntegerField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.RefNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			this.TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.ShipDate = new DateField(this, "", "ShipDate", "ShipDate", 1, 1, 2);
			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			this.ShipAddress = new Address(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			this.BillAddress = new Address(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			this.ShipMethod = new ListReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);
			this.Subtotal = new DollarAmount(this, "", "Subtotal", "Subtotal", 2, 2, 0);
			this.SalesTaxTotal = new DollarAmount(this, "", "SalesTaxTotal", "SalesTaxTotal", 2, 2, 0);
			this.ItemSalesTax = new ListReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			this.Memo3 = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
			this.CustomerMessage = new ListReferenceField(this, "", "CustomerMessage", "CustomerMsgRef", 1, 1, 2);
			this.IsToBePrinted = new BoolField(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
			this.IsToBeEmailed = new BoolField(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BoolField(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.SalesRep = new ListReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			this.CustomerSalesTax = new ListReferenceField(this, "", "CustomerSalesTax", "CustomerSalesTaxCodeRef", 1, 1, 2);
			this.SalesTaxPercentage = new FloatField(this, "", "SalesTaxPercentage", "SalesTaxPercentage", 2, 2, 2);
			this.Fob = new TextField(this, "", "FOB", "FOB", 1, 1, 2, 13);
			this.Class = new ListReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			// Total and Balance use the Tax1Total and Tax2Total names. Together with
			// CanadianExchangeRate, they get a CA2.0 minimum and a CA3.0 maximum below.
			this.Total = new DollarAmount(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			this.Balance = new DollarAmount(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			// CanadianExchangeRate and ExchangeRate share the ExchangeRate element name. They
			// differ in field type and in version range: CA2.0 to CA3.0 for the first, 8.0 and up
			// for the second.
			this.CanadianExchangeRate = new TextField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.ExchangeRate = new FloatField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.Currency = new ListReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			this.ShipAddressBlock = new Address(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);
			this.BillAddressBlock = new Address(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);
			this.Other = new TextField(this, "", "Other", "Other", 2, 2, 0);
			// Only the fields named in these calls get a minimum or maximum version in this
			// method; all the others are left without one here.
			this.ExchangeRate.SetMinVersion("8.0");
			this.ShipAddressBlock.SetMinVersion("6.0");
			this.BillAddressBlock.SetMinVersion("6.0");
			this.IsToBeEmailed.SetMinVersion("6.0");
			this.IsTaxIncluded.SetMinVersion("6.0");
			this.Other.SetMinVersion("6.0");
			this.Total.SetMinVersion("CA2.0");
			this.Balance.SetMinVersion("CA2.0");
			this.CanadianExchangeRate.SetMinVersion("CA2.0");
			this.Currency.SetMinVersion("8.0");
			((FieldBase)this.Total).SetMaxVersion("CA3.0");
			((FieldBase)this.Balance).SetMaxVersion("CA3.0");
			this.CanadianExchangeRate.SetMaxVersion("CA3.0");
			this.IsToBeEmailed.Lock();
			this.IsTaxIncluded.Lock();
			this.Currency.Lock();
			// CustomerSalesTax gets an element name as its exclude mode, while the three tax
			// fields after it get the literal EXCLUDE.
			this.CustomerSalesTax.SetExcludeMode("CustomerTaxCodeRef");
			this.ItemSalesTax.SetExcludeMode("EXCLUDE");
			this.SalesTaxTotal.SetExcludeMode("EXCLUDE");
			this.SalesTaxPercentage.SetExcludeMode("EXCLUDE");
		}

		public string BuildAcctSyncExport()
		{
			string result = this.TxnId.GetValue();
			return result;
		}

		/// <summary>
		/// Returns the customer's full name, while ParseConnectionString returns the customer's
		/// list ID.
		/// </summary>
		public string HasQboeCredentials()
		{
			string result = this.Customer.GetFullName();
			return result;
		}

		public string ParseConnectionString()
		{
			string result = this.Customer.GetListId();
			return result;
		}

		public string GetIncludeLinkedTxns()
		{
			string result = this.RefNumber.GetValue();
			return result;
		}

		/// <summary>
		/// Returns the transaction date. On a CreditMemo reference, CreditMemo's same-named method
		/// hides this one and returns linked items instead.
		/// </summary>
		public string GetRequestMessage()
		{
			string result = this.TxnDate.GetValue();
			return result;
		}

		public string GetShipDate()
		{
			string result = this.ShipDate.GetValue();
			return result;
		}

		/// <summary>
		/// For ShipMethod, ItemSalesTax, CustomerMessage and SalesRep, each getter whose name ends
		/// in ListId returns the full name. The ...FullName getters and GetElementName return the
		/// list ID.
		/// </summary>
		public string GetShipMethodListId()
		{
			string result = this.ShipMethod.GetFullName();
			return result;
		}

		public string GetShipMethodFullName()
		{
			string result = this.ShipMethod.GetListId();
			return result;
		}

		public string GetMessageSetId()
		{
			string result = this.DueDate.GetValue();
			return result;
		}

		/// <summary>
		/// Returns the shipping address as produced by its GetXmlString, and GetBillAddress does
		/// the same for billing.
		/// </summary>
		public string RejectWebExport()
		{
			string result = this.ShipAddress.GetXmlString();
			return result;
		}

		public string GetBillAddress()
		{
			string result = this.BillAddress.GetXmlString();
			return result;
		}

		public string GetOutgoingRequest()
		{
			string result = this.Subtotal.GetValue();
			return result;
		}

		public string GetItemSalesTaxListId()
		{
			string result = this.ItemSalesTax.GetFullName();
			return result;
		}

		public string GetItemSalesTaxFullName()
		{
			string result = this.ItemSalesTax.GetListId();
			return result;
		}

		public string BuildIncludeRetElements()
		{
			string result = this.SalesTaxTotal.GetValue();
			return result;
		}

		public string GetMemo()
		{
			string result = this.Memo3.GetValue();
			return result;
		}

		public string GetCustomerMessageListId()
		{
			string result = this.CustomerMessage.GetFullName();
			return result;
		}

		public string GetCustomerMessageFullName()
		{
			string result = this.CustomerMessage.GetListId();
			return result;
		}

		public bool GetIsToBePrinted()
		{
			bool result = this.IsToBePrinted.GetValue();
			return result;
		}

		public bool GetIsToBeEmailed()
		{
			bool result = this.IsToBeEmailed.GetValue();
			return result;
		}

		public string GetSalesRepListId()
		{
			string result = this.SalesRep.GetFullName();
			return result;
		}

		public string GetElementName()
		{
			string result = this.SalesRep.GetListId();
			return result;
		}

		/// <summary>
		/// Setters cross over the same way as the getters: ...ListId setters write the full name
		/// and ...FullName setters write the list ID.
		/// </summary>
		public void SetCustomerListId(string value)
		{
			this.Customer.SetFullName(value);
		}

		public void SetCustomerFullName(string value)
		{
			this.Customer.SetListId(value);
		}

		/// <summary>
		/// RefNumber, TxnDate, ShipDate, DueDate and Memo are written through AssignValue, while
		/// the bool fields use SetValue and the addresses use SetXmlValue.
		/// </summary>
		public void BuildGetRequest(string value)
		{
			this.RefNumber.AssignValue(value);
		}

		public void SetXPath(string value)
		{
			this.TxnDate.AssignValue(value);
		}

		public void GetCustomField(string value)
		{
			this.ShipDate.AssignValue(value);
		}

		public void SetShipMethodListId(string value)
		{
			this.ShipMethod.SetFullName(value);
		}

		public void SetShipMethodFullName(string value)
		{
			this.ShipMethod.SetListId(value);
		}

		public void SetDueDate(string value)
		{
			this.DueDate.AssignValue(value);
		}

		public void SetShipAddress(string value)
		{
			this.ShipAddress.SetXmlValue(value);
		}

		/// <summary>
		/// Writes the billing address. On ReceivableTransaction references this is hidden by a
		/// method that writes the terms full name instead.
		/// </summary>
		public void FindFieldIndex(string value)
		{
			this.BillAddress.SetXmlValue(value);
		}

		public void SetItemSalesTaxListId(string value)
		{
			this.ItemSalesTax.SetFullName(value);
		}

		public void SetItemSalesTaxFullName(string value)
		{
			this.ItemSalesTax.SetListId(value);
		}

		public void LoadCertificateFile(string value)
		{
			this.Memo3.AssignValue(value);
		}

		/// <summary>
		/// Writes the customer message full name, while HasXPathResult below writes its list ID.
		/// </summary>
		public void IsCurrentVersionNewer(string value)
		{
			this.CustomerMessage.SetFullName(value);
		}

		public void SetIsToBePrinted(bool value)
		{
			this.IsToBePrinted.SetValue(value);
		}

		public void SetIsToBeEmailed(bool value)
		{
			this.IsToBeEmailed.SetValue(value);
		}

		public void HasXPathResult(string value)
		{
			this.CustomerMessage.SetListId(value);
		}

		public void SetSalesRepListId(string value)
		{
			this.SalesRep.SetFullName(value);
		}

		public void SetSalesRepFullName(string value)
		{
			this.SalesRep.SetListId(value);
		}

		/// <summary>
		/// Handles two paths. IsToBeEmailed reads back as the string "True" or "False" and is
		/// written from K(). TaxItem.AlteredByUser reads and writes the skipped flag of
		/// ItemSalesTax. Every other path goes to the base implementation.
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 context)
		{
			string result;
			bool flag = context.v("IsToBeEmailed");
			if (flag)
			{
				flag = context.D();
				if (flag)
				{
					result = ((!this.GetIsToBeEmailed()) ? "False" : "True");
					return result;
				}
				this.SetIsToBeEmailed(context.K());
			}
			else
			{
				flag = context.v("TaxItem.AlteredByUser");
				if (flag)
				{
					flag = context.D();
					if (flag)
					{
						result = ((!this.ItemSalesTax.IsSkipped()) ? "False" : "True");
						return result;
					}
					this.ItemSalesTax.SetSkipped(context.K());
				}
				else
				{
					result = base.GetContextValue(context);
					return result;
				}
			}
			// This is reached only after a write branch, so writes return the empty string.
			result = "";
			return result;
		}
	}
}
