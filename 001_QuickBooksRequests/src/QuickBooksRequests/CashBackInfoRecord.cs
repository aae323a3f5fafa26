/*
 * Models one cash-back line as a composite of four child fields: a line ID, an account reference,
 * a memo and an amount. The constructor registers the children in a fixed order, and the getters
 * and setters pass straight through to them. Separate tag pairs are supplied for add and mod
 * output.
 */
namespace QuickBooksRequests
{
	internal sealed class CashBackInfoRecord: CompositeField
	{
		private TextField lineId;

		private TextField memo;

		private ListReferenceField account;

		private DollarAmount amount;
		/// <summary>
		/// All four children get the owner passed in here, not this composite. The lineId field
		/// gets the mode triple 2, 2, 0, while the other three get 1, 1, 2.
		/// </summary>
		public CashBackInfoRecord(object owner, string prefix, string fieldName, int addMode, int modMode, int queryMode): base(owner, prefix, fieldName, addMode, modMode, queryMode)
		{
			this.lineId = new TextField(owner, "", "LineId", "TxnLineID", 2, 2, 0);
			this.account = new ListReferenceField(owner, "", "Account", "AccountRef", 1, 1, 2);
			this.memo = new TextField(owner, "", "Memo", "Memo", 1, 1, 2);
			this.amount = new DollarAmount(owner, "", "Amount", "Amount", 1, 1, 2);
			this.ChildCount = 0;
			// The array length must match the four assignments below; adding a fifth child without
			// raising it throws IndexOutOfRangeException.
			this.Children = new FieldBase[4];
			this.Children[checked(this.ChildCount++)] = this.lineId;
			this.Children[checked(this.ChildCount++)] = this.account;
			this.Children[checked(this.ChildCount++)] = this.memo;
			this.Children[checked(this.ChildCount++)] = this.amount;
		}
		/// <summary>
		/// Only the account reference is consulted, so a record with just a memo or an amount set
		/// still reports no value.
		/// </summary>
		internal override bool HasValue()
		{
			bool flag = this.account.HasValue();
			return flag;
		}
		public string IsFlagged()
		{
			string value = this.account.GetListId();
			return value;
		}
		public string ParentHasUpdate()
		{
			string value = this.account.GetFullName();
			return value;
		}
		public string GetParent()
		{
			string value = this.lineId.GetValue();
			return value;
		}
		public string GetMemo()
		{
			string value = this.memo.GetValue();
			return value;
		}
		public string GetAmount()
		{
			string value = this.amount.GetValue();
			return value;
		}
		public void SetAccountListId(string value)
		{
			this.account.SetListId(value);
		}
		public void SetAccountFullName(string value)
		{
			this.account.SetFullName(value);
		}
		public void SetMemo(string value)
		{
			this.memo.AssignValue(value);
		}
		public void SetAmount(string value)
		{
			this.amount.SetAmount(value);
		}
		public override string OpenTag()
		{
			string tag = "<CashBackInfoAdd>";
			return tag;
		}
		public override string CloseTag()
		{
			string tag = "</CashBackInfoAdd>";
			return tag;
		}
		public override string ModOpenTag()
		{
			string tag = "<CashBackInfoMod>";
			return tag;
		}
		public override string ModCloseTag()
		{
			string tag = "</CashBackInfoMod>";
			return tag;
		}
	}
}
