/*
 * Wraps one credit memo behind flat getters and setters, index-based accessors for its item lines,
 * a read-only list of linked transactions, and Add, Get, Update, Delete and Config actions. Every
 * member delegates to a single owned CreditMemo. The constructor builds that object with this
 * wrapper as both arguments and then resets its settable fields. Setters and actions rethrow
 * SdkException as InteropException, while getters, list edits and SetIncludeLineItems do not.
 * Callbacks from the inner object arrive at the virtual relay methods at the end and go to the
 * optional sink. Dispose ends use of the inner object.
 */
using System;

namespace QuickBooksRequests {
    /// <summary>
    /// The class implements IWarningSink and IBlobWriter so that this instance can be passed to
    /// CreditMemo as its callback target.
    /// </summary>
    internal class CreditMemoRequest: CreditMemoState
                      , IWarningSink
                      , IBlobWriter
                      , IDisposable {

        /// <summary>
        /// A request built this way has no sink, and its relays drop every callback.
        /// </summary>
        public CreditMemoRequest() : this(null) {}

        /// <summary>
        /// The owned credit memo holds all fields, the item lines and the linked transactions. It
        /// stays null if its construction threw SdkException, and it is cleared by Dispose.
        /// </summary>
        CreditMemo creditMemo = null;

        /// <summary>
        /// Optional callback receiver; it may be null, and each relay checks for that.
        /// </summary>
        IStreamBuffer events = null;

        public CreditMemoRequest(IStreamBuffer _conn) {
            // The sink is assigned first so that callbacks raised while the credit memo is built
            // or seeded can already be forwarded.
            this.events = _conn;

            // Any SdkException from construction or seeding is swallowed without reaching the
            // sink. If the constructor itself failed, creditMemo stays null, and every member
            // except Dispose and the relays then fails on it.
            try {
                // Both arguments are this wrapper, which implements the callback interfaces.
                this.creditMemo = new CreditMemo(this, this);

                // Resets each settable field to an empty string or false, and the request mode to
                // 0. Most of these are the same inner calls the public setters make, in some cases
                // through the same cast to SalesTransaction.
                this.creditMemo.SetArAccountFullName("");
                this.creditMemo.SetItemSalesTaxListId("");
                ((SalesTransaction)(this.creditMemo)).FindFieldIndex("");
                this.creditMemo.SetCustomerFullName("");
                this.creditMemo.HasXPathResult("");
                this.creditMemo.IsCurrentVersionNewer("");
                this.creditMemo.SetCustomerListId("");
                this.creditMemo.SetDueDate("");
                this.creditMemo.SetIncludeLinkedTxns(false);
                this.creditMemo.EnsureConnectionStringLoaded(false);
                this.creditMemo.SetIsToBePrinted(false);
                this.creditMemo.LoadCertificateFile("");
                this.creditMemo.SetPoNumber("");
                this.creditMemo.SetConnectionString("");
                this.creditMemo.SetRequestMode(0);
                this.creditMemo.BuildGetRequest("");
                this.creditMemo.SetSalesRepFullName("");
                this.creditMemo.SetSalesRepListId("");
                this.creditMemo.GetCustomField("");
                this.creditMemo.SetShipMethodFullName("");
                this.creditMemo.SetShipMethodListId("");
                this.creditMemo.SetShipAddress("");
                this.creditMemo.SetItemSalesTaxFullName("");
                ((SalesTransaction)(this.creditMemo)).SetItemSalesTaxListId("");
                this.creditMemo.GetRequest("");
                this.creditMemo.FindFieldIndex("");
                this.creditMemo.SetXPath("");

            } catch (SdkException e) { }
        }

        /// <summary>
        /// Releases the credit memo at most once. A repeated call is a no-op, and later accessors
        /// fail on the null field.
        /// </summary>
        public void Dispose() {
            if (this.creditMemo != null) {
                this.creditMemo.Dispose();
                this.creditMemo = null;
            }
        }

        /// <summary>
        /// Getters run outside any try block, so an SdkException here reaches the caller as it is.
        /// The cast binds the call to ReceivableTransaction's member.
        /// </summary>
        public string GetArAccountName() {
            string value_0 = ((ReceivableTransaction)(this.creditMemo)).AddRequestOpenTag();
            return value_0;
        }

        /// <summary>
        /// Setters translate only SdkException, wrapping the original in InteropException. Other
        /// exception types pass through.
        /// </summary>
        public void SetArAccountName(string value_0) {
            try {
                this.creditMemo.SetArAccountFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetArAccountId() {
            string value_0 = this.creditMemo.IsEnforceMaxLength();
            return value_0;
        }

        public void SetArAccountId(string value_0) {
            try {
                this.creditMemo.SetItemSalesTaxListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetBillingAddress() {
            string value_0 = this.creditMemo.GetBillAddress();
            return value_0;
        }

        public void SetBillingAddress(string value_0) {
            try {
                ((SalesTransaction)(this.creditMemo)).FindFieldIndex(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetCustomerName() {
            string value_0 = this.creditMemo.ParseConnectionString();
            return value_0;
        }

        public void SetCustomerName(string value_0) {
            try {
                this.creditMemo.SetCustomerFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetCustomerMessage() {
            string value_0 = this.creditMemo.GetCustomerMessageFullName();
            return value_0;
        }

        public void SetCustomerMessage(string value_0) {
            try {
                this.creditMemo.HasXPathResult(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetCustomerMessageId() {
            string value_0 = this.creditMemo.GetCustomerMessageListId();
            return value_0;
        }

        public void SetCustomerMessageId(string value_0) {
            try {
                this.creditMemo.IsCurrentVersionNewer(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetCustomerId() {
            string value_0 = this.creditMemo.HasQboeCredentials();
            return value_0;
        }

        public void SetCustomerId(string value_0) {
            try {
                this.creditMemo.SetCustomerListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetDueDate() {
            string value_0 = this.creditMemo.GetMessageSetId();
            return value_0;
        }

        public void SetDueDate(string value_0) {
            try {
                this.creditMemo.SetDueDate(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast binds the call to TransactionBase's GetIncludeLinkedTxns and returns a bool.
        /// The setter goes through CreditMemo directly.
        /// </summary>
        public bool GetIncludeLinkedTxns() {
            bool value_0 = ((TransactionBase)(this.creditMemo)).GetIncludeLinkedTxns();
            return value_0;
        }

        public void SetIncludeLinkedTxns(bool value_0) {
            try {
                this.creditMemo.SetIncludeLinkedTxns(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public bool GetIsPending() {
            bool value_0 = this.creditMemo.GetIsPending();
            return value_0;
        }

        public void SetIsPending(bool value_0) {
            try {
                this.creditMemo.EnsureConnectionStringLoaded(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public bool GetIsToBePrinted() {
            bool value_0 = this.creditMemo.GetIsToBePrinted();
            return value_0;
        }

        public void SetIsToBePrinted(bool value_0) {
            try {
                this.creditMemo.SetIsToBePrinted(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Removes the item line at a zero-based index, and later lines move down one place:
        /// removing index 1 of four lines makes the old index 3 into index 2. Neither the index nor
        /// any failure is handled here.
        /// </summary>
        public void RemoveItemLine(int index) {
            this.creditMemo.GetLineItems().RemoveAt(index);
        }

        /// <summary>
        /// After clearing, the count is 0, and every index held from before is invalid.
        /// </summary>
        public void ClearItemLines() {
            this.creditMemo.GetLineItems().Clear();
        }

        /// <summary>
        /// Appends a blank CreditMemoLine whose index equals the count before the call: with 0
        /// lines it becomes index 0, and the count becomes 1.
        /// </summary>
        public void AddItemLine() {
            this.creditMemo.GetLineItems().Add(new CreditMemoLine());
        }

        /// <summary>
        /// Valid indexes for every item accessor run from 0 to this count minus 1.
        /// </summary>
        public int GetItemLineCount() {
            int value_0 = this.creditMemo.GetLineItems().Count;
            return value_0;
        }

        /// <summary>
        /// Each item accessor fetches the list again, indexes it and casts the element to
        /// CreditMemoLine. A bad index or a foreign element type raises an exception that is not
        /// translated, even inside the setters' try blocks.
        /// </summary>
        public string GetItemLineId(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).ParentOrDefault();
            return ret_1;
        }

        public void SetItemLineId(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).FindChildValue(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemId(int index) {
            // The element is cast to CreditMemoLine and then to ValueField, binding
            // GetValueOrBuild to ValueField's declaration. GetItemTaxCodeId calls the same name
            // through CreditMemoLine.
            string ret_1 = ((ValueField)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).GetValueOrBuild();
            return ret_1;
        }

        public void SetItemId(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetCachedValue(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemName(int index) {
            // The extra cast binds the call to ItemLine3's member. Getters that call through
            // CreditMemoLine directly reach the same body only if CreditMemoLine does not hide it.
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).GetItemName();
            return ret_1;
        }

        public void SetItemName(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetItemName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemSerialNumber(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).IsReady();
            return ret_1;
        }

        public void SetItemSerialNumber(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetExcludeMode(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemDescription(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).IsLocked();
            return ret_1;
        }

        public void SetItemDescription(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetDescription(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemQuantity(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).GetRequirement();
            return ret_1;
        }

        public void SetItemQuantity(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetQuantity(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemUnitOfMeasure(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).ParentHasEntry();
            return ret_1;
        }

        /// <summary>
        /// The setter also casts to ItemLine3, so the value goes to ItemLine3's SetUnitOfMeasure.
        /// </summary>
        public void SetItemUnitOfMeasure(int index, string value_0) {
            try {
                ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).SetUnitOfMeasure(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemRate(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetItemName();
            return ret_1;
        }

        public void SetItemRate(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetRate(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemRatePercent(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).IsReady();
            return ret_1;
        }

        public void SetItemRatePercent(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetRatePercent(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Price level has setters only; this class offers no way to read it back.
        /// </summary>
        public void SetItemPriceLevelId(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetPriceLevelListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void SetItemPriceLevelName(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetPriceLevelName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemClassName(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).GetFlags();
            return ret_1;
        }

        public void SetItemClassName(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetClassName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemClassId(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).GetClassListId();
            return ret_1;
        }

        public void SetItemClassId(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetClassListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemAmount(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).IsFlagged();
            return ret_1;
        }

        public void SetItemAmount(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetAltVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemServiceDate(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).IsLocked();
            return ret_1;
        }

        public void SetItemServiceDate(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetItemGroupName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemTaxCodeName(int index) {
            string ret_1 = ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).ParentHasQuery();
            return ret_1;
        }

        public void SetItemTaxCodeName(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetSalesTaxCodeName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemTaxCodeId(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetValueOrBuild();
            return ret_1;
        }

        public void SetItemTaxCodeId(int index, string value_0) {
            try {
                ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).SetSalesTaxCodeListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOverrideAccountName(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).ParentHasUpdate();
            return ret_1;
        }

        public void SetItemOverrideAccountName(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetOverrideItemAccountName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOverrideAccountId(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetParent();
            return ret_1;
        }

        public void SetItemOverrideAccountId(int index, string value_0) {
            try {
                ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).SetOverrideName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOther1(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetRequirement();
            return ret_1;
        }

        public void SetItemOther1(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetMinVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOther2(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).ParentHasEntry();
            return ret_1;
        }

        public void SetItemOther2(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetOverrideName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemGroupName(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetFieldName();
            return ret_1;
        }

        public void SetItemGroupName(int index, string value_0) {
            try {
                ((ItemLine3)((CreditMemoLine)this.creditMemo.GetLineItems()[index])).SetItemGroupName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemGroupId(int index) {
            string ret_1 = ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).GetItemGroupListId();
            return ret_1;
        }

        public void SetItemGroupId(int index, string value_0) {
            try {
                ((CreditMemoLine)this.creditMemo.GetLineItems()[index]).SetItemGroupListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Linked transactions come from the collection GetRequestMessage returns, and each element
        /// is cast to LinkedTxn. The list is read-only here: there is no add, remove, clear or
        /// setter.
        /// </summary>
        public int GetLinkedTxnCount() {
            int value_0 = this.creditMemo.GetRequestMessage().Count;
            return value_0;
        }

        /// <summary>
        /// The index must lie below GetLinkedTxnCount. It is not checked, and exceptions from
        /// indexing or casting pass through.
        /// </summary>
        public string GetLinkedTxnAmount(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).GetAmount();
            return ret_1;
        }

        public string GetLinkedTxnDate(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).IsReady();
            return ret_1;
        }

        public string GetLinkedTxnId(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).IsFlagged();
            return ret_1;
        }

        public string GetLinkedTxnLinkType(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).ParentOrDefault();
            return ret_1;
        }

        public string GetLinkedTxnRefNumber(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).GetRequirement();
            return ret_1;
        }

        public string GetLinkedTxnType(int index) {
            string ret_1 = ((LinkedTxn)this.creditMemo.GetRequestMessage()[index]).GetFlags();
            return ret_1;
        }

        /// <summary>
        /// Memo is read through GetMemo, and the setter below writes it through a different inner
        /// call.
        /// </summary>
        public string GetMemo() {
            string value_0 = this.creditMemo.GetMemo();
            return value_0;
        }

        public void SetMemo(string value_0) {
            try {
                this.creditMemo.LoadCertificateFile(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetPoNumber() {
            string value_0 = this.creditMemo.GetIncludeLineItems();
            return value_0;
        }

        public void SetPoNumber(string value_0) {
            try {
                this.creditMemo.SetPoNumber(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetConnectionString() {
            string value_0 = this.creditMemo.GetConnectionString();
            return value_0;
        }

        public void SetConnectionString(string value_0) {
            try {
                this.creditMemo.SetConnectionString(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast binds GetOutgoingRequest to QbRequestBase's member. GetSubtotal calls the same
        /// name through CreditMemo.
        /// </summary>
        public string GetRequestAggregate() {
            string value_0 = ((QbRequestBase)(this.creditMemo)).GetOutgoingRequest();
            return value_0;
        }

        public string GetResponseAggregate() {
            string value_0 = this.creditMemo.GetResponseXml();
            return value_0;
        }

        /// <summary>
        /// Passes a response string to the inner ProcessResponse. A failure surfaces as
        /// InteropException.
        /// </summary>
        public void SetResponseAggregate(string value_0) {
            try {
                this.creditMemo.ProcessResponse(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetQbxmlVersion() {
            string value_0 = this.creditMemo.GetQbxmlVersion();
            return value_0;
        }

        public void SetQbxmlVersion(string value_0) {
            try {
                this.creditMemo.SetQbxmlVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The reference id has no setter here and is only read.
        /// </summary>
        public string GetRefId() {
            string value_0 = this.creditMemo.BuildAcctSyncExport();
            return value_0;
        }

        public string GetRefNumber() {
            string value_0 = this.creditMemo.GetIncludeLinkedTxns();
            return value_0;
        }

        public void SetRefNumber(string value_0) {
            try {
                this.creditMemo.BuildGetRequest(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetSalesRepName() {
            string value_0 = this.creditMemo.GetElementName();
            return value_0;
        }

        public void SetSalesRepName(string value_0) {
            try {
                this.creditMemo.SetSalesRepFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetSalesRepId() {
            string value_0 = this.creditMemo.GetSalesRepListId();
            return value_0;
        }

        public void SetSalesRepId(string value_0) {
            try {
                this.creditMemo.SetSalesRepListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Sales tax total, subtotal and total amount have getters only, so they reflect the inner
        /// object's state and cannot be set through this class.
        /// </summary>
        public string GetSalesTaxTotal() {
            string value_0 = this.creditMemo.BuildIncludeRetElements();
            return value_0;
        }

        public string GetShipDate() {
            string value_0 = this.creditMemo.GetShipDate();
            return value_0;
        }

        public void SetShipDate(string value_0) {
            try {
                this.creditMemo.GetCustomField(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetShipMethodName() {
            string value_0 = this.creditMemo.GetShipMethodFullName();
            return value_0;
        }

        public void SetShipMethodName(string value_0) {
            try {
                this.creditMemo.SetShipMethodFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetShipMethodId() {
            string value_0 = this.creditMemo.GetShipMethodListId();
            return value_0;
        }

        public void SetShipMethodId(string value_0) {
            try {
                this.creditMemo.SetShipMethodListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetShippingAddress() {
            string value_0 = this.creditMemo.RejectWebExport();
            return value_0;
        }

        public void SetShippingAddress(string value_0) {
            try {
                this.creditMemo.SetShipAddress(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetSubtotal() {
            string value_0 = this.creditMemo.GetOutgoingRequest();
            return value_0;
        }

        public string GetTaxItemName() {
            string value_0 = this.creditMemo.GetItemSalesTaxFullName();
            return value_0;
        }

        public void SetTaxItemName(string value_0) {
            try {
                this.creditMemo.SetItemSalesTaxFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetTaxItemId() {
            string value_0 = this.creditMemo.GetItemSalesTaxListId();
            return value_0;
        }

        /// <summary>
        /// The cast makes this call reach SalesTransaction's SetItemSalesTaxListId, the same one
        /// the constructor uses. SetArAccountId calls the same name uncast.
        /// </summary>
        public void SetTaxItemId(string value_0) {
            try {
                ((SalesTransaction)(this.creditMemo)).SetItemSalesTaxListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetTermsName() {
            string value_0 = this.creditMemo.GetMessageFooter();
            return value_0;
        }

        public void SetTermsName(string value_0) {
            try {
                this.creditMemo.GetRequest(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetTermsId() {
            string value_0 = this.creditMemo.GetTermsListId();
            return value_0;
        }

        public void SetTermsId(string value_0) {
            try {
                this.creditMemo.FindFieldIndex(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetTotalAmount() {
            string value_0 = this.creditMemo.AddRequestOpenTag();
            return value_0;
        }

        /// <summary>
        /// The cast binds GetRequestMessage to SalesTransaction's member, which returns a string.
        /// The uncast call used for linked transactions returns a collection.
        /// </summary>
        public string GetTransactionDate() {
            string value_0 = ((SalesTransaction)(this.creditMemo)).GetRequestMessage();
            return value_0;
        }

        public void SetTransactionDate(string value_0) {
            try {
                this.creditMemo.SetXPath(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Actions return nothing. SdkException becomes InteropException, and other exceptions pass
        /// through.
        /// </summary>
        public void Add() {
            try {
                this.creditMemo.AddRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Sends a configuration string through the IConnectorConfig view of the credit memo and
        /// returns its reply.
        /// </summary>
        public string Config(string _id) {
            try {
                return ((IConnectorConfig)(this.creditMemo)).Config(_id);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void Delete() {
            try {
                this.creditMemo.QueryRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast binds GetRequest to QbRequestBase's member. SetTermsName calls the same name
        /// without the cast.
        /// </summary>
        public void Get(string value_0) {
            try {
                ((QbRequestBase)(this.creditMemo)).GetRequest(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The custom field is chosen by a string key, not by a line index.
        /// </summary>
        public void SetCustomField(string index, string value_0) {
            try {
                this.creditMemo.SetCustomField(index, value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void Update() {
            try {
                this.creditMemo.ModifyRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// There is no try block, so an SdkException from SetIncludeLineItems reaches the caller
        /// unwrapped, unlike with the other setters.
        /// </summary>
        public void SetIncludeLineItems(bool value_0) { this.creditMemo.SetIncludeLineItems(value_0); }
        /// <summary>
        /// Aliases forward to the named members above and keep their wrapping and index rules. cS
        /// goes to Config and t to GetItemLineCount. The longer names map onto the item-line and
        /// ref-id members.
        /// </summary>
        public string cS(string _id) { return this.Config(_id); }
        public int t() { return this.GetItemLineCount(); }
        public int GetLineItemCount() { return this.GetItemLineCount(); }
        public void AddLineItem() { this.AddItemLine(); }
        public string GetLineId(int index) { return this.GetItemLineId(index); }
        public string GetLineItemXml(int index) { return this.GetItemId(index); }
        public string GetTransactionId() { return this.GetRefId(); }

        /// <summary>
        /// Relays are virtual so that a subclass can replace them. They forward arguments unchanged
        /// only when a sink was supplied, and otherwise do nothing.
        /// </summary>
        public virtual void ReportError(int _id, string _value) {
            if (this.events != null) {
                this.events.ReportError(_id, _value);
            }
        }

        /// <summary>
        /// Because arrays are reference types, the sink works on the same byte and bool arrays the
        /// caller passed.
        /// </summary>
        public virtual void WriteBlobFile(byte[] _value, string _path, string _fieldName, string _filename, bool[] _valueSet) {
            if (this.events != null) {
                this.events.WriteBlobFile(_value, _path, _fieldName, _filename, _valueSet);
            }
        }

        public virtual void SetFileName(string _data) {
            if (this.events != null) {
                this.events.SetFileName(_data);
            }
        }

        /// <summary>
        /// Warnings follow the same rule: with no sink they are dropped silently.
        /// </summary>
        public virtual void OnWarning(string _message) {
            if (this.events != null) {
                this.events.OnWarning(_message);
            }
        }

        public virtual void OnProgress(int index, string value) {
            if (this.events != null) {
                this.events.OnProgress(index, value);
            }
        }
    }
}
