/*
 * Describes a credit memo transaction. ClearFields first lets the receivable and sales bases
 * create their fields, then adds the memo totals and line collections. It places every field in a
 * 43-slot Fields array by fixed index. The constructor stores a CreditMemoState notifier when one
 * is given and then calls ClearFields, so every field exists as soon as construction ends.
 * GetContextValue reads or writes line-item properties addressed by path, and RejectUpdate blocks
 * modify requests when the QBXML version check against 3.0 fails.
 */
namespace QuickBooksRequests
{
	internal sealed class CreditMemo : ReceivableTransaction
	{
		internal DollarAmount TotalAmount;
		internal DollarAmount CreditRemaining;
		/// <summary>
		/// Holds the CreditMemoLine entries. GetLineItems and the line-item branches of
		/// GetContextValue all reach lines through this collection.
		/// </summary>
		internal AccountLineCollection CreditMemoLines;
		internal override string ElementName()
		{
			string result = "CreditMemo";
			return result;
		}

		internal override int GetGroupIndex()
		{
			// This is the slot that ClearFields gives CreditMemoLines, as in Fields[34].
			int result = 34;
			return result;
		}

		internal override int GetLineItemIndex()
		{
			int result = -1;
			return result;
		}

		/// <summary>
		/// The base ClearFields must run first. The slot assignments below read the inherited
		/// fields it creates and would store null without it.
		/// </summary>
		protected internal override void ClearFields()
		{
			base.ClearFields();
			// FieldCount matches the array length. Every slot from 0 to 42 is filled below, out of
			// numeric order, so adding a field means enlarging both the array and the count.
			this.Fields = new FieldBase[43];
			this.FieldCount = 43;
			this.TotalAmount = new DollarAmount(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.CreditRemaining = new DollarAmount(this, "", "CreditRemaining", "CreditRemaining", 2, 2, 0);
			// Here LinkedRef refers to a template, and it gets a minimum version of 3.0 below.
			this.LinkedRef = new ListReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.LineList = new RefItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.CreditMemoLines = new AccountLineCollection(this, "CreditMemoLine", "CreditMemoLineGroup", "CreditMemoLineRet", "CreditMemoLineGroupRet", 1, 1, 2);
			this.LinkedRef.SetMinVersion("3.0");
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TxnNumber;
			this.Fields[5] = this.Customer;
			this.Fields[7] = this.ArAccount;
			this.Fields[10] = this.RefNumber;
			this.Fields[9] = this.TxnDate;
			this.Fields[19] = this.ShipDate;
			this.Fields[16] = this.DueDate;
			this.Fields[34] = this.CreditMemoLines;
			this.Fields[12] = this.ShipAddress;
			this.Fields[11] = this.BillAddress;
			this.Fields[20] = this.ShipMethod;
			this.Fields[21] = this.Subtotal;
			this.Fields[22] = this.ItemSalesTax;
			this.Fields[24] = this.SalesTaxTotal;
			this.Fields[25] = this.TotalAmount;
			this.Fields[26] = this.Memo3;
			this.Fields[27] = this.CustomerMessage;
			this.Fields[28] = this.IsToBePrinted;
			this.Fields[29] = this.IsToBeEmailed;
			this.Fields[30] = this.IsTaxIncluded;
			this.Fields[17] = this.SalesRep;
			this.Fields[13] = this.IsPending;
			this.Fields[14] = this.PoNumber;
			this.Fields[15] = this.Terms;
			this.Fields[31] = this.CustomerSalesTax;
			this.Fields[32] = this.Other;
			this.Fields[23] = this.SalesTaxPercentage;
			this.Fields[18] = this.Fob;
			this.Fields[6] = this.Class;
			this.Fields[35] = this.LineList;
			this.Fields[36] = this.Total;
			this.Fields[37] = this.Balance;
			this.Fields[38] = this.CanadianExchangeRate;
			this.Fields[8] = this.LinkedRef;
			this.Fields[39] = this.CreditRemaining;
			this.Fields[40] = this.Currency;
			this.Fields[41] = this.BillAddressBlock;
			this.Fields[42] = this.ShipAddressBlock;
			this.Fields[33] = this.ExchangeRate;
		}

		public CreditMemo(object notifier, object owner)
			: base(owner)
		{
			// A notifier of any other type is ignored, and Notifier keeps its previous value.
			bool flag = notifier is CreditMemoState;
			if (flag)
			{
				this.Notifier = (CreditMemoState)notifier;
			}
			this.ClearFields();
		}

		/// <summary>
		/// Returns the total amount. It hides ReceivableTransaction.AddRequestOpenTag, which
		/// returns the A/R account list ID, so the method that runs depends on the static type of
		/// the reference.
		/// </summary>
		public string AddRequestOpenTag()
		{
			string result = this.TotalAmount.GetValue();
			return result;
		}

		public override ConnectionList GetLineItems()
		{
			ConnectionList result = this.CreditMemoLines.GetItems();
			return result;
		}

		/// <summary>
		/// Returns the LinkedTxn items of LineList. It hides the string-returning
		/// SalesTransaction.GetRequestMessage when called through a CreditMemo reference.
		/// </summary>
		public ConnectionList GetRequestMessage()
		{
			ConnectionList result = this.LineList.GetItems();
			return result;
		}

		/// <summary>
		/// Throws QuickBooksException when IsCurrentVersionNewer("3.0") is false for the current
		/// connection.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			bool flag = ((QbConnection)this).IsCurrentVersionNewer("3.0");
			if (!flag)
			{
				throw new QuickBooksException(752, "QBXMLVersion must be 3.0 or higher to modify Credit Memos.");
			}
		}

		/// <summary>
		/// Each branch matches one LineItems property path with v. It uses the value of a() as the
		/// line position passed to F. When D() is true it returns a value from that CreditMemoLine;
		/// otherwise it passes W() to a setter on the line. Any path not matched here goes to
		/// SalesTransaction.GetContextValue.
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 context)
		{
			int num;
			string result;
			bool flag = context.v("LineItems.InventorySiteId");
			if (flag)
			{
				num = context.a();
				flag = context.D();
				if (flag)
				{
					result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).GetClassListId();
					return result;
				}
				((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetUnitOfMeasure(context.W());
			}
			else
			{
				flag = context.v("LineItems.InventorySiteName");
				if (flag)
				{
					num = context.a();
					flag = context.D();
					if (flag)
					{
						result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).GetFlags();
						return result;
					}
					((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetInventorySiteListId(context.W());
				}
				else
				{
					flag = context.v("LineItems.SerialNumber");
					if (flag)
					{
						num = context.a();
						flag = context.D();
						if (flag)
						{
							result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).GetSerialNumber();
							return result;
						}
						((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetSerialNumber(context.W());
					}
					else
					{
						flag = context.v("LineItems.LotNumber");
						if (flag)
						{
							num = context.a();
							flag = context.D();
							if (flag)
							{
								result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).GetLotNumber();
								return result;
							}
							((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetLotNumber(context.W());
						}
						else
						{
							flag = context.v("LineItems.OverrideUOMSetName");
							if (flag)
							{
								num = context.a();
								flag = context.D();
								if (flag)
								{
									result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).IsFlagged();
									return result;
								}
								((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetSalesTaxCodeListId(context.W());
							}
							else
							{
								flag = context.v("LineItems.OverrideUOMSetId");
								if (flag)
								{
									num = context.a();
									flag = context.D();
									if (flag)
									{
										result = ((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).ParentHasQuery();
										return result;
									}
									((CreditMemoLine)this.CreditMemoLines.GetItems().F(num)).SetOverrideUomSetName(context.W());
								}
								else
								{
									result = base.GetContextValue(context);
									return result;
								}
							}
						}
					}
				}
			}
			// This is reached only after a setter branch, so writes always return the empty
			// string.
			result = "";
			return result;
		}
	}
}
