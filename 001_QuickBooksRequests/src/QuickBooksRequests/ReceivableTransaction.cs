/*
 * Adds the receivable fields A/R account, PO number, terms and pending flag on top of
 * SalesTransaction. It exposes one-line accessors over them. ClearFields chains to the base first
 * and then creates Customer and these fields, so subclasses that call base.ClearFields get both
 * sets.
 */
namespace QuickBooksRequests
{
	internal abstract class ReceivableTransaction : SalesTransaction
	{
		internal ListReferenceField ArAccount;
		internal TextField PoNumber;
		internal ListReferenceField Terms;
		internal BoolField IsPending;
		public ReceivableTransaction(object owner)
			: base(owner)
		{
		}

		protected internal override void ClearFields()
		{
			base.ClearFields();
			this.Customer = new ListReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.ArAccount = new ListReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			this.PoNumber = new TextField(this, "", "PONumber", "PONumber", 1, 1, 2, 25);
			this.Terms = new ListReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.IsPending = new BoolField(this, false, "IsPending", "IsPending", 1, 1, 2);
		}

		/// <summary>
		/// Returns the A/R account's full name, while AddRequestOpenTag returns its list ID.
		/// CreditMemo hides AddRequestOpenTag with a method that returns the total amount.
		/// </summary>
		public string IsEnforceMaxLength()
		{
			string result = this.ArAccount.GetFullName();
			return result;
		}

		public string AddRequestOpenTag()
		{
			string result = this.ArAccount.GetListId();
			return result;
		}

		public string GetIncludeLineItems()
		{
			string result = this.PoNumber.GetValue();
			return result;
		}

		public string GetMessageFooter()
		{
			string result = this.Terms.GetListId();
			return result;
		}

		public string GetTermsListId()
		{
			string result = this.Terms.GetFullName();
			return result;
		}

		public bool GetIsPending()
		{
			bool result = this.IsPending.GetValue();
			return result;
		}

		/// <summary>
		/// Hides SalesTransaction.SetItemSalesTaxListId. Through a ReceivableTransaction reference,
		/// this writes the A/R account's full name rather than the sales tax item, and
		/// SetArAccountFullName writes the A/R list ID.
		/// </summary>
		public void SetItemSalesTaxListId(string value)
		{
			this.ArAccount.SetFullName(value);
		}

		public void SetArAccountFullName(string value)
		{
			this.ArAccount.SetListId(value);
		}

		public void SetPoNumber(string value)
		{
			this.PoNumber.AssignValue(value);
		}

		/// <summary>
		/// GetRequest writes the terms list ID and FindFieldIndex writes the terms full name. Both
		/// are read back through GetMessageFooter and GetTermsListId.
		/// </summary>
		public void GetRequest(string value)
		{
			this.Terms.SetListId(value);
		}

		/// <summary>
		/// Hides SalesTransaction.FindFieldIndex, which writes the billing address. Here the value
		/// goes to the terms full name.
		/// </summary>
		public void FindFieldIndex(string value)
		{
			this.Terms.SetFullName(value);
		}

		public void EnsureConnectionStringLoaded(bool value)
		{
			this.IsPending.SetValue(value);
		}
	}
}
