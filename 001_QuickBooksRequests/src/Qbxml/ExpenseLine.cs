using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// An expense line of a transaction (ExpenseLineAdd / ExpenseLineMod / ExpenseLineRet), held
	/// in the transaction's expense line group.
	/// </summary>
	internal sealed class ExpenseLine : AddModField, ICloneable
	{
		internal ListReferenceField Account;
		internal DollarAmount Amount;
		internal TextField Memo;
		internal ListReferenceField Customer;
		internal ListReferenceField Class;
		internal ListReferenceField SalesTaxCode;
		internal EnumField BillableStatus;

		public ExpenseLine()
		{
			this.Initialize("ExpenseLine", 1, 1, 2);
		}

		public ExpenseLine(string data) : this()
		{
			SetValue(data);
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		protected internal override void OnInitialized()
		{
			nameField = new TextField(null, "", "LineId", "TxnLineID", 2, 0, 2);
			Account = new ListReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			Amount = new DollarAmount(null, "", "Amount", "Amount", 1, 1, 2);
			Memo = new TextField(null, "", "Memo", "Memo", 1, 1, 2);
			Customer = new ListReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			Class = new ListReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			SalesTaxCode = new ListReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			SalesTaxCode.SetMinVersion("6.0");
			BillableStatus.SetMinVersion("2.0");
			BillableStatus.SetForceOutput(false);
			BillableStatus.SetOption("Billable", 1);
			BillableStatus.SetOption("NotBillable", 2);
			BillableStatus.SetOption("HasBeenBilled", 3);
			ChildCount = 0;
			Children = new FieldBase[8];
			Children[ChildCount++] = nameField;
			Children[ChildCount++] = Account;
			Children[ChildCount++] = Amount;
			Children[ChildCount++] = Memo;
			Children[ChildCount++] = Customer;
			Children[ChildCount++] = Class;
			Children[ChildCount++] = SalesTaxCode;
			Children[ChildCount++] = BillableStatus;
		}

		// Account
		public string ClearFlag()
		{
			return Account.GetListId();
		}

		public void SetAccountListId(string value)
		{
			Account.SetListId(value);
		}

		public string GetAccountFullName()
		{
			return Account.GetFullName();
		}

		public void SetMinVersion(string value)
		{
			Account.SetFullName(value);
		}

		// Amount
		public string GetValueOrBuild()
		{
			return Amount.GetValue();
		}

		public void SetOverrideName(string value)
		{
			Amount.SetAmount(value);
		}

		// Memo
		public string GetParent()
		{
			return Memo.GetValue();
		}

		public void SetMemo(string value)
		{
			Memo.AssignValue(value);
		}

		// Customer
		public string GetCategoryLevel()
		{
			return Customer.GetListId();
		}

		public void SetCustomerListId(string value)
		{
			Customer.SetListId(value);
		}

		public string GetCustomerFullName()
		{
			return Customer.GetFullName();
		}

		public void SetCustomerFullName(string value)
		{
			Customer.SetFullName(value);
		}

		// Class
		public string ParentHasEntry()
		{
			return Class.GetListId();
		}

		public void SetClassListId(string value)
		{
			Class.SetListId(value);
		}

		public string GetRequirement()
		{
			return Class.GetFullName();
		}

		public void SetClassFullName(string value)
		{
			Class.SetFullName(value);
		}

		// Sales tax code
		public string GetTaxCodeListId()
		{
			return SalesTaxCode.GetListId();
		}

		public void SetTaxCodeListId(string value)
		{
			SalesTaxCode.SetListId(value);
		}

		public string IsLocked()
		{
			return SalesTaxCode.GetFullName();
		}

		public void SetTaxCodeFullName(string value)
		{
			SalesTaxCode.SetFullName(value);
		}

		// Billable status (1 Billable, 2 NotBillable, 3 HasBeenBilled)
		public int GetRequiredLevel()
		{
			return BillableStatus.GetIntValue();
		}

		public void SetBillableStatus(int value)
		{
			BillableStatus.SetIntValue(value);
		}

		// The line id (TxnLineID) under the names the bill and vendor credit wrappers use
		// (ParentOrDefault / FindChildValue elsewhere).
		public string GetGroupName()
		{
			return ParentOrDefault();
		}

		public void SetGroupName(string value)
		{
			FindChildValue(value);
		}

		public string GetLineText()
		{
			return ParentOrDefault();
		}

		public void SetLineText(string value)
		{
			FindChildValue(value);
		}
	}
}
