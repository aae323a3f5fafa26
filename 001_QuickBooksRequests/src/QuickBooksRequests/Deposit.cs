using System;

namespace QuickBooksRequests
{
	/// <summary>
	///   Summary description for Deposit.
	/// </summary>
	internal sealed class Deposit : TransactionBase
	{
		private TextField transactionId;
		private TextField timeCreated;
		private TextField timeModified;
		private TextField editSequence;
		private IntegerField transactionNumber;
		private DateField transactionDate;
		private TextField memo;
		private ListFieldCollection depositLines;
		private ListReferenceField depositToAccount;
		private CashBackInfoRecord cashBackInfo;
		private DollarAmount depositTotal;
		private ListReferenceField currency;
		private int groupIndex;

		/// <summary>Returns the object name.</summary>
		/// <returns>The object name.</returns>
		internal override string ElementName()
		{
			string result = "Deposit";
			return result;
		}

		/// <summary>Constructor</summary>
		/// <param name="objParent">Reference to the parent object.</param>
		/// <param name="objRoot">Reference to the protocol object.</param>
		public Deposit(object objParent, object objRoot): base(objRoot)
		{
			// Notifier is assigned only for a DepositData parent. Any other parent leaves it as
			// the base constructor set it.
			if (objParent is DepositData)
			{
				Notifier = (DepositData)objParent;
			}

			ClearFields();
		}
		/// <summary>Initializes the fields.</summary>
		/// <returns />
		protected internal override void ClearFields()
		{
			// The array holds exactly the 13 registrations below. Adding a field without enlarging
			// it throws IndexOutOfRangeException.
			Fields = new FieldBase[13];
			transactionId				= new TextField((object)this, "", "Id", "TxnID", 2, 0, 0);
			timeCreated					= new TextField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified				= new TextField((object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence				= new TextField((object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			transactionNumber			= new IntegerField((object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			transactionDate				= new DateField((object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			memo						= new TextField((object)this, "", "Memo", "Memo", 1, 1, 2, 4095);
			depositTotal				= new DollarAmount((object)this, "", "DepositTotal", "DepositTotal", 2, 2, 0);
			depositToAccount			= new ListReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 0, 1, 2);
			cashBackInfo				= new CashBackInfoRecord(this, "CashBackInfo", "CashBackInfoRet", 1, 1, 2);
			depositLines				= new ListFieldCollection(this, "DepositLine", "", "DepositLineRet", "", 1, 1, 2);
			ExchangeRate				= new FloatField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			currency					= new ListReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			// Currency and ExchangeRate are limited to version 8.0 or later. Currency is also
			// locked right after creation.
			ExchangeRate.SetMinVersion("8.0");
			currency.SetMinVersion("8.0");
			currency.Lock();

			FieldCount = 0;
			Fields[FieldCount++]			= transactionId;
			Fields[FieldCount++]			= timeCreated;
			Fields[FieldCount++]			= timeModified;
			Fields[FieldCount++]			= editSequence;
			Fields[FieldCount++]			= transactionNumber;
			Fields[FieldCount++]			= transactionDate;
			Fields[FieldCount++]			= depositToAccount;
			Fields[FieldCount++]			= memo;
			Fields[FieldCount++]			= depositTotal;
			Fields[FieldCount++]			= cashBackInfo;
			Fields[FieldCount++]			= currency;			// 8.0+
			Fields[FieldCount++]			= ExchangeRate;		// 8.0+
			Fields[FieldCount++]			= depositLines;
			// depositLines is registered last, so groupIndex is 12. Moving it or adding a field
			// after it changes this index.
			groupIndex					= FieldCount - 1;
		}

		/// <summary>Method to set the QuickBooks version that we are communicating with</summary>
		/// <param name="strVersionIn">Version</param>
		/// <returns />
		public override void SetQbxmlVersion(string strVersionIn)
		{
			// Checked before the base call, so an unsupported version fails with error 752 and
			// never reaches the base setter.
			if (!QbConnection.IsVersionNewer(strVersionIn, "2.0"))
			{
				throw new QuickBooksException(752, "The Deposit component requires that QBXMLVersion be 2.0 or higher.");
			}

			base.SetQbxmlVersion(strVersionIn);
		}
		#region Getter methods for properties

		/// <summary>Get the TransactionID value</summary>
		/// <returns>TransactionID value</returns>
		public string BuildAcctSyncExport()
		{
			string result = transactionId.GetValue();
			return result;
		}

		/// <summary>Get the Memo value</summary>
		/// <returns>Memo value</returns>
		public string HasQboeCredentials()
		{
			string result = memo.GetValue();
			return result;
		}

		/// <summary>Get the TransactionDate value</summary>
		/// <returns>TransactionDate value</returns>
		public string ParseConnectionString()
		{
			string result = transactionDate.GetValue();
			return result;
		}

		/// <summary>Get the DepositTotal value</summary>
		/// <returns>DepositTotal value</returns>
		public string GetIncludeLinkedTxns()
		{
			string result = depositTotal.GetValue();
			return result;
		}

		/// <summary>Get the FullName part of the DepositToAccount value.</summary>
		/// <returns>DepositToAccount.FullName value</returns>
		public string GetRequestMessage()
		{
			string result = depositToAccount.GetFullName();
			return result;
		}

		/// <summary>Get the ListID part of the DepositToAccount value.</summary>
		/// <returns>DepositToAccount.ListID value</returns>
		public string GetDepositToAccountName()
		{
			string result = depositToAccount.GetListId();
			return result;
		}

		/// <summary>Get the AccountNumber part of the CashBackInfo value.</summary>
		/// <returns>CashBackInfo.AccountNumber value</returns>
		public string GetCashBackAccountId()
		{
			string result = cashBackInfo.GetParent();
			return result;
		}

		/// <summary>Get the CashBackSource part of the CashBackInfo value.</summary>
		/// <returns>CashBackInfo.CashBackSource value</returns>
		public string GetCashBackAccountName()
		{
			string result = cashBackInfo.ParentHasUpdate();
			return result;
		}

		/// <summary>Get the FullName part of the CashBackInfo value.</summary>
		/// <returns>CashBackInfo.FullName value</returns>
		public string GetMessageSetId()
		{
			string result = cashBackInfo.IsFlagged();
			return result;
		}

		/// <summary>Get the Memo part of the CashBackInfo value.</summary>
		/// <returns>CashBackInfo.Memo value</returns>
		public string RejectWebExport()
		{
			string result = cashBackInfo.GetMemo();
			return result;
		}

		/// <summary>Get the Amount part of the CashBackInfo value.</summary>
		/// <returns>CashBackInfo.Amount value</returns>
		public string GetCashBackReturnAccount()
		{
			string result = cashBackInfo.GetAmount();
			return result;
		}

		public ConnectionList GetOutgoingRequest()
		{
			ConnectionList result = depositLines.GetItems();
			return result;
		}

		#endregion Getter methods for properties

		#region Setter methods for properties

		/// <summary>Set the TransactionDate value</summary>
		/// <param name="strIn">TransactionDate value</param>
		/// <returns />
		public void SetTransactionDate(string strIn)
		{
			transactionDate.AssignValue(strIn);
		}

		/// <summary>Set the Memo value</summary>
		/// <param name="strIn">Memo value</param>
		/// <returns />
		public void SetMemo(string strIn)
		{
			memo.AssignValue(strIn);
		}

		/// <summary>Set the FullName part of the DepositToAccount value.</summary>
		/// <param name="strIn">DepositToAccount.FullName value</param>
		/// <returns />
		public void SetDepositToAccountId(string strIn)
		{
			depositToAccount.SetFullName(strIn);
		}

		/// <summary>Set the ListID part of the DepositToAccount value.</summary>
		/// <param name="strIn">DepositToAccount.ListID value</param>
		/// <returns />
		public void SetDepositToAccountName(string strIn)
		{
			depositToAccount.SetListId(strIn);
		}

		/// <summary>Set the FullName part of the CashBackInfo value.</summary>
		/// <param name="strIn">CashBackInfo.FullName value</param>
		/// <returns />
		public void GetRequest(string strIn)
		{
			cashBackInfo.SetAccountFullName(strIn);
		}

		/// <summary>Set the AccountNumber part of the CashBackInfo value.</summary>
		/// <param name="strIn">CashBackInfo.AccountNumber value</param>
		/// <returns />
		public void SetCashBackMemo(string strIn)
		{
			cashBackInfo.SetAccountListId(strIn);
		}

		/// <summary>Set the CashBackSource part of the CashBackInfo value.</summary>
		/// <param name="strIn">CashBackInfo.CashBackSource value</param>
		/// <returns />
		public void LoadCertificateFile(string strIn)
		{
			cashBackInfo.SetMemo(strIn);
		}

		/// <summary>Set the Memo part of the CashBackInfo value.</summary>
		/// <param name="strIn">CashBackInfo.Memo value</param>
		/// <returns />
		public void SetStatusText(string strIn)
		{
			cashBackInfo.SetAmount(strIn);
		}
		#endregion Setter methods for properties

		/// <summary>Not used</summary>
		/// <returns />
		internal override int GetLineItemIndex()
		{
			// Always -1. A deposit reports its lines through GetGroupIndex instead.
			int intRc = -1;
			return intRc;
		}

		/// <summary>Get the current line index of the deposit</summary>
		/// <returns />
		internal override int GetGroupIndex()
		{
			int intRc = groupIndex;
			return intRc;
		}
		#region Protected methods

		/// <summary>Method called to check the value that was set by XMLData method of a field</summary>
		/// <param name="xnXmlDoc">The parsed document.</param>
		/// <returns />
		protected internal override void OnDocumentParsed(XmlTextCodec xnXmlDoc)
		{
			base.OnDocumentParsed(xnXmlDoc);
		}

		/// <summary>Method called before generating modification request for the object</summary>
		/// <returns />
		protected internal override void RejectUpdate()
		{
			// Runs before a modify request is built. Versions below 7.0 stop it with error 752.
			bool boRc = ((QbConnection)this).IsCurrentVersionNewer("7.0");

			if (!boRc)
			{
				throw new QuickBooksException(752, "QBXMLVersion must be 7.0 or higher to modify Deposits.");
			}
		}

		/// <summary>Method called by Filter class and XML generation routines when they check whether a field value should be ignored there.</summary>
		/// <returns />
		protected internal override string GetContextValue(QueryRequest2 pObjQBXMLFilter)
		{
			// For CashBackItemsAggregate, when D() holds, the cash-back XML is returned. Otherwise
			// W() is stored into cashBackInfo and an empty string is returned.
			if (pObjQBXMLFilter.v("CashBackItemsAggregate"))
			{
				if (pObjQBXMLFilter.D())
				{
					return cashBackInfo.BuildXml();
				}
				
				cashBackInfo.SetValue(pObjQBXMLFilter.W());
				
				return "";
			}
			
			if (pObjQBXMLFilter.v("TxnType"))
			{
				// Index of the deposit line whose TxnType is wanted. When D() is false, nothing is
				// read and an empty string is returned.
				int i = pObjQBXMLFilter.a();

				if (pObjQBXMLFilter.D())
				{
					// The cast throws InvalidCastException if the stored item is not a
					// DepositLine.
					DepositLine line = (DepositLine)GetOutgoingRequest().I(i);
					return line.GetTxnType();
				}
			}
			else
			{
				// Every name other than these two is handled by the base.
				return base.GetContextValue(pObjQBXMLFilter);

			}
			
			return "";
		}

		#endregion Protected methods
	}
}
