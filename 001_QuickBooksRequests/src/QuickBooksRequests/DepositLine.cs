/*
 * Models one deposit line as a nested field group that is read from returned XML and written back
 * into deposit requests. Each constructor calls Initialize, which runs OnInitialized to create the
 * fifteen child fields and register them in Children, the list the base class works through. The
 * setters for memo, check number and class write both the plain field and its override twin.
 * SetValue also copies parsed values into the twins, so the two stay equal unless they are set
 * apart. BuildChildrenXml picks one of two shapes: the base output, or, once a payment transaction
 * ID is set, only that ID, its line ID and the override values.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class DepositLine: AddModField, System.ICloneable
	{
		private TextField txnType;
		private TextField txnId;
		private TextField paymentTxnId;
		private TextField paymentTxnLineId;
		private TextField memo;
		private TextField checkNumber;
		private TextField overrideMemo;
		private TextField overrideCheckNumber;
		private ListReferenceField entity;
		private ListReferenceField account;
		private ListReferenceField paymentMethod;
		private ListReferenceField classRef;
		private ListReferenceField overrideClassRef;
		private DollarAmount amount;

		#region Public Methods

		/// <summary>Default constructor</summary>
		public DepositLine()
		{
			Initialize("DepositLine", 1, 1, 2);
		}

		/// <summary>Constructor that also assigns a value</summary>
		public DepositLine(string strIn)
		{
			Initialize("DepositLine", 1, 1, 2);
			// This calls the SetValue override further down, so a line built from text also has
			// its override fields filled from the parsed memo, check number and class.
			SetValue(strIn);
		}

		/// <summary>Clones the object.</summary>
		/// <returns>Result of the clone operation.</returns>
		public object Clone()
		{
			// MemberwiseClone is shallow: the clone shares the same field objects, so setting a
			// value through the clone also changes this line.
			object result = MemberwiseClone();
			return result;
		}

		/// <summary>Returns the tags for this object.</summary>
		/// <returns>Returns a tag.</returns>
		public override string GetElementPrefix()
		{
			string result = "DepositLineRet";
			return result;
		}
		#endregion

		#region Accessory setter methods

		/// <summary>
		/// Stores the argument as the ListID of the entity reference; SetEntityName sets the
		/// FullName of the same reference.
		/// </summary>
		public void FindChildValue(string strIn)
		{
			entity.SetListId(strIn);
		}

		public void SetEntityName(string strIn)
		{
			entity.SetFullName(strIn);
		}

		public void SetAccountId(string strIn)
		{
			account.SetListId(strIn);
		}

		public void SetAccountName(string strIn)
		{
			account.SetFullName(strIn);
		}

		/// <summary>
		/// Writes memo and overrideMemo together, so whichever shape BuildChildrenXml picks carries
		/// the same memo text.
		/// </summary>
		public void SetElementName(string strIn)
		{
			memo.AssignValue(strIn);
			overrideMemo.AssignValue(strIn);
		}

		public void SetCheckNumber(string strIn)
		{
			checkNumber.AssignValue(strIn);
			overrideCheckNumber.AssignValue(strIn);
		}

		public void SetPaymentMethodId(string strIn)
		{
			paymentMethod.SetListId(strIn);
		}

		public void SetPaymentMethodName(string strIn)
		{
			paymentMethod.SetFullName(strIn);
		}

		public void SetClassId(string strIn)
		{
			classRef.SetListId(strIn);
			overrideClassRef.SetListId(strIn);
		}

		public void SetClassName(string strIn)
		{
			classRef.SetFullName(strIn);
			overrideClassRef.SetFullName(strIn);
		}

		/// <summary>
		/// Sets the line amount through its DollarAmount field.
		/// </summary>
		public void SetPrefix(string strIn)
		{
			amount.SetAmount(strIn);
		}

		public void SetPaymentTxnId(string strIn)
		{
			paymentTxnId.AssignValue(strIn);
		}

		/// <summary>
		/// Stores the argument in paymentTxnLineId, which BuildChildrenXml emits only when a
		/// payment transaction ID is also set.
		/// </summary>
		public void SetOverrideName(string strIn)
		{
			paymentTxnLineId.AssignValue(strIn);
		}

		#endregion
		
		#region Accessory getter methods

		public string GetTxnType()
		{
			string result = txnType.GetValue();
			return result;
		}

		public string GetTxnId()
		{
			string result = txnId.GetValue();
			return result;
		}

		public string GetEntityId()
		{
			string result = entity.GetListId();
			return result;
		}

		public string GetEntityName()
		{
			string result = entity.GetFullName();
			return result;
		}

		public string GetAccountId()
		{
			string result = account.GetListId();
			return result;
		}

		public string GetAccountName()
		{
			string result = account.GetFullName();
			return result;
		}

		public string GetMemo()
		{
			string result = memo.GetValue();
			return result;
		}

		public string GetCheckNumber()
		{
			string result = checkNumber.GetValue();
			return result;
		}

		public string GetPaymentMethodId()
		{
			string result = paymentMethod.GetListId();
			return result;
		}

		public string GetPaymentMethodName()
		{
			string result = paymentMethod.GetFullName();
			return result;
		}

		public string GetClassId()
		{
			string result = classRef.GetListId();
			return result;
		}

		public string GetClassName()
		{
			string result = classRef.GetFullName();
			return result;
		}

		public string GetAmount()
		{
			string result = amount.GetValue();
			return result;
		}

		public string GetPaymentTxnId()
		{
			string result = paymentTxnId.GetValue();
			return result;
		}

		public string GetPaymentTxnLineId()
		{
			string result = paymentTxnLineId.GetValue();
			return result;
		}

		#endregion
		
		#region Protected Methods

		/// <summary>Called internally by the object.</summary>
		/// <remarks>Used in internal object operations.</remarks>
		protected internal override void OnInitialized()
		{
			// Every child is created with a null parent; each one is reached only through this
			// line's Children array.
			txnType = new TextField((object)null, "", "TxnType", "TxnType", 2, 2, 0);
			txnId = new TextField((object)null, "", "Id", "TxnID", 2, 2, 0);
			// nameField is inherited; here it holds the line ID under the TxnLineID tag and is the
			// third entry in Children.
			this.nameField = new TextField((object)null, "", "LineId", "TxnLineID", 2, 0, 0);
			paymentTxnId = new TextField((object)null, "", "PaymentTxnID", "PaymentTxnID", 3, 3, 2);
			paymentTxnLineId = new TextField((object)null, "", "PaymentTxnLineID", "PaymentTxnLineID", 3, 3, 2);
			overrideMemo = new TextField((object)null, "", "OverrideMemo", "OverrideMemo", 3, 3, 1);
			overrideCheckNumber = new TextField((object)null, "", "OverrideCheckNumber", "OverrideCheckNumber", 3, 3, 1);
			this.overrideClassRef = new ListReferenceField(null, "", "OverrideClassRef", "OverrideClassRef", 3, 3, 1);
			entity = new ListReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
			account = new ListReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			this.memo = new TextField((object)null, "", "Memo", "Memo", 1, 1, 2);
			checkNumber = new TextField((object)null, "", "CheckNumber", "CheckNumber", 1, 1, 2);
			this.paymentMethod = new ListReferenceField(null, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			classRef = new ListReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			amount = new DollarAmount((object)null, "", "Amount", "Amount", 1, 1, 2);

			ChildCount = 0;
			// The array holds exactly the fifteen fields added below; adding a child without
			// enlarging it makes the last increment index past the end and throw.
			Children = new FieldBase[15];
			Children[ChildCount++] = txnType;
			Children[ChildCount++] = txnId;
			Children[ChildCount++] = nameField;
			Children[ChildCount++] = paymentTxnId;
			Children[ChildCount++] = paymentTxnLineId;
			Children[ChildCount++] = entity;
			Children[ChildCount++] = account;
			Children[ChildCount++] = this.memo;
			Children[ChildCount++] = checkNumber;
			Children[ChildCount++] = paymentMethod;
			Children[ChildCount++] = classRef;
			Children[ChildCount++] = amount;
			Children[ChildCount++] = overrideMemo;
			Children[ChildCount++] = overrideCheckNumber;
			Children[ChildCount++] = overrideClassRef;
		}

		/// <summary>Retrieves the line identifiers.</summary>
		/// <returns>A textual representation of the line identifiers.</returns>
		protected internal override string BuildChildrenXml()
		{
			//
			// If there is no cross reference, then do not qualify the line item identifier
			//
			if (!paymentTxnId.HasValue())
			{
				// With no payment transaction ID, the base implementation supplies the XML.
				string baseXml = base.BuildChildrenXml();
				return baseXml;
			}
			else
			{
				// Linked form: paymentTxnId always comes first, then the line ID and the override
				// memo, check number and class, each only if it has a value. For example, with
				// only paymentTxnId and overrideMemo set, the result is those two elements in that
				// order, and entity, account, amount and the plain memo are left out.
				string result = "";
				result += paymentTxnId.BuildXml();
				if (paymentTxnLineId.HasValue()) { result += paymentTxnLineId.BuildXml(); }
				if (overrideMemo.HasValue()) { result += overrideMemo.BuildXml(); }
				if (overrideCheckNumber.HasValue()) { result += overrideCheckNumber.BuildXml(); }
				if (overrideClassRef.HasValue()) { result += overrideClassRef.BuildXml(); }

				return result;
			}
		}
		
		/// <summary>Parses the line item and populates the members.</summary>
		/// <param name="strIn">The text to be read.</param>
		internal override void SetValue(string strIn)
		{
			// Base parsing fills the child fields first; the copies below read those freshly
			// parsed values.
			base.SetValue(strIn);

			//
			// Copy the read values into the override fields
			//
			overrideMemo.SetValue(this.memo.GetValue());
			overrideCheckNumber.SetValue(checkNumber.GetValue());
			// The class reference is copied through GetValueSafe, while the two text fields above
			// are copied through GetValue.
			this.overrideClassRef.SetValue(classRef.GetValueSafe());
		}
		
		#endregion
		
	}
}
