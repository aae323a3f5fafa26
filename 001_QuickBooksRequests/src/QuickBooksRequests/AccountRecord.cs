/*
 * Describes an Account list record as a fixed set of typed fields, each given two names, with
 * setters and getters that pass straight to those fields. ClearFields builds every field anew,
 * sets version floors, locks and the AccountType options, then lists the fields in the Fields
 * array. The constructor runs ClearFields once, after picking up an optional ConnectionSettings.
 * The ListQueryBase parent turns ElementName into query and delete request text. RejectUpdate
 * blocks modify requests below version 6.0, and OnDocumentParsed turns the undocumented type code
 * 18 back to 0 with a warning.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class AccountRecord : ListQueryBase
	{
		internal TextField IdField;

		internal TextField TimeCreatedField;

		internal TextField TimeModifiedField;

		internal TextField EditSequenceField;

		internal TextField NameField;

		internal TextField FullNameField;

		internal TextField AccountNumberField;

		internal TextField BankNumberField;

		internal TextField DescriptionField;

		internal TextField TaxLineInfoField;

		internal TextField CashFlowClassificationField;

		internal TextField TaxLineIdField;

		internal DollarAmount NonInclusiveBalanceField;

		internal DollarAmount TotalBalanceField;

		internal DollarAmount OpeningBalanceField;

		internal BoolField IsActiveField;

		internal BoolField IsTaxAccountField;

		internal ListReferenceField ParentRefField;

		internal ListReferenceField SalesTaxCodeRefField;

		internal IntegerField SublevelField;

		internal EnumField AccountTypeField;

		internal DateField OpeningBalanceDateField;

		internal TextField SpecialAccountTypeField;

		internal ListReferenceField CurrencyRefField;

		/// <summary>
		/// Feeds the request text built by ListQueryBase, for example &lt;AccountQueryRq&gt; and
		/// &lt;ListDelType&gt;Account&lt;/ListDelType&gt;.
		/// </summary>
		internal override string ElementName()
		{
			string text = "Account";
			return text;
		}

		/// <summary>
		/// Replaces every field object, so values set before a call are lost. The 24 fields fill 24
		/// of the 30 slots, and their order in Fields is the registration order below, which
		/// differs from the declaration order.
		/// </summary>
		protected internal override void ClearFields()
		{
			Fields = new FieldBase[30];
			FieldCount = 0;
			IdField = new TextField(this, "", "Id", "ListID", 2, 0, 0);
			TimeCreatedField = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			TimeModifiedField = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			EditSequenceField = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			NameField = new TextField(this, "", "AccountName", "Name", 0, 1, 2, 31);
			FullNameField = new TextField(this, "", "FullName", "FullName", 2, 2, 0, 159);
			IsActiveField = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			ParentRefField = new ListReferenceField(this, "", "Parent", "ParentRef", 1, 1, 2);
			SublevelField = new IntegerField(this, 0, "Sublevel", "Sublevel", 2, 2, 0);
			AccountTypeField = new EnumField(this, 0, "AccountType", "AccountType", 0, 1, 2, 18);
			SpecialAccountTypeField = new TextField(this, "", "SpecialAccountType", "SpecialAccountType", 2, 2, 2);
			AccountNumberField = new TextField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 7);
			BankNumberField = new TextField(this, "", "BankNumber", "BankNumber", 1, 1, 2, 25);
			DescriptionField = new TextField(this, "", "Description", "Desc", 1, 1, 2, 200);
			NonInclusiveBalanceField = new DollarAmount(this, "", "NonInclusiveBalance", "Balance", 2, 2, 0);
			TotalBalanceField = new DollarAmount(this, "", "Balance", "TotalBalance", 2, 2, 0);
			TaxLineInfoField = new TextField(this, "", "TaxLineInfo", "TaxLineInfoRet", 2, 2, 0);
			CashFlowClassificationField = new TextField(this, "", "CashFlowClassification", "CashFlowClassification", 2, 2, 0);
			OpeningBalanceField = new DollarAmount(this, "", "OpeningBalance", "OpenBalance", 1, 1, 2);
			OpeningBalanceDateField = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 1, 2);
			SalesTaxCodeRefField = new ListReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			TaxLineIdField = new TextField(this, "", "TaxLineId", "TaxLineID", 1, 1, 2);
			IsTaxAccountField = new BoolField(this, false, "IsTaxAccount", "IsTaxAccount", 2, 2, 0);
			CurrencyRefField = new ListReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			// Three fields carry a minimum version: 6.0 for the sales tax code, 7.0 for the tax
			// line id and 8.0 for the currency reference.
			SalesTaxCodeRefField.SetMinVersion("6.0");
			TaxLineIdField.SetMinVersion("7.0");
			CurrencyRefField.SetMinVersion("8.0");
			// Five fields are locked here; the other nineteen are not.
			IsActiveField.Lock();
			BankNumberField.Lock();
			SalesTaxCodeRefField.Lock();
			TaxLineIdField.Lock();
			CurrencyRefField.Lock();
			// Option values run from 1 to 18, and the field starts at 0, so an account with no
			// type set reads back as 0. For example, SetAccountType(3) selects Bank.
			AccountTypeField.SetOption("AccountsPayable", 1);
			AccountTypeField.SetOption("AccountsReceivable", 2);
			AccountTypeField.SetOption("Bank", 3);
			AccountTypeField.SetOption("CostOfGoodsSold", 4);
			AccountTypeField.SetOption("CreditCard", 5);
			AccountTypeField.SetOption("Equity", 6);
			AccountTypeField.SetOption("Expense", 7);
			AccountTypeField.SetOption("FixedAsset", 8);
			AccountTypeField.SetOption("Income", 9);
			AccountTypeField.SetOption("LongTermLiability", 10);
			AccountTypeField.SetOption("OtherAsset", 11);
			AccountTypeField.SetOption("OtherCurrentAsset", 12);
			AccountTypeField.SetOption("OtherCurrentLiability", 13);
			AccountTypeField.SetOption("OtherExpense", 14);
			AccountTypeField.SetOption("OtherIncome", 15);
			AccountTypeField.SetOption("NonPosting", 16);
			AccountTypeField.SetOption("Suspense", 17);
			AccountTypeField.SetOption("???", 18);
			Fields[FieldCount++] = IdField;
			Fields[FieldCount++] = TimeCreatedField;
			Fields[FieldCount++] = TimeModifiedField;
			Fields[FieldCount++] = EditSequenceField;
			Fields[FieldCount++] = NameField;
			Fields[FieldCount++] = FullNameField;
			Fields[FieldCount++] = IsActiveField;
			Fields[FieldCount++] = ParentRefField;
			Fields[FieldCount++] = SublevelField;
			Fields[FieldCount++] = AccountTypeField;
			Fields[FieldCount++] = SpecialAccountTypeField;
			Fields[FieldCount++] = AccountNumberField;
			Fields[FieldCount++] = BankNumberField;
			Fields[FieldCount++] = DescriptionField;
			Fields[FieldCount++] = NonInclusiveBalanceField;
			Fields[FieldCount++] = TotalBalanceField;
			Fields[FieldCount++] = TaxLineInfoField;
			Fields[FieldCount++] = CashFlowClassificationField;
			Fields[FieldCount++] = OpeningBalanceField;
			Fields[FieldCount++] = OpeningBalanceDateField;
			Fields[FieldCount++] = SalesTaxCodeRefField;
			Fields[FieldCount++] = TaxLineIdField;
			Fields[FieldCount++] = CurrencyRefField;
			Fields[FieldCount++] = IsTaxAccountField;
		}

		/// <summary>
		/// value is used only when it is a ConnectionSettings; any other object, including null,
		/// leaves Notifier untouched. ClearFields runs after base construction so every field
		/// exists before any setter is called.
		/// </summary>
		public AccountRecord(object value, object assocObj)
			: base(assocObj)
		{
			if (value is ConnectionSettings)
			{
				Notifier = (ConnectionSettings)value;
			}
			ClearFields();
		}

		public void SetActive(bool value)
		{
			IsActiveField.SetValue(value);
		}

		/// <summary>
		/// Writes the full name part of the parent reference, while SetParentRefFullName below
		/// writes its list id; GetParentRef and GetParentName read them back in the same pairing.
		/// </summary>
		public void SetParentRef(string value)
		{
			ParentRefField.SetFullName(value);
		}

		public void SetParentRefFullName(string value)
		{
			ParentRefField.SetListId(value);
		}

		public void SetName(string value)
		{
			NameField.AssignValue(value);
		}

		public void SetAccountNumber(string value)
		{
			AccountNumberField.AssignValue(value);
		}

		public void SetBankNumber(string value)
		{
			BankNumberField.AssignValue(value);
		}

		/// <summary>
		/// The amount goes in as text through DollarAmount.SetAmount, not as a number.
		/// </summary>
		public void SetOpeningBalance(string value)
		{
			OpeningBalanceField.SetAmount(value);
		}

		public void SetOpeningBalanceDate(string value)
		{
			OpeningBalanceDateField.AssignValue(value);
		}

		public void SetDescription(string value)
		{
			DescriptionField.AssignValue(value);
		}

		/// <summary>
		/// Takes the raw option number: 1 to 18 as registered in ClearFields, or 0 for none.
		/// </summary>
		public void SetAccountType(int val)
		{
			AccountTypeField.SetIntValue(val);
		}

		/// <summary>
		/// Returns the text of the Id field, whose element name is ListID.
		/// </summary>
		public string GetConnectionMode()
		{
			string value = IdField.GetValue();
			return value;
		}

		public bool GetIsActive()
		{
			bool value = IsActiveField.GetValue();
			return value;
		}

		public string GetParentRef()
		{
			string value = ParentRefField.GetFullName();
			return value;
		}

		public string GetParentName()
		{
			string value = ParentRefField.GetListId();
			return value;
		}

		public string GetName()
		{
			string value = NameField.GetValue();
			return value;
		}

		public string GetAccountNumber()
		{
			string value = AccountNumberField.GetValue();
			return value;
		}

		public string GetBankNumber()
		{
			string value = BankNumberField.GetValue();
			return value;
		}

		/// <summary>
		/// Returns the TotalBalance field's text; no method in this class sets it.
		/// </summary>
		public string ParseConnectionString()
		{
			string value = TotalBalanceField.GetValue();
			return value;
		}

		/// <summary>
		/// Returns the Description field's text.
		/// </summary>
		public string IsDebugTrace()
		{
			string value = DescriptionField.GetValue();
			return value;
		}

		/// <summary>
		/// Returns AccountType as its option number; OnDocumentParsed relies on this to spot code
		/// 18.
		/// </summary>
		public int GetConnectionString()
		{
			int value = AccountTypeField.GetIntValue();
			return value;
		}

		/// <summary>
		/// Throws error 421 unless IsCurrentVersionNewer, called on this record cast to
		/// QbConnection, reports true for 6.0; the ListQueryBase version of this method does
		/// nothing.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			if (!((QbConnection)this).IsCurrentVersionNewer("6.0"))
			{
				throw new QuickBooksException(421, "QBXMLVersion must be 6.0 or higher to modify Accounts.");
			}
		}

		/// <summary>
		/// Code 18 is the catch-all option registered as "???". It raises warning 104 and is reset
		/// to 0, so GetConnectionString no longer returns 18 once this has run.
		/// </summary>
		protected internal override void OnDocumentParsed(XmlTextCodec codec)
		{
			if (GetConnectionString() == 18)
			{
				NotifyWarning(104, "QuickBooks has returned an undocumented Account Type.");
				SetAccountType(0);
			}
		}
	}
}
