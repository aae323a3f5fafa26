/*
 * Wraps one Estimate object behind by-name methods, in the same way the invoice wrapper does. The
 * constructor creates the estimate with the wrapper itself as both arguments and primes a fixed
 * list of properties. Callers then set header fields, append ItemLine entries and fill them by
 * index, run add, query or modify requests, and read results and linked transactions back. Setters
 * and request calls rethrow SdkException as InteropException; getters and list operations do not.
 * Callbacks go on to an optional IRecordStore, and Dispose releases the estimate.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace QuickBooksRequests
{
	/// <summary>
	/// Because it is an EstimateContext that also implements IWarningSink and IBlobWriter, it can
	/// fill both constructor arguments of Estimate. Each instance owns at most one estimate.
	/// </summary>
	internal class ItemRecordWrapper : EstimateContext, IWarningSink, IBlobWriter, IDisposable
	{

		/// <summary>
		/// Builds a wrapper without a record store, so every callback forwarder at the end of the
		/// class does nothing.
		/// </summary>
		public ItemRecordWrapper() : this(null)
		{
		}

		/// <summary>
		/// The wrapped estimate. It is null if construction failed and after Dispose, and every
		/// member except Dispose and the forwarders dereferences it.
		/// </summary>
		private Estimate estimate = null;

		/// <summary>
		/// Optional receiver for callbacks. It may be null, and each forwarder checks it.
		/// </summary>
		private IRecordStore recordStore = null;

		public ItemRecordWrapper(IRecordStore store)
		{
			// The store is stored first, so any callback raised while the estimate is built or
			// primed already finds it.
			recordStore = store;
			// One try block covers creation and priming. An SdkException stops the remaining calls
			// and is swallowed. If Estimate's constructor throws, estimate stays null and later
			// members fail with NullReferenceException.
			try
			{
				estimate = new Estimate(this, this);
				estimate.FindFieldIndex("");
				estimate.SetCustomerListId("");
				estimate.SetCustomerMessageListId("");
				estimate.SetCustomerMessageFullName("");
				estimate.ImportAcctSync("");
				estimate.SetDueDate("");
				// This is the only priming call that sets a flag to true. The other calls pass
				// empty strings or 0.
				estimate.SetIsActive(true);
				estimate.HasXPathResult("");
				estimate.SetPONumber("");
				estimate.SetConnectionString("");
				estimate.SetRequestMode(0);
				estimate.IsCurrentVersionNewer("");
				estimate.SetSalesRepListId("");
				estimate.SetSalesRepFullName("");
				estimate.SetXPath("");
				estimate.GetRequest("");
				estimate.SetTermsListId("");
				estimate.SetTermsFullName("");
				estimate.SetTransactionDate("");
			}
			catch (SdkException)
			{
			}
		}


		/// <summary>
		/// Can be called more than once, because the null check turns later calls into no-ops.
		/// After it runs, any other member throws NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			if (estimate != null)
			{
				estimate.Dispose();
				estimate = null;
			}
		}


		/// <summary>
		/// This is the getter pattern: there is no try block, so an SdkException reaches the caller
		/// unwrapped.
		/// </summary>
		public string GetTotalAmount()
		{
			string retval = estimate.GetTotalAmount();
			return retval;
		}


		public string GetIncludeLineItems()
		{
			string retval = estimate.GetIncludeLineItems();
			return retval;
		}

		/// <summary>
		/// This is the setter pattern: only an SdkException is wrapped in InteropException, and
		/// other exceptions pass through unchanged.
		/// </summary>
		public void FindFieldIndex(string value)
		{
			try
			{
				estimate.FindFieldIndex(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetCustomerListId()
		{
			string retval = estimate.GetCustomerListId();
			return retval;
		}

		public void SetCustomerListId(string value)
		{
			try
			{
				estimate.SetCustomerListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetConnectionMode()
		{
			string retval = estimate.GetConnectionMode();
			return retval;
		}

		public void SetCustomerMessageListId(string value)
		{
			try
			{
				estimate.SetCustomerMessageListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetExpenseLines()
		{
			string retval = estimate.GetExpenseLines();
			return retval;
		}

		public void SetCustomerMessageFullName(string value)
		{
			try
			{
				estimate.SetCustomerMessageFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string IsEnforceMaxLength()
		{
			string retval = estimate.IsEnforceMaxLength();
			return retval;
		}

		public void ImportAcctSync(string value)
		{
			try
			{
				estimate.ImportAcctSync(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string IsDebugTrace()
		{
			string retval = estimate.IsDebugTrace();
			return retval;
		}

		public void SetDueDate(string value)
		{
			try
			{
				estimate.SetDueDate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public bool IsActive()
		{
			bool retval = estimate.IsActive();
			return retval;
		}

		public void SetIsActive(bool value)
		{
			try
			{
				estimate.SetIsActive(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// The index is zero-based into the list from GetLineItems() and must lie between 0 and
		/// GetLineItemCount() - 1. List operations are not wrapped.
		/// </summary>
		public void RemoveLineItem(int index)
		{
			estimate.GetLineItems().RemoveAt(index);
		}

		/// <summary>
		/// After clearing, GetLineItemCount returns 0 and no per-line accessor has a valid index
		/// until AddLineItem runs.
		/// </summary>
		public void ClearLineItems()
		{
			estimate.GetLineItems().Clear();
		}

		/// <summary>
		/// Appends one blank ItemLine. With 3 lines present, the new one is index 3 and the count
		/// becomes 4. Lines must exist before the per-line setters can reach them. M forwards here.
		/// </summary>
		public void AddLineItem()
		{
			estimate.GetLineItems().Add(new ItemLine());
		}

		public int GetLineItemCount()
		{
			int retval = estimate.GetLineItems().Count;
			return retval;
		}

		/// <summary>
		/// Per-line getters fetch the list on each call and cast the element to ItemLine. Lines
		/// added by AddLineItem pass this cast.
		/// </summary>
		public string GetLineItemChildValue(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).ParentOrDefault();
			return retval;
		}

		/// <summary>
		/// Per-line setters wrap only SdkException. A bad index or a failed cast surfaces as its
		/// own exception type.
		/// </summary>
		public void SetLineItemChildValue(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).FindChildValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemCachedValue(int index)
		{
			// The element is viewed as ItemLine and then as ValueField, so ValueField's
			// GetValueOrBuild is called. GetLineItemSalesTaxCodeListId calls the same name on
			// ItemLine. c forwards here.
			string retval = ((ValueField)(ItemLine)estimate.GetLineItems()[index]).GetValueOrBuild();
			return retval;
		}

		public void SetLineItemCachedValue(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetCachedValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemName(int index)
		{
			// Getters in this form go through ItemLine3 while their setters call ItemLine, so a
			// getter and its setter can resolve against different types.
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).GetItemName();
			return retval;
		}

		public void SetLineItemName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetItemName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemExcludeMode(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).IsReady();
			return retval;
		}

		public void SetLineItemExcludeMode(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetExcludeMode(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemDescription(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).IsLocked();
			return retval;
		}

		public void SetLineItemDescription(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetDescription(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemQuantity(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).GetRequirement();
			return retval;
		}

		public void SetLineItemQuantity(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetQuantity(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemUnitOfMeasure(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).ParentHasEntry();
			return retval;
		}

		/// <summary>
		/// Like the quantity setter in this class, this one does not stay on ItemLine: it reaches
		/// the member through ItemLine3, as do the sales tax code list id, item override name and
		/// item group name setters.
		/// </summary>
		public void SetLineItemUnitOfMeasure(int index, string value)
		{
			try
			{
				((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).SetUnitOfMeasure(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemRate(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetItemName();
			return retval;
		}

		public void SetLineItemRate(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetRate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemRatePercent(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).IsReady();
			return retval;
		}

		public void SetLineItemRatePercent(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetRatePercent(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemClassName(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).GetFlags();
			return retval;
		}

		public void SetLineItemClassName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetClassName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemClassListId(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).GetClassListId();
			return retval;
		}

		public void SetLineItemClassListId(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetClassListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemAltVersion(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).IsFlagged();
			return retval;
		}

		public void SetLineItemAltVersion(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetAltVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemServiceItemGroupName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).IsLocked();
			return retval;
		}

		public void SetLineItemServiceItemGroupName(int index, string value)
		{
			// Casts through ServiceLine before calling SetItemGroupName, so the member ServiceLine
			// declares is the one run. SetLineItemItemGroupName and SetLineItemGroupName reach the
			// same name through ItemLine3 and ItemLine.
			try
			{
				((ServiceLine)(ItemLine)estimate.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemSalesTaxCodeName(int index)
		{
			string retval = ((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).ParentHasQuery();
			return retval;
		}

		public void SetLineItemSalesTaxCodeName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetSalesTaxCodeName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemSalesTaxCodeListId(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetValueOrBuild();
			return retval;
		}

		public void SetLineItemSalesTaxCodeListId(int index, string value)
		{
			try
			{
				((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).SetSalesTaxCodeListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemOverrideItemAccountName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).ParentHasUpdate();
			return retval;
		}

		public void SetLineItemOverrideItemAccountName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetOverrideItemAccountName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemItemOverrideName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetParent();
			return retval;
		}

		public void SetLineItemItemOverrideName(int index, string value)
		{
			try
			{
				((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemServiceMinVersion(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetRequirement();
			return retval;
		}

		public void SetLineItemServiceMinVersion(int index, string value)
		{
			// Also goes through ServiceLine. SetLineItemMinVersion calls SetMinVersion on ItemLine
			// directly.
			try
			{
				((ServiceLine)(ItemLine)estimate.GetLineItems()[index]).SetMinVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemOverrideName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).ParentHasEntry();
			return retval;
		}

		public void SetLineItemOverrideName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemItemGroupName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetFieldName();
			return retval;
		}

		public void SetLineItemItemGroupName(int index, string value)
		{
			try
			{
				((ItemLine3)(ItemLine)estimate.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemItemGroupListId(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetItemGroupListId();
			return retval;
		}

		public void SetLineItemItemGroupListId(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetItemGroupListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLineItemGroupName(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).GetClassListId();
			return retval;
		}

		/// <summary>
		/// This is the third route to SetItemGroupName, this time straight on ItemLine, alongside
		/// the ServiceLine and ItemLine3 setters above.
		/// </summary>
		public void SetLineItemGroupName(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Reads the value by calling MarkReady on the line, unlike the other getters here.
		/// </summary>
		public string GetLineItemMinVersion(int index)
		{
			string retval = ((ItemLine)estimate.GetLineItems()[index]).MarkReady();
			return retval;
		}

		public void SetLineItemMinVersion(int index, string value)
		{
			try
			{
				((ItemLine)estimate.GetLineItems()[index]).SetMinVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Linked transactions come from GetLinkedTxns(), fetched on every call. The class only
		/// counts and reads them. ye forwards here.
		/// </summary>
		public int GetLinkedTxnCount()
		{
			int retval = estimate.GetLinkedTxns().Count;
			return retval;
		}


		/// <summary>
		/// Index must lie between 0 and GetLinkedTxnCount() - 1. Each element is cast to LinkedTxn,
		/// and exceptions are not wrapped.
		/// </summary>
		public string GetLinkedTxnAmount(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).GetAmount();
			return retval;
		}


		public string GetLinkedTxnReady(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).IsReady();
			return retval;
		}


		public string GetLinkedTxnFlagged(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).IsFlagged();
			return retval;
		}


		public string GetLinkedTxnParent(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).ParentOrDefault();
			return retval;
		}


		public string GetLinkedTxnRequirement(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).GetRequirement();
			return retval;
		}


		public string GetLinkedTxnFlags(int Index)
		{
			string retval = ((LinkedTxn)estimate.GetLinkedTxns()[Index]).GetFlags();
			return retval;
		}


		/// <summary>
		/// Reads Estimate's own GetQbxmlVersion. GetQbxmlVersion further down reads QbConnection's
		/// member of that name; yT forwards to that one.
		/// </summary>
		public string GetEstimateQbxmlVersion()
		{
			string retval = estimate.GetQbxmlVersion();
			return retval;
		}


		public void HasXPathResult(string value)
		{
			try
			{
				estimate.HasXPathResult(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetPONumber()
		{
			string retval = estimate.GetPONumber();
			return retval;
		}


		public void SetPONumber(string value)
		{
			try
			{
				estimate.SetPONumber(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Reads through QbConnection. GetEstimateConnectionString reads Estimate's own member, and
		/// yV forwards to it.
		/// </summary>
		public string GetConnectionString()
		{
			string retval = ((QbConnection)estimate).GetConnectionString();
			return retval;
		}


		public void SetConnectionString(string value)
		{
			try
			{
				estimate.SetConnectionString(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetOutgoingRequest()
		{
			string retval = estimate.GetOutgoingRequest();
			return retval;
		}


		public string GetResponseXml()
		{
			string retval = estimate.GetResponseXml();
			return retval;
		}


		/// <summary>
		/// Hands a response string to the estimate. An SdkException is rethrown as
		/// InteropException.
		/// </summary>
		public void ProcessResponse(string value)
		{
			try
			{
				estimate.ProcessResponse(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetQbxmlVersion()
		{
			string retval = ((QbConnection)estimate).GetQbxmlVersion();
			return retval;
		}


		public void SetQbxmlVersion(string value)
		{
			try
			{
				estimate.SetQbxmlVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetEstimateConnectionString()
		{
			string retval = estimate.GetConnectionString();
			return retval;
		}


		public string ModRequestCloseTag()
		{
			string retval = estimate.ModRequestCloseTag();
			return retval;
		}


		public void IsCurrentVersionNewer(string value)
		{
			try
			{
				estimate.IsCurrentVersionNewer(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetSalesRepListId()
		{
			string retval = estimate.GetSalesRepListId();
			return retval;
		}


		public void SetSalesRepListId(string value)
		{
			try
			{
				estimate.SetSalesRepListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string BuildAcctSyncExport()
		{
			string retval = estimate.BuildAcctSyncExport();
			return retval;
		}


		public void SetSalesRepFullName(string value)
		{
			try
			{
				estimate.SetSalesRepFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetSalesTaxTotal()
		{
			string retval = estimate.GetSalesTaxTotal();
			return retval;
		}


		public string GetMessageSetId()
		{
			string retval = estimate.GetMessageSetId();
			return retval;
		}


		public string GetTaxItemListId()
		{
			string retval = estimate.GetTaxItemListId();
			return retval;
		}


		public void SetXPath(string value)
		{
			try
			{
				estimate.SetXPath(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Returns a string here, taken directly from the estimate.
		/// </summary>
		public string IsQbpos()
		{
			string retval = estimate.IsQbpos();
			return retval;
		}


		/// <summary>
		/// Calls Estimate's own GetRequest. GetRequest further down goes through QbRequestBase.
		/// </summary>
		public void GetEstimateRequest(string value)
		{
			try
			{
				estimate.GetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetTermsListId()
		{
			string retval = estimate.GetTermsListId();
			return retval;
		}


		public void SetTermsListId(string value)
		{
			try
			{
				estimate.SetTermsListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string GetTermsFullName()
		{
			string retval = estimate.GetTermsFullName();
			return retval;
		}


		public void SetTermsFullName(string value)
		{
			try
			{
				estimate.SetTermsFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		public string HasQboeCredentials()
		{
			string retval = estimate.HasQboeCredentials();
			return retval;
		}


		public void SetTransactionDate(string value)
		{
			try
			{
				estimate.SetTransactionDate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Takes no arguments: it acts on the estimate as configured through the setters and
		/// line-item methods. QueryRequest and ModifyRequest work the same way.
		/// </summary>
		public void AddRequest()
		{
			try
			{
				estimate.AddRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Casts the estimate to IConnectorConfig and returns Config's result for the string. An
		/// SdkException is wrapped, and Qf forwards here.
		/// </summary>
		public string Execute(string sql)
		{
			try
			{
				return ((IConnectorConfig)estimate).Config(sql);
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
				estimate.QueryRequest();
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
				((QbRequestBase)estimate).GetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Takes a field name and a value. The class has no matching getter for custom fields.
		/// </summary>
		public void SetCustomField(string property, string value)
		{
			try
			{
				estimate.SetCustomField(property, value);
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
				estimate.ModifyRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// Forwards to the record store when one was given, and drops the call otherwise. Being
		/// virtual, the forwarders can be overridden.
		/// </summary>
		public virtual void ReportError(int ErrorCode, string ErrorMessage)
		{
			if(recordStore != null)
			{
				recordStore.ReportError(ErrorCode, ErrorMessage);
			}
		}

		/// <summary>
		/// Cancel is passed as the same array, so any element the store sets is seen by the caller.
		/// Without a store, it stays as it was.
		/// </summary>
		public virtual void WriteBlobFile(byte[] Response, string Status, string ContentType, string ContentTypeMimeType, bool[] Cancel)
		{
			if(recordStore != null)
			{
				recordStore.WriteBlobFile(Response, Status, ContentType, ContentTypeMimeType, Cancel);
			}
		}

		public virtual void SetFileName(string Message)
		{
			if(recordStore != null)
			{
				recordStore.SetFileName(Message);
			}
		}

		public virtual void OnWarning(string Message)
		{
			if(recordStore != null)
			{
				recordStore.OnWarning(Message);
			}
		}

		public virtual void OnProgress(int PageNumber, string recordsFound)
		{
			if(recordStore != null)
			{
				recordStore.OnProgress(PageNumber, recordsFound);
			}
		}

		/// <summary>
		/// Each short-named member below forwards to one named member above with no added
		/// behaviour. Its exceptions are those of its target.
		/// </summary>
		public string Qf(string v) { return Execute(v); }
		public int K() { return GetLineItemCount(); }
		public string e(int i) { return GetLineItemChildValue(i); }
		public string c(int i) { return GetLineItemCachedValue(i); }
		public string yV() { return GetEstimateConnectionString(); }
		public int ye() { return GetLinkedTxnCount(); }
		public void M() { AddLineItem(); }
		public string RD(int i) { return GetLineItemItemGroupName(i); }
		public string Re(int i) { return GetLineItemItemGroupListId(i); }
		public string yG() { return GetOutgoingRequest(); }
		public string yT() { return GetQbxmlVersion(); }
		/// <summary>
		/// Forwards to GetResponseXml, which reads the estimate's stored response text without
		/// wrapping exceptions.
		/// </summary>
		public string yw() { return GetResponseXml(); }
	}

}
