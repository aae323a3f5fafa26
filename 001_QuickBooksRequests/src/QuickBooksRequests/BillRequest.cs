/*
 * Adapts a Bill object from the CData QuickBooks provider to a flat, index-based set of get and
 * set methods, so callers deal only in strings, ints and bools. The constructor creates the Bill
 * with this instance as its callback target, and the callback methods at the end pass each report
 * on to the optional _p filter. Header values map onto Bill members, while the Item, Secondary and
 * Tertiary groups reach three collections on the Bill by index. Flush, Reset and Refresh issue the
 * add, query and modify requests, and Dispose releases the Bill and must come last.
 */
using System;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
	internal class BillRequest : BillState, IWarningSink, IBlobWriter, IDisposable
	{
		/// <summary>
		/// Builds a request with no filter, so every callback stops at its null check and warnings,
		/// errors, progress and blob writes are dropped silently.
		/// </summary>
		public BillRequest() : this(null)
		{
		}
		/// <summary>
		/// The wrapped Bill. It is null after Dispose, and also if creating the Bill failed in the
		/// constructor. Every member except Dispose uses it without a null check.
		/// </summary>
		private Bill _native = null;
		/// <summary>
		/// Receives the forwarded callbacks. It may be null, and each callback method checks for
		/// that before forwarding.
		/// </summary>
		private IStreamFilter _p = null;

		public BillRequest(IStreamFilter p)
		{
			_p = p;
			// Any SdkException thrown while creating or initialising the Bill is caught and
			// dropped, so the constructor never raises it. If the Bill constructor itself throws,
			// _native stays null.
			try {
				// This instance is passed for both callback parameters, which is why the class
				// implements IWarningSink and IBlobWriter itself. The Bill must exist before the
				// calls below can act on it.
				_native = new Bill(this, this);
				// Each call below gives a starting value of empty, false or zero to a field that
				// one of the public setters later writes. An exception part-way through skips the
				// remaining calls.
				_native.SetApAccountFullName("");
				_native.SetApAccountListId("");
				_native.SetDueDate("");
				_native.SetIncludeLinkedTxns(false);
				_native.SetXPath("");
				_native.IsCurrentVersionNewer("");
				_native.SetConnectionString("");
				_native.SetRequestMode(0);
				((ItemAndExpenseTransaction) this._native).SetRefNumber("");
				this._native.SetRefNumber("");
				this._native.BuildGetRequest("");
				this._native.SetStatusText("");
				this._native.GetRequest("");
				this._native.SetVendorListId("");
			} catch (SdkException ex) {
			}

		}
		/// <summary>
		/// Disposes the Bill once and clears the reference, so a second call does nothing. No other
		/// member may be used afterwards, because each one dereferences _native unchecked.
		/// </summary>
		public void Dispose(){
			if ((this._native != null)) {
				this._native.Dispose();
				this._native = null;
			}
		}

		/// <summary>
		/// Getters have no try block, so an SdkException reaches the caller as is rather than as
		/// InteropException. Several get and set pairs in this class call differently named Bill
		/// members, so a read need not return what the matching setter just wrote.
		/// </summary>
		public string GetLabel()
		{
			string ret = _native.IsInternationalCountry();
			return ret;
		}
		public string GetCaption()
		{
			string ret = _native.GetConnectionMode();
			return ret;
		}
		/// <summary>
		/// Setters catch SdkException and throw InteropException built from it. Callers of this
		/// class therefore see one wrapped exception type for failed writes.
		/// </summary>
		public void SetCaption(string value)
		{
			try {
				_native.SetApAccountFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetHint()
		{
			string ret = _native.GetApAccountListId();
			return ret;
		}
		public void SetHint(string value)
		{
			try {
				_native.SetApAccountListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSummary()
		{
			string ret = _native.GetRequestMessage();
			return ret;
		}
		public void SetSummary(string value)
		{
			try {
				_native.SetDueDate(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// The Item methods work on whatever collection RemoveConnectionTicket returns. It is
		/// fetched afresh on each call rather than cached, so every call acts on the Bill's current
		/// collection.
		/// </summary>
		public void RemoveItemAt(int index)
		{
			_native.RemoveConnectionTicket().RemoveAt(index);
		}
		public void ClearItems()
		{
			_native.RemoveConnectionTicket().Clear();
		}
		/// <summary>
		/// Appends a new ExpenseLine. For example, on an empty collection one AddItem makes
		/// GetItemCount return 1, and the new line is read and written at index 0.
		/// </summary>
		public void AddItem()
		{
			_native.RemoveConnectionTicket().Add(new ExpenseLine());
		}
		public int GetItemCount()
		{
			int ret = _native.RemoveConnectionTicket().Count;
			return ret;
		}
		/// <summary>
		/// The index goes straight to the collection indexer without a range check here, so valid
		/// values run from 0 to GetItemCount() minus one. The cast needs the element to be an
		/// ExpenseLine, or it throws InvalidCastException.
		/// </summary>
		public string GetItemName(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).ClearFlag();
			return ret;
		}
		public void SetItemName(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetAccountListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemValue(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetAccountFullName();
			return ret;
		}
		public void SetItemValue(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetMinVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemTag(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetValueOrBuild();
			return ret;
		}
		public void SetItemTag(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetOverrideName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Width is the only int pair in the Item group. It reads GetRequiredLevel and writes
		/// SetBillableStatus, and no conversion or range check happens in between.
		/// </summary>
		public int GetItemWidth(int index)
		{
			int ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetRequiredLevel();
			return ret;
		}
		public void SetItemWidth(int index, int value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetBillableStatus(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemColor(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).ParentHasEntry();
			return ret;
		}
		public void SetItemColor(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetClassListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemSize(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetRequirement();
			return ret;
		}
		public void SetItemSize(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetClassFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemOwner(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetCategoryLevel();
			return ret;
		}
		public void SetItemOwner(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetCustomerListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemKind(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetCustomerFullName();
			return ret;
		}
		public void SetItemKind(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetCustomerFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemGroup(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetGroupName();
			return ret;
		}
		public void SetItemGroup(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetGroupName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemIcon(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetParent();
			return ret;
		}
		public void SetItemIcon(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetMemo(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemPath(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).GetTaxCodeListId();
			return ret;
		}
		public void SetItemPath(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetTaxCodeListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetItemLink(int index)
		{
			string ret = ((ExpenseLine) this._native.RemoveConnectionTicket()[index]).IsLocked();
			return ret;
		}
		public void SetItemLink(int index, string value)
		{
			try {
				((ExpenseLine) this._native.RemoveConnectionTicket()[index]).SetTaxCodeFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Ready reads and writes the same Bill flag, IncludeLinkedTxns, which the constructor
		/// starts at false. A get after a set therefore returns the value just set, unless the Bill
		/// changes it.
		/// </summary>
		public bool GetReady()
		{
			bool ret = _native.GetIncludeLinkedTxns();
			return ret;
		}
		public void SetReady(bool value)
		{
			try {
				_native.SetIncludeLinkedTxns(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Active is read-only here, since no setter writes IsPaid.
		/// </summary>
		public bool GetActive()
		{
			bool ret = _native.GetIsPaid();
			return ret;
		}
		/// <summary>
		/// The Secondary group follows the same pattern as the Item group, but it uses the
		/// GetLineItems collection and casts each element to ItemLine3. AddSecondary appends a new
		/// ItemLine3, so lines added through this class always pass that cast.
		/// </summary>
		public void RemoveSecondaryAt(int index)
		{
			_native.GetLineItems().RemoveAt(index);
		}
		public void ClearSecondary()
		{
			_native.GetLineItems().Clear();
		}
		public void AddSecondary()
		{
			_native.GetLineItems().Add(new ItemLine3());
		}
		public int GetSecondaryCount()
		{
			int ret = _native.GetLineItems().Count;
			return ret;
		}
		public string GetSecondaryName(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).ParentOrDefault();
			return ret;
		}
		public void SetSecondaryName(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).FindChildValue(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// This getter casts to ValueField rather than ItemLine3, so it only needs the element to
		/// be a ValueField. The setter below still needs an ItemLine3.
		/// </summary>
		public string GetSecondaryTitle(int index)
		{
			string ret = ((ValueField) this._native.GetLineItems()[index]).GetValueOrBuild();
			return ret;
		}
		public void SetSecondaryTitle(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetCachedValue(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryNote(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetItemName();
			return ret;
		}
		public void SetSecondaryNote(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetItemName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryRank(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).IsReady();
			return ret;
		}
		public void SetSecondaryRank(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetExcludeMode(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryCode(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).IsLocked();
			return ret;
		}
		public void SetSecondaryCode(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetDescription(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryKey(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetRequirement();
			return ret;
		}
		public void SetSecondaryKey(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetQuantity(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryType(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).ParentHasEntry();
			return ret;
		}
		public void SetSecondaryType(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetUnitOfMeasure(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryAlias(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetCost();
			return ret;
		}
		public void SetSecondaryAlias(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetCost(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryPrefix(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).IsFlagged();
			return ret;
		}
		public void SetSecondaryPrefix(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetAltVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondarySuffix(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetCustomerName();
			return ret;
		}
		public void SetSecondarySuffix(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetCustomerName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryRegion(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetCustomerListId();
			return ret;
		}
		public void SetSecondaryRegion(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetCustomerListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryUnit(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetFlags();
			return ret;
		}
		public void SetSecondaryUnit(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetClassName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryOwner(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetClassListId();
			return ret;
		}
		public void SetSecondaryOwner(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetClassListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryMemo(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).ParentHasQuery();
			return ret;
		}
		public void SetSecondaryMemo(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetSalesTaxCodeName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryStamp(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetValueOrBuild();
			return ret;
		}
		public void SetSecondaryStamp(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetSalesTaxCodeListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Weight is the one int pair in the Secondary group. It reads GetBillableStatusValue and
		/// writes SetBillableStatus.
		/// </summary>
		public int GetSecondaryWeight(int index)
		{
			int ret = ((ItemLine3) this._native.GetLineItems()[index]).GetBillableStatusValue();
			return ret;
		}
		public void SetSecondaryWeight(int index, int value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetBillableStatus(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryNotes(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).ParentHasUpdate();
			return ret;
		}
		public void SetSecondaryNotes(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetOverrideItemAccountName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryGroup(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetParent();
			return ret;
		}
		public void SetSecondaryGroup(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetOverrideName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryCategory(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetItemGroupListId();
			return ret;
		}
		public void SetSecondaryCategory(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetItemGroupListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSecondaryQualifier(int index)
		{
			string ret = ((ItemLine3) this._native.GetLineItems()[index]).GetFieldName();
			return ret;
		}
		public void SetSecondaryQualifier(int index, string value)
		{
			try {
				((ItemLine3) this._native.GetLineItems()[index]).SetItemGroupName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// The Tertiary members only count and read. They take LinkedTxn elements from the
		/// GetMessageFooter collection, and this class has no way to add, remove or change them.
		/// </summary>
		public int GetTertiaryCount()
		{
			int ret = _native.GetMessageFooter().Count;
			return ret;
		}
		public string GetTertiaryName(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).GetAmount();
			return ret;
		}
		public string GetTertiaryTitle(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).IsReady();
			return ret;
		}
		public string GetTertiaryNote(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).IsFlagged();
			return ret;
		}
		public string GetTertiaryRank(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).ParentOrDefault();
			return ret;
		}
		public string GetTertiaryCode(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).GetRequirement();
			return ret;
		}
		public string GetTertiaryKey(int index)
		{
			string ret = ((LinkedTxn) this._native.GetMessageFooter()[index]).GetFlags();
			return ret;
		}
		/// <summary>
		/// Description reads GetConnectionString but writes SetXPath, so its set value is not what
		/// its get returns.
		/// </summary>
		public string GetDescription()
		{
			string ret = _native.GetConnectionString();
			return ret;
		}
		public void SetDescription(string value)
		{
			try {
				_native.SetXPath(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetRemark()
		{
			string ret = _native.IsDebugTrace();
			return ret;
		}
		public void SetRemark(string value)
		{
			try {
				_native.IsCurrentVersionNewer(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Alias reads the connection string through the QbConnection type and writes it with
		/// SetConnectionString. This is the same value GetDescription returns.
		/// </summary>
		public string GetAlias()
		{
			string ret = ((QbConnection) this._native).GetConnectionString();
			return ret;
		}
		public void SetAlias(string value)
		{
			try {
				_native.SetConnectionString(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetPath()
		{
			string ret = _native.GetOutgoingRequest();
			return ret;
		}
		/// <summary>
		/// GetDirectory returns the response XML. SetDirectory hands its string to ProcessResponse,
		/// so setting it makes the Bill process a response.
		/// </summary>
		public string GetDirectory()
		{
			string ret = _native.GetResponseXml();
			return ret;
		}
		public void SetDirectory(string value)
		{
			try {
				_native.ProcessResponse(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSource()
		{
			string ret = _native.GetQbxmlVersion();
			return ret;
		}
		public void SetSource(string value)
		{
			try {
				_native.SetQbxmlVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetDestination()
		{
			string ret = _native.AddRequestOpenTag();
			return ret;
		}
		public string GetBase()
		{
			string ret = _native.ModRequestCloseTag();
			return ret;
		}
		/// <summary>
		/// SetBase and SetPrefixText both write the reference number, one through
		/// ItemAndExpenseTransaction and one on Bill directly. Their getters read other members.
		/// </summary>
		public void SetBase(string value)
		{
			try {
				((ItemAndExpenseTransaction) this._native).SetRefNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetPrefixText()
		{
			string ret = _native.GetIncludeLineItems();
			return ret;
		}
		public void SetPrefixText(string value)
		{
			try {
				_native.SetRefNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetOwnerName()
		{
			string ret = _native.GetTermsListId();
			return ret;
		}
		/// <summary>
		/// SetOwnerName passes its value to BuildGetRequest, while GetOwnerName returns
		/// GetTermsListId.
		/// </summary>
		public void SetOwnerName(string value)
		{
			try {
				_native.BuildGetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetLocale()
		{
			string ret = ((ItemAndExpenseTransaction) this._native).GetRequestMessage();
			return ret;
		}
		public void SetLocale(string value)
		{
			try {
				_native.SetStatusText(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetFormat()
		{
			string ret = _native.GetMessageSetId();
			return ret;
		}
		/// <summary>
		/// SetFormat calls GetRequest with its value and discards any result.
		/// </summary>
		public void SetFormat(string value)
		{
			try {
				_native.GetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetVersion()
		{
			string ret = _native.IsQbpos();
			return ret;
		}
		public void SetVersion(string value)
		{
			try {
				_native.SetVendorListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Flush, Reset and Refresh issue the Bill's AddRequest, QueryRequest and ModifyRequest.
		/// Each wraps SdkException the same way as the setters.
		/// </summary>
		public void Flush()
		{
			try {
				_native.AddRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Calls Config through the IConnectorConfig interface and returns its result. Failures are
		/// wrapped like a setter's.
		/// </summary>
		public string ResolveText(string value)
		{
			try {
				return ((IConnectorConfig) this._native).Config(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void Reset()
		{
			try {
				_native.QueryRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Calls GetRequest through the QbRequestBase type, while SetFormat calls it on Bill
		/// directly. Both pass the string unchanged.
		/// </summary>
		public void ApplyFilter(string value)
		{
			try {
				((QbRequestBase) this._native).GetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Passes the name and then the value to SetCustomField; neither is checked here.
		/// </summary>
		public void AssignPair(string p_n, string p_t)
		{
			try {
				_native.SetCustomField(p_n, p_t);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void Refresh()
		{
			try {
				_native.ModifyRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// This setter has no try block, so an SdkException from it reaches the caller unwrapped.
		/// </summary>
		public void SetIncludeLineItems(bool value) { _native.SetIncludeLineItems(value); }
		/// <summary>
		/// Each short member from here to the callbacks forwards to one public method above. It
		/// returns that method's result unchanged and keeps its exception wrapping.
		/// </summary>
		public string hA(string value) { return ResolveText(value); }
		public void hB(string value) { ApplyFilter(value); }
		public int t() { return GetSecondaryCount(); }
		public int v() { return GetItemCount(); }
		public void G() { AddSecondary(); }
		public string co() { return GetDestination(); }
		public string cs() { return GetSource(); }
		public string cW() { return GetPath(); }
		public string yV(int index) { return GetSecondaryName(index); }
		public string yJ(int index) { return GetSecondaryTitle(index); }
		public string he(int index) { return GetSecondaryQualifier(index); }
		public string yZ(int index) { return GetSecondaryCategory(index); }
		public string yy(int index) { return GetItemGroup(index); }
		/// <summary>
		/// The callback methods forward to _p when one was supplied and otherwise do nothing. They
		/// are virtual, so a subclass can handle callbacks itself.
		/// </summary>
		public virtual void ReportError(int code, string message)
		{
			if ((_p != null)) {
				_p.ReportError(code, message);
			}
		}
		/// <summary>
		/// When _p is null the success array is left as it was, so the caller sees whatever values
		/// it held before the call.
		/// </summary>
		public virtual void WriteBlobFile(byte[] data, string width, string height, string prms, bool[] success)
		{
			if ((_p != null)) {
				_p.WriteBlobFile(data, width, height, prms, success);
			}
		}
		public virtual void SetFileName(string fileName)
		{
			if ((_p != null)) {
				_p.SetFileName(fileName);
			}
		}
		public virtual void OnWarning(string message)
		{
			if ((_p != null)) {
				_p.OnWarning(message);
			}
		}
		public virtual void OnProgress(int code, string message)
		{
			if ((_p != null)) {
				_p.OnProgress(code, message);
			}
		}
	}
}
