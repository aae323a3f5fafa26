/*
 * Wraps one Invoice object behind by-name methods, so the rest of the program can fill an invoice
 * and run its requests without dealing with the invoice's type hierarchy or its SDK exception
 * type. The constructor creates the invoice with the wrapper itself as both arguments, then primes
 * a fixed list of its properties with empty strings, zero or false. Callers then set header
 * fields, append line items and fill them by index, build or run requests, and read results back.
 * Most setters and the request calls rethrow SdkException as InteropException, while getters and
 * list operations let it through. Callbacks go on to an optional IRecordBuffer.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace QuickBooksRequests
{
	/// <summary>
	/// Because it is an InvoiceContext and also implements IWarningSink and IBlobWriter, one
	/// instance can fill both constructor arguments of Invoice. Each instance owns at most one
	/// invoice, created in the constructor and released in Dispose.
	/// </summary>
	internal class ExtendedItemRecordWrapper : InvoiceContext, IWarningSink, IBlobWriter, IDisposable
	{

		/// <summary>
		/// Builds a wrapper with no record buffer. ReportError, WriteBlobFile, SetFileName,
		/// OnWarning and OnProgress then do nothing.
		/// </summary>
		public ExtendedItemRecordWrapper() : this(null)
		{
		}

		/// <summary>
		/// The wrapped invoice. It is null if construction failed and after Dispose. Every member
		/// except Dispose and the callback forwarders dereferences it, directly or through another
		/// member.
		/// </summary>
		private Invoice invoice = null;

		/// <summary>
		/// Optional receiver for the callback methods. It may be null, and each forwarder checks it
		/// before use.
		/// </summary>
		private IRecordBuffer recordBuffer = null;

		public ExtendedItemRecordWrapper(IRecordBuffer buffer)
		{
			// The buffer is stored before the invoice is created, so any callback that arrives
			// during the priming calls below already finds it.
			recordBuffer = buffer;
			// All priming calls share one try block. An SdkException from any of them skips the
			// rest and is swallowed, which leaves the wrapper usable but only partly primed. If
			// the Invoice constructor itself throws, invoice stays null and every later member
			// that uses it fails with NullReferenceException.
			try
			{
				// The wrapper is passed for both arguments. Whichever roles the constructor
				// expects (context, warning sink or blob writer), this object fills them.
				invoice = new Invoice(this, this);
				invoice.SetArAccountFullName("");
				invoice.SetItemSalesTaxListId("");
				((SalesTransaction)invoice).FindFieldIndex("");
				((SalesTransaction)invoice).SetCustomerFullName("");
				// Members with lookup-style names such as HasXPathResult, IsCurrentVersionNewer
				// and FindFieldIndex are primed here with an empty string like any setter, and
				// their results, if any, are not kept.
				invoice.HasXPathResult("");
				invoice.IsCurrentVersionNewer("");
				invoice.SetCustomerListId("");
				invoice.SetDueDate("");
				invoice.SetFinanceCharge(0);
				invoice.SetIncludeLinkedTxns(false);
				invoice.EnsureConnectionStringLoaded(false);
				invoice.SetIsToBePrinted(false);
				invoice.SetXPath("");
				invoice.LoadCertificateFile("");
				invoice.SetPoNumber("");
				invoice.SetConnectionString("");
				invoice.SetRequestMode(0);
				((SalesTransaction)invoice).BuildGetRequest("");
				invoice.SetSalesRepFullName("");
				invoice.SetSalesRepListId("");
				invoice.GetCustomField("");
				invoice.SetShipMethodFullName("");
				invoice.SetShipMethodListId("");
				invoice.SetShipAddress("");
				invoice.SetItemSalesTaxFullName("");
				((SalesTransaction)invoice).SetItemSalesTaxListId("");
				// Several names are primed twice, once through a cast to SalesTransaction and once
				// directly on Invoice. Examples are SetCustomerFullName, SetItemSalesTaxListId,
				// BuildGetRequest, FindFieldIndex and SetXPath. Where Invoice hides the base
				// member, each version gets its own default.
				invoice.SetCustomerFullName("");
				invoice.BuildGetRequest("");
				invoice.GetRequest("");
				invoice.FindFieldIndex("");
				((SalesTransaction)invoice).SetXPath("");
			}
			catch (SdkException)
			{
			}
		}


		/// <summary>
		/// Can be called more than once: the null check makes later calls do nothing. Clearing the
		/// field means any member used afterwards throws NullReferenceException rather than
		/// reaching a disposed invoice.
		/// </summary>
		public void Dispose()
		{
			if (invoice != null)
			{
				invoice.Dispose();
				invoice = null;
			}
		}


		/// <summary>
		/// Reads the member as Invoice declares it. GetShipMethodListId further down reads the same
		/// name through a cast to SalesTransaction.
		/// </summary>
		public string GetInvoiceShipMethodListId()
		{
			string retval = invoice.GetShipMethodListId();
			return retval;
		}


		/// <summary>
		/// Calls AddRequestOpenTag as declared on ReceivableTransaction. AddInvoiceRequestOpenTag
		/// calls it directly on Invoice, and the two differ only if Invoice hides the base member.
		/// </summary>
		public string AddRequestOpenTag()
		{
			string retval = ((ReceivableTransaction)invoice).AddRequestOpenTag();
			return retval;
		}

		/// <summary>
		/// This is the setter pattern used throughout. The value goes straight to the invoice, and
		/// an SdkException is rethrown wrapped in InteropException, so callers need catch only the
		/// latter. Exceptions of any other type pass through unwrapped.
		/// </summary>
		public void SetArAccountFullName(string value)
		{
			try
			{
				invoice.SetArAccountFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// This is the getter pattern: there is no try block, so an SdkException raised here
		/// reaches the caller unwrapped, unlike with the setters.
		/// </summary>
		public string IsEnforceMaxLength()
		{
			string retval = invoice.IsEnforceMaxLength();
			return retval;
		}

		/// <summary>
		/// Sets the member directly on Invoice. SetItemSalesTaxListId further down sets it through
		/// SalesTransaction, and the constructor primes both.
		/// </summary>
		public void SetInvoiceItemSalesTaxListId(string value)
		{
			try
			{
				invoice.SetItemSalesTaxListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetInvoiceShipMethodFullName()
		{
			string retval = invoice.GetShipMethodFullName();
			return retval;
		}


		public string GetBillAddress()
		{
			string retval = invoice.GetBillAddress();
			return retval;
		}

		/// <summary>
		/// Goes through SalesTransaction. FindInvoiceFieldIndex is the direct Invoice call of the
		/// same name.
		/// </summary>
		public void FindFieldIndex(string value)
		{
			try
			{
				((SalesTransaction)invoice).FindFieldIndex(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string ParseConnectionString()
		{
			string retval = invoice.ParseConnectionString();
			return retval;
		}

		/// <summary>
		/// This is the SalesTransaction version. SetInvoiceCustomerFullName calls the Invoice one.
		/// </summary>
		public void SetCustomerFullName(string value)
		{
			try
			{
				((SalesTransaction)invoice).SetCustomerFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetCustomerMessageFullName()
		{
			string retval = invoice.GetCustomerMessageFullName();
			return retval;
		}

		public void HasXPathResult(string value)
		{
			try
			{
				invoice.HasXPathResult(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetCustomerMessageListId()
		{
			string retval = invoice.GetCustomerMessageListId();
			return retval;
		}

		public void IsCurrentVersionNewer(string value)
		{
			try
			{
				invoice.IsCurrentVersionNewer(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string HasQboeCredentials()
		{
			string retval = invoice.HasQboeCredentials();
			return retval;
		}

		public void SetCustomerListId(string value)
		{
			try
			{
				invoice.SetCustomerListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetMessageSetId()
		{
			string retval = invoice.GetMessageSetId();
			return retval;
		}

		public void SetDueDate(string value)
		{
			try
			{
				invoice.SetDueDate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Returns an int from Invoice's own GetQbxmlVersion, whereas GetQbxmlVersion further down
		/// returns a string from QbConnection's member of that name. Because the return types
		/// differ, these are two separate members, with Invoice's hiding the other. W forwards
		/// here.
		/// </summary>
		public int GetInvoiceQbxmlVersion()
		{
			int retval = invoice.GetQbxmlVersion();
			return retval;
		}

		/// <summary>
		/// Takes an int where most setters take strings. The constructor primes it with 0, and G
		/// forwards here.
		/// </summary>
		public void SetFinanceCharge(int value)
		{
			try
			{
				invoice.SetFinanceCharge(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Reads the bool declared on TransactionBase. GetInvoiceIncludeLinkedTxns returns
		/// Invoice's string member of the same name, so these are distinct members with different
		/// types.
		/// </summary>
		public bool GetIncludeLinkedTxns()
		{
			bool retval = ((TransactionBase)invoice).GetIncludeLinkedTxns();
			return retval;
		}

		/// <summary>
		/// Sets the flag directly on Invoice, not through TransactionBase, so it may not be the
		/// member that GetIncludeLinkedTxns reads.
		/// </summary>
		public void SetIncludeLinkedTxns(bool value)
		{
			try
			{
				invoice.SetIncludeLinkedTxns(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public bool IsQbpos()
		{
			bool retval = invoice.IsQbpos();
			return retval;
		}


		public bool GetIsPending()
		{
			bool retval = invoice.GetIsPending();
			return retval;
		}

		public void EnsureConnectionStringLoaded(bool value)
		{
			try
			{
				invoice.EnsureConnectionStringLoaded(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public bool GetIsToBePrinted()
		{
			bool retval = invoice.GetIsToBePrinted();
			return retval;
		}

		public void SetIsToBePrinted(bool value)
		{
			try
			{
				invoice.SetIsToBePrinted(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Line items are addressed by zero-based position in the list that GetLineItems() returns,
		/// so index must lie between 0 and GetLineItemCount() - 1. This method and the other list
		/// operations have no try block, so failures from the list are not wrapped.
		/// </summary>
		public void RemoveLineItem(int index)
		{
			invoice.GetLineItems().RemoveAt(index);
		}


		/// <summary>
		/// After this, GetLineItemCount returns 0 and no index-based line accessor has a valid
		/// index until AddLineItem runs again.
		/// </summary>
		public void ClearLineItems()
		{
			invoice.GetLineItems().Clear();
		}

		/// <summary>
		/// Appends one blank InvoiceLine. With 2 lines present, the new one is index 2 and
		/// GetLineItemCount returns 3. Each per-line setter indexes into the existing list, so a
		/// line must be added this way before its fields can be set.
		/// </summary>
		public void AddLineItem()
		{
			invoice.GetLineItems().Add(new InvoiceLine());
		}

		public int GetLineItemCount()
		{
			int retval = invoice.GetLineItems().Count;
			return retval;
		}

		/// <summary>
		/// Per-line getters fetch the list again on each call, take the element at index and cast
		/// it to InvoiceLine. Lines added by AddLineItem are InvoiceLine instances, so they pass
		/// the cast.
		/// </summary>
		public string GetLineItemChildValue(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).ParentOrDefault();
			return retval;
		}

		/// <summary>
		/// The same wrapping as the header setters applies. Only an SdkException is converted; an
		/// out-of-range index or a failed cast surfaces as its own exception type.
		/// </summary>
		public void SetLineItemChildValue(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).FindChildValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemCachedValue(int index)
		{
			// Double cast: the element is taken as InvoiceLine and then viewed as ValueField, so
			// the GetValueOrBuild that ValueField declares is the one called.
			// GetLineItemSalesTaxCodeListId calls the same name on InvoiceLine without the second
			// cast. ww forwards here.
			string retval = ((ValueField)(InvoiceLine)invoice.GetLineItems()[index]).GetValueOrBuild();
			return retval;
		}

		public void SetLineItemCachedValue(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetCachedValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemName(int index)
		{
			// Getters in this form view the InvoiceLine as ItemLine3, so they call the member
			// ItemLine3 declares. The matching setter calls on InvoiceLine, so a getter and its
			// setter can resolve against different types.
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).GetItemName();
			return retval;
		}

		public void SetLineItemName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetItemName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemExcludeMode(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).IsReady();
			return retval;
		}

		public void SetLineItemExcludeMode(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetExcludeMode(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemDescription(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).IsLocked();
			return retval;
		}

		public void SetLineItemDescription(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetDescription(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemQuantity(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).GetRequirement();
			return retval;
		}

		/// <summary>
		/// This setter also goes through ItemLine3, as do the unit of measure, sales tax code list
		/// id, item override name and item group name setters. SetLineItemInvoiceQuantity reaches
		/// SetQuantity on InvoiceLine instead.
		/// </summary>
		public void SetLineItemQuantity(int index, string value)
		{
			try
			{
				((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).SetQuantity(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemUnitOfMeasure(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).ParentHasEntry();
			return retval;
		}

		public void SetLineItemUnitOfMeasure(int index, string value)
		{
			try
			{
				((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).SetUnitOfMeasure(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemRate(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetItemName();
			return retval;
		}

		public void SetLineItemRate(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetRate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemRatePercent(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).IsReady();
			return retval;
		}

		public void SetLineItemRatePercent(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetRatePercent(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Write-only: the class has no getter for a line's price level list id or price level
		/// name.
		/// </summary>
		public void SetLineItemPriceLevelListId(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetPriceLevelListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public void SetLineItemPriceLevelName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetPriceLevelName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemClassName(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).GetFlags();
			return retval;
		}

		public void SetLineItemClassName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetClassName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemClassListId(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).GetClassListId();
			return retval;
		}

		public void SetLineItemClassListId(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetClassListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemAltVersion(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).IsFlagged();
			return retval;
		}

		public void SetLineItemAltVersion(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetAltVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemServiceItemGroupName(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).IsLocked();
			return retval;
		}

		/// <summary>
		/// Sets the item group name on InvoiceLine. SetLineItemItemGroupName sets the same name
		/// through ItemLine3.
		/// </summary>
		public void SetLineItemServiceItemGroupName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemSalesTaxCodeName(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).ParentHasQuery();
			return retval;
		}

		public void SetLineItemSalesTaxCodeName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetSalesTaxCodeName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemSalesTaxCodeListId(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetValueOrBuild();
			return retval;
		}

		public void SetLineItemSalesTaxCodeListId(int index, string value)
		{
			try
			{
				((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).SetSalesTaxCodeListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemOverrideItemAccountName(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).ParentHasUpdate();
			return retval;
		}

		public void SetLineItemOverrideItemAccountName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetOverrideItemAccountName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemItemOverrideName(int index)
		{
			string retval = ((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).GetParent();
			return retval;
		}

		/// <summary>
		/// Sets the override name through ItemLine3. SetLineItemOverrideName sets it on
		/// InvoiceLine.
		/// </summary>
		public void SetLineItemItemOverrideName(int index, string value)
		{
			try
			{
				((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemServiceMinVersion(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetRequirement();
			return retval;
		}

		public void SetLineItemServiceMinVersion(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetMinVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemOverrideName(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).ParentHasEntry();
			return retval;
		}

		public void SetLineItemOverrideName(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemItemGroupName(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetFieldName();
			return retval;
		}

		/// <summary>
		/// Calls through ItemLine3, which is the only difference from
		/// SetLineItemServiceItemGroupName. wV and wn read this line's group name and list id.
		/// </summary>
		public void SetLineItemItemGroupName(int index, string value)
		{
			try
			{
				((ItemLine3)(InvoiceLine)invoice.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemItemGroupListId(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetItemGroupListId();
			return retval;
		}

		public void SetLineItemItemGroupListId(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetItemGroupListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemInvoiceSalesTaxCodeListId(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).GetParent();
			return retval;
		}

		/// <summary>
		/// SetSalesTaxCodeListId on InvoiceLine. SetLineItemSalesTaxCodeListId reaches it through
		/// ItemLine3.
		/// </summary>
		public void SetLineItemInvoiceSalesTaxCodeListId(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetSalesTaxCodeListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetLineItemInvoiceQuantity(int index)
		{
			string retval = ((InvoiceLine)invoice.GetLineItems()[index]).ParentHasQuery();
			return retval;
		}

		public void SetLineItemInvoiceQuantity(int index, string value)
		{
			try
			{
				((InvoiceLine)invoice.GetLineItems()[index]).SetQuantity(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Linked transactions come from the collection that IsInternationalCountry() returns,
		/// fetched again on every call. The class can only count and read them; it cannot add or
		/// remove them. AC forwards here.
		/// </summary>
		public int GetLinkedTxnCount()
		{
			int retval = invoice.IsInternationalCountry().Count;
			return retval;
		}

		/// <summary>
		/// Index must lie between 0 and GetLinkedTxnCount() - 1. Each element is cast to LinkedTxn
		/// before it is read, and no linked-transaction getter wraps exceptions.
		/// </summary>
		public string GetLinkedTxnAmount(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).GetAmount();
			return retval;
		}

		public string GetLinkedTxnReady(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).IsReady();
			return retval;
		}

		public string GetLinkedTxnFlagged(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).IsFlagged();
			return retval;
		}

		public string GetLinkedTxnParent(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).ParentOrDefault();
			return retval;
		}

		public string GetLinkedTxnRequirement(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).GetRequirement();
			return retval;
		}

		public string GetLinkedTxnFlags(int Index)
		{
			string retval = ((LinkedTxn)invoice.IsInternationalCountry()[Index]).GetFlags();
			return retval;
		}

		public string ModRequestCloseTag()
		{
			string retval = invoice.ModRequestCloseTag();
			return retval;
		}

		/// <summary>
		/// Invoice's own SetXPath. SetXPath further down goes through SalesTransaction.
		/// </summary>
		public void SetInvoiceXPath(string value)
		{
			try
			{
				invoice.SetXPath(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetMemo()
		{
			string retval = invoice.GetMemo();
			return retval;
		}

		public void LoadCertificateFile(string value)
		{
			try
			{
				invoice.LoadCertificateFile(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetIncludeLineItems()
		{
			string retval = invoice.GetIncludeLineItems();
			return retval;
		}

		public void SetPoNumber(string value)
		{
			try
			{
				invoice.SetPoNumber(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetConnectionString()
		{
			string retval = invoice.GetConnectionString();
			return retval;
		}

		public void SetConnectionString(string value)
		{
			try
			{
				invoice.SetConnectionString(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// This is the QbRequestBase version. GetInvoiceOutgoingRequest reads Invoice's own member,
		/// and AM and Ad forward to these two respectively.
		/// </summary>
		public string GetOutgoingRequest()
		{
			string retval = ((QbRequestBase)invoice).GetOutgoingRequest();
			return retval;
		}


		public string GetResponseXml()
		{
			string retval = invoice.GetResponseXml();
			return retval;
		}

		/// <summary>
		/// Hands a response string to the invoice for processing. An SdkException it raises comes
		/// back as InteropException.
		/// </summary>
		public void ProcessResponse(string value)
		{
			try
			{
				invoice.ProcessResponse(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Returns QbConnection's string version. AH forwards here, while W returns the int from
		/// GetInvoiceQbxmlVersion.
		/// </summary>
		public string GetQbxmlVersion()
		{
			string retval = ((QbConnection)invoice).GetQbxmlVersion();
			return retval;
		}

		public void SetQbxmlVersion(string value)
		{
			try
			{
				invoice.SetQbxmlVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string BuildAcctSyncExport()
		{
			string retval = invoice.BuildAcctSyncExport();
			return retval;
		}


		public string GetInvoiceIncludeLinkedTxns()
		{
			string retval = invoice.GetIncludeLinkedTxns();
			return retval;
		}

		/// <summary>
		/// Calls through SalesTransaction. BuildInvoiceGetRequest is the direct Invoice call.
		/// </summary>
		public void BuildGetRequest(string value)
		{
			try
			{
				((SalesTransaction)invoice).BuildGetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetElementName()
		{
			string retval = invoice.GetElementName();
			return retval;
		}

		public void SetSalesRepFullName(string value)
		{
			try
			{
				invoice.SetSalesRepFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetSalesRepListId()
		{
			string retval = invoice.GetSalesRepListId();
			return retval;
		}

		public void SetSalesRepListId(string value)
		{
			try
			{
				invoice.SetSalesRepListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string BuildIncludeRetElements()
		{
			string retval = invoice.BuildIncludeRetElements();
			return retval;
		}


		public string GetShipDate()
		{
			string retval = invoice.GetShipDate();
			return retval;
		}

		/// <summary>
		/// Returns nothing to its caller despite its name; it only makes the call on the invoice
		/// with the given string.
		/// </summary>
		public void GetCustomField(string value)
		{
			try
			{
				invoice.GetCustomField(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Reads through SalesTransaction. GetInvoiceShipMethodFullName reads Invoice's own member.
		/// </summary>
		public string GetShipMethodFullName()
		{
			string retval = ((SalesTransaction)invoice).GetShipMethodFullName();
			return retval;
		}

		public void SetShipMethodFullName(string value)
		{
			try
			{
				invoice.SetShipMethodFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetShipMethodListId()
		{
			string retval = ((SalesTransaction)invoice).GetShipMethodListId();
			return retval;
		}

		public void SetShipMethodListId(string value)
		{
			try
			{
				invoice.SetShipMethodListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string RejectWebExport()
		{
			string retval = invoice.RejectWebExport();
			return retval;
		}

		public void SetShipAddress(string value)
		{
			try
			{
				invoice.SetShipAddress(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetInvoiceOutgoingRequest()
		{
			string retval = invoice.GetOutgoingRequest();
			return retval;
		}


		public string GetItemSalesTaxFullName()
		{
			string retval = invoice.GetItemSalesTaxFullName();
			return retval;
		}

		public void SetItemSalesTaxFullName(string value)
		{
			try
			{
				invoice.SetItemSalesTaxFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetItemSalesTaxListId()
		{
			string retval = invoice.GetItemSalesTaxListId();
			return retval;
		}

		/// <summary>
		/// SalesTransaction version of the setter. SetInvoiceItemSalesTaxListId is the direct
		/// Invoice call.
		/// </summary>
		public void SetItemSalesTaxListId(string value)
		{
			try
			{
				((SalesTransaction)invoice).SetItemSalesTaxListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string AddInvoiceRequestOpenTag()
		{
			string retval = invoice.AddRequestOpenTag();
			return retval;
		}

		public void SetInvoiceCustomerFullName(string value)
		{
			try
			{
				invoice.SetCustomerFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string IsDebugTrace()
		{
			string retval = invoice.IsDebugTrace();
			return retval;
		}

		public void BuildInvoiceGetRequest(string value)
		{
			try
			{
				invoice.BuildGetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetMessageFooter()
		{
			string retval = invoice.GetMessageFooter();
			return retval;
		}

		/// <summary>
		/// Calls Invoice's own GetRequest. GetRequest further down goes through QbRequestBase.
		/// </summary>
		public void GetInvoiceRequest(string value)
		{
			try
			{
				invoice.GetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetTermsListId()
		{
			string retval = invoice.GetTermsListId();
			return retval;
		}

		public void FindInvoiceFieldIndex(string value)
		{
			try
			{
				invoice.FindFieldIndex(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetRequestMessage()
		{
			string retval = invoice.GetRequestMessage();
			return retval;
		}

		public void SetXPath(string value)
		{
			try
			{
				((SalesTransaction)invoice).SetXPath(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Takes no arguments: it acts on the invoice as previously configured through this
		/// wrapper's setters and line-item methods. QueryRequest and ModifyRequest work the same
		/// way.
		/// </summary>
		public void AddRequest()
		{
			try
			{
				invoice.AddRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Casts the invoice to IConnectorConfig and returns the result of Config for the given
		/// string. An SdkException is wrapped as in the setters, and bw forwards here.
		/// </summary>
		public string Execute(string sql)
		{
			try
			{
				return ((IConnectorConfig)invoice).Config(sql);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public void QueryRequest()
		{
			try
			{
				invoice.QueryRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public void GetRequest(string value)
		{
			try
			{
				((QbRequestBase)invoice).GetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Takes a name and a value, while GetCustomField takes a single string and returns
		/// nothing.
		/// </summary>
		public void SetCustomField(string property, string value)
		{
			try
			{
				invoice.SetCustomField(property, value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public void ModifyRequest()
		{
			try
			{
				invoice.ModifyRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Forwards the callback to the record buffer when one was given; otherwise the call is
		/// dropped, so nothing is reported. The forwarders are virtual, so a subclass can intercept
		/// them.
		/// </summary>
		public virtual void ReportError(int ErrorCode, string ErrorMessage)
		{
			if(recordBuffer != null)
			{
				recordBuffer.ReportError(ErrorCode, ErrorMessage);
			}
		}

		/// <summary>
		/// Cancel is an array, so a flag the buffer writes into it is visible to whoever passed it.
		/// With no buffer, the array is left unchanged.
		/// </summary>
		public virtual void WriteBlobFile(byte[] Response, string Status, string ContentType, string ContentTypeMimeType, bool[] Cancel)
		{
			if(recordBuffer != null)
			{
				recordBuffer.WriteBlobFile(Response, Status, ContentType, ContentTypeMimeType, Cancel);
			}
		}

		public virtual void SetFileName(string Message)
		{
			if(recordBuffer != null)
			{
				recordBuffer.SetFileName(Message);
			}
		}

		public virtual void OnWarning(string Message)
		{
			if(recordBuffer != null)
			{
				recordBuffer.OnWarning(Message);
			}
		}

		public virtual void OnProgress(int PageNumber, string recordsFound)
		{
			if(recordBuffer != null)
			{
				recordBuffer.OnProgress(PageNumber, recordsFound);
			}
		}

		/// <summary>
		/// Each short-named member below forwards to one named member above and adds no behaviour,
		/// so it throws whatever that member throws.
		/// </summary>
		public string bw(string v) { return Execute(v); }
		public int Ak() { return GetLineItemCount(); }
		public string wf(int i) { return GetLineItemChildValue(i); }
		public int AC() { return GetLinkedTxnCount(); }
		public string Al() { return BuildAcctSyncExport(); }
		public string ww(int i) { return GetLineItemCachedValue(i); }
		public string AH() { return GetQbxmlVersion(); }
		public string AM() { return GetOutgoingRequest(); }
		public string Ad() { return GetInvoiceOutgoingRequest(); }
		public string Ap() { return BuildIncludeRetElements(); }
		public void Aq() { AddLineItem(); }
		public void G(int i) { SetFinanceCharge(i); }
		public int W() { return GetInvoiceQbxmlVersion(); }
		public string wV(int i) { return GetLineItemItemGroupName(i); }
		/// <summary>
		/// An overload of wf by arity: wf(i) reads the line's child value, while wf(i, v) sets its
		/// alt version.
		/// </summary>
		public void wf(int i, string v) { SetLineItemAltVersion(i, v); }
		public string wn(int i) { return GetLineItemItemGroupListId(i); }
		/// <summary>
		/// Unlike the other setters, this one is not wrapped: an SdkException from
		/// TransactionBase's SetIncludeLineItems reaches the caller unchanged.
		/// </summary>
		public void SetIncludeLineItems(bool value) { ((TransactionBase)invoice).SetIncludeLineItems(value); }
	}

}
