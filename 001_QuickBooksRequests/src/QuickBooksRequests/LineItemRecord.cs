/*
 * Wraps one ItemGroupLineGroup and its list of item lines. It offers group-level accessors and
 * per-line accessors addressed by index. Setters, and the GetSummary read, turn an SdkException
 * into an InteropException; the other getters let exceptions through. The constructor stores an
 * optional IProgressNotifier, builds the group with this instance as both arguments, and writes
 * starting values through the normal setters. Errors reported back through OnError go to the
 * notifier when one exists. Each per-line call fetches GetItemLines anew and casts the element, so
 * every call sees the current list.
 */
namespace QuickBooksRequests {
	using System;

	internal class LineItemRecord: IErrorSink, IDisposable {
		/// <summary>
		/// Chains with a null notifier, which makes OnError a no-op.
		/// </summary>
		public LineItemRecord():this((IProgressNotifier)null) {
		}

		/// <summary>
		/// Null if the group constructor throws an SdkException, and null again after Dispose;
		/// members that dereference it then throw NullReferenceException.
		/// </summary>
		private ItemGroupLineGroup itemGroupLine = null;

		private IProgressNotifier progressNotifier = null;

		public LineItemRecord(IProgressNotifier notifier) {
			progressNotifier = notifier;
			// Starting values are set in this order through the same setters the public methods
			// use. An SdkException at any step is swallowed and the remaining steps are skipped.
			try {
				itemGroupLine = new ItemGroupLineGroup(this, this);
				itemGroupLine.SetItemGroupRefId("");
				itemGroupLine.SetItemGroupRefName("");
				itemGroupLine.SetGroupType(0);
				itemGroupLine.SetXPath("");
				itemGroupLine.BuildGetRequest("");
				itemGroupLine.SetUnitOfMeasure("");
			} catch (SdkException) {
			}
		}

		/// <summary>
		/// Safe to call repeatedly, since later calls see the null field and return.
		/// </summary>
		public void Dispose() {
			bool isDisposed = itemGroupLine == null;
			if (!isDisposed) {
				itemGroupLine.Dispose();
				itemGroupLine = null;
			}
		}

		/// <summary>
		/// GetTitle reads GetConnectionString, but SetTitle writes through SetItemGroupRefId. A
		/// value set here comes back from this getter only if the group links those members.
		/// </summary>
		public string GetTitle() {
			string result = itemGroupLine.GetConnectionString();
			return result;
		}

		public void SetTitle(string value) {
			try {
				itemGroupLine.SetItemGroupRefId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetPath() {
			string result = itemGroupLine.IsEnforceMaxLength();
			return result;
		}

		public void SetPath(string value) {
			try {
				itemGroupLine.SetItemGroupRefName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Write-only from this class: no getter here reads the group type back.
		/// </summary>
		public void SetIndex(int value) {
			try {
				itemGroupLine.SetGroupType(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetNote() {
			string result = itemGroupLine.GetTxnLineId();
			return result;
		}

		public void SetNote(string value) {
			try {
				itemGroupLine.SetXPath(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Removes from the live list, so later lines shift down by one. For example, with three
		/// lines, removing index 0 turns the former index 2 into index 1. A bad index throws from
		/// the list unwrapped.
		/// </summary>
		public void RemoveItemAt(int index) {
			itemGroupLine.GetItemLines().RemoveAt(index);
		}

		/// <summary>
		/// Appends a default ItemLine2 at the end; its index equals GetItemCount before the call.
		/// </summary>
		public void AddItem() {
			itemGroupLine.GetItemLines().Add(new ItemLine2());
		}

		public int GetItemCount() {
			int count = itemGroupLine.GetItemLines().Count;
			return count;
		}

		/// <summary>
		/// Casts through ItemLine2 and then ValueField, so the element must satisfy both casts or
		/// an InvalidCastException escapes.
		/// </summary>
		public string GetItemName(int index) {
			string result = ((ValueField)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetValueOrBuild();
			return result;
		}

		public string GetItemLabel(int index) {
			// Reads that cast the ItemLine2 on to ItemLine3 succeed only when the element's
			// runtime type allows that cast; the failure is not wrapped.
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).IsFlagged();
			return result;
		}

		public void SetItemName(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetAltVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The int comes from GetBillableStatusValue and is the counterpart of the
		/// SetBillableStatus call in SetItemSize.
		/// </summary>
		public int GetItemSize(int index) {
			int result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetBillableStatusValue();
			return result;
		}

		public void SetItemSize(int index, int value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetBillableStatus(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Reads through ItemLine3 while SetItemKind writes through ItemLine2, so the getter and
		/// setter bind to members declared on different types.
		/// </summary>
		public string GetItemKind(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetClassListId();
			return result;
		}

		public void SetItemKind(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetClassListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemUnit(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetFlags();
			return result;
		}

		public void SetItemUnit(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetClassName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// GetItemCaption and SetItemCaption both use the Cost members of ItemLine2.
		/// </summary>
		public string GetItemCaption(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetCost();
			return result;
		}

		public void SetItemCaption(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetCost(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemTag(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetCustomerListId();
			return result;
		}

		public void SetItemTag(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetCustomerListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemFormat(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetCustomerName();
			return result;
		}

		public void SetItemFormat(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetCustomerName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemHint(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).IsLocked();
			return result;
		}

		public void SetItemHint(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetDescription(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemDetail(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).IsReady();
			return result;
		}

		public void SetItemDetail(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetExcludeMode(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemNote(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetItemName();
			return result;
		}

		public void SetItemNote(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetItemName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// ParentOrDefault supplies the value; the paired setter writes through FindChildValue
		/// instead.
		/// </summary>
		public string GetItemValue(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).ParentOrDefault();
			return result;
		}

		public void SetItemValue(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).FindChildValue(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The int read here comes from GetCategoryLevel, while SetItemWidth passes its value to
		/// BuildXmlFor.
		/// </summary>
		public int GetItemWidth(int index) {
			int result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetCategoryLevel();
			return result;
		}

		public void SetItemWidth(int index, int value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).BuildXmlFor(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemHeight(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetRequirement();
			return result;
		}

		public void SetItemHeight(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetMinVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemOwner(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).ParentHasEntry();
			return result;
		}

		public void SetItemOwner(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetOverrideName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemStatus(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetParent();
			return result;
		}

		/// <summary>
		/// Unlike SetItemOwner, this casts to ItemLine3 before calling SetOverrideName, so the call
		/// binds to the member as ItemLine3 declares it.
		/// </summary>
		public void SetItemStatus(int index, string value) {
			try {
				((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).SetOverrideName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemColor(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).ParentHasUpdate();
			return result;
		}
		
		public void SetItemColor(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetOverrideItemAccountName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		/// <summary>
		/// This setter and SetItemShadow have no getters in this class.
		/// </summary>
		public void SetItemBorder(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetPriceLevelName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public void SetItemShadow(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetPriceLevelListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemMarker(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetRequirement();
			return result;
		}
		
		public void SetItemMarker(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetQuantity(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		/// <summary>
		/// The read uses GetItemName, but the matching setter writes the rate.
		/// </summary>
		public string GetItemLabelText(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetItemName();
			return result;
		}
		
		public void SetItemLabelText(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetRate(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemIcon(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).IsReady();
			return result;
		}
		
		public void SetItemIcon(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetRatePercent(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemTooltip(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).IsLocked();
			return result;
		}
		
		public void SetItemTooltip(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetItemGroupName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemAlias(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetValueOrBuild();
			return result;
		}
		
		public void SetItemAlias(int index, string value) {
			try {
				((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).SetSalesTaxCodeListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemGroup(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).ParentHasQuery();
			return result;
		}
		
		public void SetItemGroup(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).SetSalesTaxCodeName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemRank(int index) {
			string result = ((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).ParentHasEntry();
			return result;
		}
		
		public void SetItemRank(int index, string value) {
			try {
				((ItemLine3)((ItemLine2)itemGroupLine.GetItemLines()[index])).SetUnitOfMeasure(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Returns the group's HasQboeCredentials result directly.
		/// </summary>
		public bool IsReady() {
			bool result = itemGroupLine.HasQboeCredentials();
			return result;
		}

		public void SetHeader(string value) {
			try {
				itemGroupLine.SetQbxmlVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Uses BuildGetRequest, the same call the constructor made with an empty string.
		/// </summary>
		public void SetFooter(string value) {
			try {
				itemGroupLine.BuildGetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetCaption() {
			string result = itemGroupLine.IsDebugTrace();
			return result;
		}

		/// <summary>
		/// Writes SetUnitOfMeasure on the group, the last setter the constructor called.
		/// </summary>
		public void SetCaptionText(string value) {
			try {
				itemGroupLine.SetUnitOfMeasure(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The only getter wrapped in try/catch, so an SdkException from IsQbpos reaches callers as
		/// InteropException.
		/// </summary>
		public string GetSummary() {
			try {
				return itemGroupLine.IsQbpos();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Passes the text to ParseXml on the group. The LoadXml, wV and SetSummary entry points
		/// all arrive here.
		/// </summary>
		public void SetSummary(string value) {
			try {
				itemGroupLine.ParseXml(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can replace the forwarding. The base version calls Notify only
		/// when a notifier was supplied.
		/// </summary>
		public virtual void OnError(int code, string message) {
			bool hasNoNotifier = progressNotifier == null;
			if (!hasNoNotifier) {
				progressNotifier.Notify(code, message);
			}
		}
		/// <summary>
		/// Aliases below only delegate, and several names share one target. For example, wb,
		/// GetLineId and GetItemValue all return the same value for the same index.
		/// </summary>
		public void S(int i) { SetIndex(i); }
		public void wh(string v) { SetHeader(v); }
		public string Q() { return GetSummary(); }
		public void wV(string v) { SetSummary(v); }
		public int l() { return GetItemCount(); }
		public string GetGroupId() { return GetTitle(); }
		public string GetGroupName() { return GetPath(); }
		public string wb(int i) { return GetItemValue(i); }
		public string F() { return GetNote(); }
		public void LoadXml(string v) { SetSummary(v); }
		public string N() { return GetTitle(); }
		public void SetMode(int i) { SetIndex(i); }
		public string wT(int i) { return GetItemMarker(i); }
		public string y() { return GetPath(); }
		public string G(int i) { return GetItemKind(i); }
		public int GetLineCount() { return GetItemCount(); }
		public string GetLineId(int i) { return GetItemValue(i); }
		public string GetTotalAmount() { return GetCaption(); }
		/// <summary>
		/// Overloads Q(): with no argument Q returns GetSummary, and with an index it returns
		/// GetItemUnit. The y overloads split the same way between GetPath and GetItemCaption.
		/// </summary>
		public string Q(int i) { return GetItemUnit(i); }
		public string R() { return GetCaption(); }
		public string e(int i) { return GetItemLabel(i); }
		public string wG(int i) { return GetItemRank(i); }
		public string wI(int i) { return GetItemStatus(i); }
		public string wJ(int i) { return GetItemColor(i); }
		public string wa(int i) { return GetItemGroup(i); }
		public string wf(int i) { return GetItemHint(i); }
		public string wm(int i) { return GetItemNote(i); }
		public string ww(int i) { return GetItemDetail(i); }
		public string GetGroupLineId() { return GetNote(); }
		public string GetGroupXml() { return GetSummary(); }
		public string GetLineAmount(int i) { return GetItemLabel(i); }
		public string GetLineClassId(int i) { return GetItemKind(i); }
		public string GetLineDescription(int i) { return GetItemHint(i); }
		public string GetLineItemId(int i) { return GetItemDetail(i); }
		public string GetLineItemName(int i) { return GetItemNote(i); }
		public string GetLineQuantity(int i) { return GetItemMarker(i); }
		public string GetLineUnitOfMeasure(int i) { return GetItemRank(i); }
		/// <summary>
		/// ToXml, Q() and GetGroupXml all route to GetSummary, so they share its exception
		/// wrapping.
		/// </summary>
		public string ToXml() { return GetSummary(); }
		public string c(int i) { return GetItemName(i); }
		public string wr(int i) { return GetItemAlias(i); }
		public string y(int i) { return GetItemCaption(i); }
		public string GetItemId(int i) { return GetItemDetail(i); }
		public string GetLineClass(int i) { return GetItemUnit(i); }
		public string GetLineOther1(int i) { return GetItemHeight(i); }
		public string GetLineOther2(int i) { return GetItemOwner(i); }
		public string GetLineOverrideAccountId(int i) { return GetItemStatus(i); }
		public string GetLineRate(int i) { return GetItemLabelText(i); }
		public string GetLineTaxCodeId(int i) { return GetItemAlias(i); }
		public string GetLineXml(int i) { return GetItemName(i); }
		public string K(int i) { return GetItemTag(i); }
		public string O(int i) { return GetItemFormat(i); }
		/// <summary>
		/// The only alias returning int per line, forwarding GetItemSize.
		/// </summary>
		public int a(int i) { return GetItemSize(i); }
		public string wc(int i) { return GetItemLabelText(i); }
	}
}
