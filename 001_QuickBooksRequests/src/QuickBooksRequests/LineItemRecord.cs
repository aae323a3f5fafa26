namespace QuickBooksRequests {
	using System;

	internal class LineItemRecord: IErrorSink, IDisposable {
		public LineItemRecord():this((IProgressNotifier)null) {
		}

		private ItemGroupLineGroup itemGroupLine = null;

		private IProgressNotifier progressNotifier = null;

		public LineItemRecord(IProgressNotifier notifier) {
			progressNotifier = notifier;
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

		public void Dispose() {
			bool isDisposed = itemGroupLine == null;
			if (!isDisposed) {
				itemGroupLine.Dispose();
				itemGroupLine = null;
			}
		}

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

		public void RemoveItemAt(int index) {
			itemGroupLine.GetItemLines().RemoveAt(index);
		}

		public void AddItem() {
			itemGroupLine.GetItemLines().Add(new ItemLine2());
		}

		public int GetItemCount() {
			int count = itemGroupLine.GetItemLines().Count;
			return count;
		}

		public string GetItemName(int index) {
			string result = ((ValueField)((ItemLine2)itemGroupLine.GetItemLines()[index])).GetValueOrBuild();
			return result;
		}

		public string GetItemLabel(int index) {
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

		public string GetItemValue(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).F();
			return result;
		}

		public void SetItemValue(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).a(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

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
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).J();
			return result;
		}

		public void SetItemHeight(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).B(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemOwner(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).t();
			return result;
		}

		public void SetItemOwner(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).Q(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetItemStatus(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).GetParent();
			return result;
		}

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
		
		public void SetItemBorder(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).oP(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public void SetItemShadow(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).oY(value);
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
		
		public string GetItemLabelText(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).a();
			return result;
		}
		
		public void SetItemLabelText(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).gZ(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemIcon(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).v();
			return result;
		}
		
		public void SetItemIcon(int index, string value) {
			try {
				((ItemLine2)itemGroupLine.GetItemLines()[index]).oV(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		
		public string GetItemTooltip(int index) {
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).U();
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
			string result = ((ItemLine2)itemGroupLine.GetItemLines()[index]).W();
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

		public bool IsReady() {
			bool result = itemGroupLine.HasQboeCredentials();
			return result;
		}

		public void SetHeader(string value) {
			try {
				itemGroupLine.gf(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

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

		public void SetCaptionText(string value) {
			try {
				itemGroupLine.SetUnitOfMeasure(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetSummary() {
			try {
				return itemGroupLine.IsQbpos();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetSummary(string value) {
			try {
				itemGroupLine.ParseXml(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public virtual void NotifyItemChanged(int code, string message) {
			bool hasNoNotifier = progressNotifier == null;
			if (!hasNoNotifier) {
				progressNotifier.y(code, message);
			}
		}
	}
}
