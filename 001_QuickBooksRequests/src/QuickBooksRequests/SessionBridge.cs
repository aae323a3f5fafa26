/*
 * Adapts a PurchaseOrder to ISessionBridge. Scalar members forward to the order, Item members
 * index into its GetLineItems collection of PurchaseOrderLine entries, and read-only Page members
 * index into GetLinkedTxns, whose entries are LinkedTxn. Setters convert SdkException into
 * InteropException, while getters and item-list edits let exceptions pass unchanged. Several
 * members differ from a sibling only by a cast to ItemLine3, ValueField, TransactionBase or
 * QbRequestBase, which controls the member the call binds to. The bridge passes itself to the
 * order twice and relays callbacks to an optional IRecordIndex.
 */
using System;
namespace QuickBooksRequests
{
	internal class SessionBridge : ISessionBridge, IWarningSink, IBlobWriter, System.IDisposable
	{
		public SessionBridge() : this(null)
		{
		}
		private PurchaseOrder purchaseOrder = null;
		
		/// <summary>
		/// Optional callback receiver. It is null after the parameterless constructor, in which
		/// case each relayed callback is dropped.
		/// </summary>
		private IRecordIndex listener = null;
		
		public SessionBridge(IRecordIndex b)
		{
			listener = b;
			// Seeds the order through the same members the setters use, in this order. An
			// SdkException is swallowed, so construction succeeds. Steps after the failing one are
			// skipped and keep the order's own initial values, and if the PurchaseOrder
			// constructor throws, purchaseOrder stays null.
			try
			{
				purchaseOrder = new PurchaseOrder(this, this);
				purchaseOrder.LoadCertificateFile("");
				purchaseOrder.GetCustomField("");
				// Starts with linked transactions off and IsToBePrinted on. These are the same
				// values that SetLogging(false) and SetAutoSave(true) would give.
				purchaseOrder.SetIncludeLinkedTxns(false);
				purchaseOrder.SetIsToBePrinted(true);
				purchaseOrder.SetManuallyClosedState(0);
				
				purchaseOrder.ParseDataExt("");
				
				purchaseOrder.SetOther1("");
				purchaseOrder.SetOther2("");
				purchaseOrder.SetConnectionString("");
				// Request mode is set only here; no member of this class changes it afterwards.
				purchaseOrder.SetRequestMode(0);
				purchaseOrder.SetStatusText("");
				
				purchaseOrder.SetShipMethodFullName("");
				purchaseOrder.BuildGetRequest("");
				purchaseOrder.SetShippingAddress("");
				purchaseOrder.SetShipToFullName("");
				
				purchaseOrder.SetShipToListId("");
				purchaseOrder.SetTermsFullName("");
				purchaseOrder.SetTermsListId("");
				purchaseOrder.IsVersionAtLeast("");
				purchaseOrder.GetRequest("");
				purchaseOrder.SetVendorFullName("");
				purchaseOrder.SetVendorMessage("");
				purchaseOrder.SetVendorListId("");
			} // try
			catch (SdkException)
			{
			}
		}

		public void Dispose()
		{
			// Clearing the field makes a repeated Dispose a no-op. Any other member called after
			// Dispose dereferences null.
			if (purchaseOrder != null)
			{
				purchaseOrder.Dispose();
				purchaseOrder = null;
			}

		}

		public string GetHost()
		{
			// GetHost reads HasQboeCredentials, while SetHost writes LoadCertificateFile, so a
			// host that was set is not read back here.
			string result = purchaseOrder.HasQboeCredentials();
			return result;
		}

		public void SetHost(string value)
		{
			try
			{
				purchaseOrder.LoadCertificateFile(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetUser()
		{
			string result = purchaseOrder.IsInternationalCountry();
			return result;
		}

		public void SetUser(string value)
		{
			try
			{
			// Single-argument GetCustomField; SetPair uses the two-argument SetCustomField
			// instead.
			purchaseOrder.GetCustomField(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public bool IsConnected()
		{
			// The cast binds to the bool-returning GetIncludeLinkedTxns on TransactionBase.
			// GetHintText calls a string-returning member of the same name on PurchaseOrder. C#
			// cannot overload on return type alone, so these are distinct members, and dropping
			// the cast would change which one is called.
			bool result = ((TransactionBase)purchaseOrder).GetIncludeLinkedTxns();
			return result;
		}

		public void SetLogging(bool propertyValue)
		{
			try
			{
				// SetLogging writes the linked-transactions flag that IsConnected reads.
				purchaseOrder.SetIncludeLinkedTxns(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public bool IsEnabled()
		{
			// Read-only; no member of this class sets IsFullyReceived.
			bool result = purchaseOrder.GetIsFullyReceived();
			return result;
		}

		public bool IsLocked()
		{
			// IsLocked and SetAutoSave share IsToBePrinted, which the constructor sets to true.
			bool result = purchaseOrder.GetIsToBePrinted();
			return result;
		}

		public void SetAutoSave(bool propertyValue)
		{
			try
			{
				purchaseOrder.SetIsToBePrinted(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void RemoveItem(int index)
		{
			// Item-list edits have no try, so an out-of-range index or SDK failure reaches the
			// caller unwrapped.
			purchaseOrder. GetLineItems().RemoveAt(index);
		}

		public void ClearItems()
		{
			purchaseOrder. GetLineItems().Clear();
		}

		public void AddItem()
		{
			// Adds a blank PurchaseOrderLine, whose fields are then filled through the indexed
			// SetItem* members.
			purchaseOrder. GetLineItems().Add(new PurchaseOrderLine());
		}

		public int GetItemCount()
		{
			int result = purchaseOrder. GetLineItems().Count;
			return result;
		}

		public string GetItemTitle(int index)
		{
			// Indexed item members fetch the list again on every call and cast the entry. The
			// index is not checked here, and an entry of another type raises InvalidCastException.
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).ParentOrDefault();
			return result;
		}

		/// <summary>
		/// Title is read through ParentOrDefault but written through FindChildValue.
		/// </summary>
		public void SetItemTitle(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).FindChildValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemLabel(int index)
		{
			// The extra cast reaches GetValueOrBuild through the ValueField view of the line.
			// SetItemLabel writes SetCachedValue instead.
			string result = ((ValueField)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetValueOrBuild();
			return result;
		}

		public void SetItemLabel(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetCachedValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemValue(int index)
		{
			// Reads GetItemName through ItemLine3. GetItemKind calls GetItemName on
			// PurchaseOrderLine directly, so the two can differ only if ItemLine3 hides that
			// member.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetItemName();
			return result;
		}

		public void SetItemValue(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetItemName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemNote(int index)
		{
			// Note is read with ItemLine3.IsReady and written with ItemLine3.SetExcludeMode.
			// SetItemVersion calls SetExcludeMode on PurchaseOrderLine without that cast.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).IsReady();
			return result;
		}

		public void SetItemNote(int index, string value)
		{
			try
			{
				((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetExcludeMode(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemTag(int index)
		{
			// Calls IsLocked through ItemLine3, whereas GetItemDetail calls it on
			// PurchaseOrderLine.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).IsLocked();
			return result;
		}

		public void SetItemTag(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetDescription(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemCode(int index)
		{
			// Calls GetRequirement through ItemLine3, whereas GetItemHint calls it on
			// PurchaseOrderLine. SetItemCode writes SetQuantity.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetRequirement();
			return result;
		}

		public void SetItemCode(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetQuantity(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemPath(int index)
		{
			// Calls ParentHasEntry through ItemLine3, whereas GetItemAlias uses the
			// PurchaseOrderLine view.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).ParentHasEntry();
			return result;
		}

		/// <summary>
		/// Writes the unit of measure through the ItemLine3 view; GetItemPath does not read it
		/// back.
		/// </summary>
		public void SetItemPath(int index, string value)
		{
			try
			{
				((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetUnitOfMeasure(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemKind(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetItemName();
			return result;
		}

		/// <summary>
		/// GetItemKind reads the item name, while SetItemKind writes SetRate.
		/// </summary>
		public void SetItemKind(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetRate(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemOwner(int index)
		{
			// Owner is read as ItemLine3 flags and written as the line's class name.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetFlags();
			return result;
		}

		public void SetItemOwner(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetClassName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemRegion(int index)
		{
			// Reads the class list id through ItemLine3, while SetItemRegion writes it on
			// PurchaseOrderLine.
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetClassListId();
			return result;
		}

		public void SetItemRegion(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetClassListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemSource(int index)
		{
			string result = ((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).IsFlagged();
			return result;
		}

		public void SetItemSource(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetAltVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemTarget(int index)
		{
			// Target and Status are symmetric pairs over the line's customer name and customer
			// list id.
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetCustomerName();
			return result;
		}

		public void SetItemTarget(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetCustomerName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemStatus(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetCustomerListId();
			return result;
		}

		public void SetItemStatus(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetCustomerListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemDetail(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).IsLocked();
			return result;
		}

		/// <summary>
		/// Writes SetItemGroupName on PurchaseOrderLine; SetItemGroup makes the same call through
		/// ItemLine3.
		/// </summary>
		public void SetItemDetail(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemSummary(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).ParentHasUpdate();
			return result;
		}

		public void SetItemSummary(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetOverrideItemAccountName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemComment(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetParent();
			return result;
		}

		/// <summary>
		/// Writes SetOverrideName through ItemLine3, whereas SetItemAlias calls it on
		/// PurchaseOrderLine directly.
		/// </summary>
		public void SetItemComment(int index, string value)
		{
			try
			{
				((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemHint(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetRequirement();
			return result;
		}

		/// <summary>
		/// Writes SetMinVersion, while GetItemHint reads GetRequirement.
		/// </summary>
		public void SetItemHint(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetMinVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemAlias(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).ParentHasEntry();
			return result;
		}

		public void SetItemAlias(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetOverrideName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemGroup(int index)
		{
			// Reads the line's field name; SetItemGroup writes the item group name instead.
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetFieldName();
			return result;
		}

		public void SetItemGroup(int index, string value)
		{
			try
			{
				((ItemLine3)(PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetItemGroupName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemLocale(int index)
		{
			// Locale is a symmetric pair over the line's item group list id.
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetItemGroupListId();
			return result;
		}

		public void SetItemLocale(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetItemGroupListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Per-line int value, separate from the order-level ManuallyClosedState used by GetCursor
		/// and SetCursor.
		/// </summary>
		public int GetItemPriority(int index)
		{
			int result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetManuallyClosed();
			return result;
		}

		public void SetItemPriority(int index, int value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetManuallyClosed(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemVersion(int index)
		{
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).Flag();
			return result;
		}

		public void SetItemVersion(int index, string value)
		{
			try
			{
				((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).SetExcludeMode(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetItemChecksum(int index)
		{
			// Read-only; the received quantity has no setter here.
			string result = ((PurchaseOrderLine)purchaseOrder.GetLineItems()[index]).GetReceivedQuantity();
			return result;
		}

		/// <summary>
		/// Page members are read-only views of the order's linked transactions; nothing here adds
		/// or removes them.
		/// </summary>
		public int GetPageCount()
		{
			int result = purchaseOrder. GetLinkedTxns().Count;
			return result;
		}

		public string GetPageTitle(int index)
		{
			// The index is not checked here, and an entry that is not a LinkedTxn raises
			// InvalidCastException.
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).GetAmount();
			return result;
		}

		public string GetPageUrl(int index)
		{
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).IsReady();
			return result;
		}

		public string GetPageBody(int index)
		{
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).IsFlagged();
			return result;
		}

		public string GetPageFooter(int index)
		{
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).ParentOrDefault();
			return result;
		}

		public string GetPageHeader(int index)
		{
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).GetRequirement();
			return result;
		}

		public string GetPageRemark(int index)
		{
			string result = ((LinkedTxn)purchaseOrder.GetLinkedTxns()[index]).GetFlags();
			return result;
		}

		public int GetCursor()
		{
			// Order-level manually-closed state, seeded with 0 by the constructor.
			int result = purchaseOrder.GetManuallyClosedState();
			return result;
		}

		public void SetCursor(int propertyValue)
		{
			try
			{
				purchaseOrder.SetManuallyClosedState(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetDisplayName()
		{
			// GetDisplayName reads the memo, while SetDisplayName writes through ParseDataExt.
			string result = purchaseOrder.GetMemo();
			return result;
		}

		public void SetDisplayName(string propertyValue)
		{
			try
			{
				purchaseOrder.ParseDataExt(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetTooltip()
		{
			string result = purchaseOrder.GetOther1();
			return result;
		}

		public void SetTooltip(string propertyValue)
		{
			try
			{
				purchaseOrder.SetOther1(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetCaption()
		{
			string result = purchaseOrder.GetOther2();
			return result;
		}

		public void SetCaption(string propertyValue)
		{
			try
			{
				purchaseOrder.SetOther2(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetNote()
		{
			// Note is a symmetric pair over the order's connection string.
			string result = purchaseOrder.GetConnectionString();
			return result;
		}

		public void SetNote(string propertyValue)
		{
			try
			{
				purchaseOrder.SetConnectionString(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetPrefix()
		{
			// GetPrefix returns the outgoing request, and SetPrefix hands text to ProcessResponse.
			// The response is then read by GetSuffix, while the qbXML version is read by GetBody
			// and written by SetSuffix.
			string result = purchaseOrder.GetOutgoingRequest();
			return result;
		}

		public string GetSuffix()
		{
			string result = purchaseOrder.GetResponseXml();
			return result;
		}

		public void SetPrefix(string propertyValue)
		{
			try
			{
				purchaseOrder.ProcessResponse(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetBody()
		{
			string result = purchaseOrder.GetQbxmlVersion();
			return result;
		}

		public void SetSuffix(string propertyValue)
		{
			try
			{
				purchaseOrder.SetQbxmlVersion(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetHeader()
		{
			// Read-only transaction id.
			string result = purchaseOrder.GetTxnId();
			return result;
		}

		public string GetFormat()
		{
			// GetFormat reads AddRequestOpenTag, while SetFormat writes the status text.
			string result = purchaseOrder.AddRequestOpenTag();
			return result;
		}

		public void SetFormat(string propertyValue)
		{
			try
			{
				purchaseOrder.SetStatusText(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLayout()
		{
			string result = purchaseOrder.GetShipMethodFullName();
			return result;
		}

		public void SetLayout(string propertyValue)
		{
			try
			{
				purchaseOrder.SetShipMethodFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetTheme()
		{
			// Theme is read as the ship method list id but written through BuildGetRequest.
			string result = purchaseOrder.GetShipMethodListId();
			return result;
		}

		public void SetTheme(string propertyValue)
		{
			try
			{
				purchaseOrder.BuildGetRequest(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetStyle()
		{
			string result = purchaseOrder.GetShippingAddress();
			return result;
		}

		public void SetStyle(string propertyValue)
		{
			try
			{
				purchaseOrder.SetShippingAddress(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetScript()
		{
			// GetScript reads the message set id, while SetScript writes the ship-to full name.
			string result = purchaseOrder.GetMessageSetId();
			return result;
		}

		public void SetScript(string propertyValue)
		{
			try
			{
				purchaseOrder.SetShipToFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetMarkup()
		{
			// GetMarkup reads BuildAcctSyncExport, while SetMarkup writes the ship-to list id.
			string result = purchaseOrder.BuildAcctSyncExport();
			return result;
		}

		public void SetMarkup(string propertyValue)
		{
			try
			{
				purchaseOrder.SetShipToListId(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetFilter()
		{
			string result = purchaseOrder.GetTermsFullName();
			return result;
		}

		public void SetFilter(string propertyValue)
		{
			try
			{
				purchaseOrder.SetTermsFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetSortOrder()
		{
			string result = purchaseOrder.GetTermsListId();
			return result;
		}

		public void SetSortOrder(string propertyValue)
		{
			try
			{
				purchaseOrder.SetTermsListId(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetGroupBy()
		{
			// Read-only order total.
			string result = purchaseOrder.GetTotalAmount();
			return result;
		}

		public string GetSearch()
		{
			// GetSearch reads the request message, while SetSearch writes through
			// IsVersionAtLeast.
			string result = purchaseOrder.GetRequestMessage();
			return result;
		}

		public void SetSearch(string propertyValue)
		{
			try
			{
				purchaseOrder.IsVersionAtLeast(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetQuery()
		{
			// GetQuery reads the connection mode. SetQuery writes GetRequest, the same member
			// ApplyText reaches through QbRequestBase.
			string result = purchaseOrder.GetConnectionMode();
			return result;
		}

		public void SetQuery(string propertyValue)
		{
			try
			{
				purchaseOrder.GetRequest(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetHintText()
		{
			// String-returning GetIncludeLinkedTxns on PurchaseOrder, distinct from the bool
			// member IsConnected reaches through TransactionBase.
			string result = purchaseOrder.GetIncludeLinkedTxns();
			return result;
		}

		public void SetHintText(string propertyValue)
		{
			try
			{
				purchaseOrder.SetVendorFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetAnchor()
		{
			string result = purchaseOrder.GetVendorMessage();
			return result;
		}

		public void SetAnchor(string propertyValue)
		{
			try
			{
				purchaseOrder.SetVendorMessage(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetTag()
		{
			// GetTag reads IsDebugTrace, while SetTag writes the vendor list id.
			string result = purchaseOrder.IsDebugTrace();
			return result;
		}

		public void SetTag(string propertyValue)
		{
			try
			{
				purchaseOrder.SetVendorListId(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Flush()
		{
			try
			{
				// Flush, Refresh and Commit call AddRequest, QueryRequest and ModifyRequest
				// respectively, each with the same exception wrapping.
				purchaseOrder.AddRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string TransformText(string propertyValue)
		{
			try
			{
				// Transform is called through the IConnectorConfig view of the order.
				return ((IConnectorConfig)purchaseOrder).Transform(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Refresh()
		{
			try
			{
				purchaseOrder.QueryRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Same call as SetQuery but bound against QbRequestBase. It picks a different method only
		/// if PurchaseOrder hides GetRequest rather than overriding it.
		/// </summary>
		public void ApplyText(string propertyValue)
		{
			try
			{
				( ( QbRequestBase ) purchaseOrder ). GetRequest ( propertyValue );
			}
			catch ( SdkException ex )
			{
				throw new InteropException( ex );
			}
		}

		public void SetPair(string name, string propertyValue)
		{
			try
			{
				// Two-argument custom field write, unlike SetUser's single-argument
				// GetCustomField.
				purchaseOrder.SetCustomField(name, propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Commit()
		{
			try
			{
				purchaseOrder.ModifyRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can intercept a callback before the relay.
		/// </summary>
		public virtual void ReportError(int code, string message)
		{
			if (listener != null)
			{
				listener.ReportError(code, message);
			}
		}

		public virtual void WriteBlobFile(byte[] data, string name, string path, string kind, bool[] cancel)
		{
			if (listener != null)
			{
				// Because cancel is an array, elements the listener sets are seen by the caller
				// after return.
				listener.WriteBlobFile(data, name, path, kind, cancel);
			}
		}

		public virtual void SetFileName(string fileName)
		{
			if (listener != null)
			{
				listener.SetFileName(fileName);
			}
		}

		public virtual void OnWarning(string message)
		{
			if (listener != null)
			{
				listener.OnWarning(message);
			}
		}

		public virtual void OnProgress(int code, string message)
		{
			if (listener != null)
			{
				listener.OnProgress(code, message);
			}
		}

	}
}
