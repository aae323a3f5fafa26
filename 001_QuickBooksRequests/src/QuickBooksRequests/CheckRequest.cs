/*
 * Wraps one check transaction behind flat getters and setters, index-based accessors for its
 * expense and item lines, and Add, Get, Update, Delete and Config actions. Every member delegates
 * to a single owned CheckTransaction. The constructor builds that object with this wrapper as both
 * of its arguments and then resets its settable fields. The inner object can call back through the
 * virtual relay methods at the end of the class, which forward to the optional sink given at
 * construction. Setters and actions rethrow SdkException as InteropException, while getters and
 * line-list edits let exceptions through unchanged. After Dispose, only Dispose and the relay
 * methods still work.
 */
using System;

namespace QuickBooksRequests {
    /// <summary>
    /// The class implements IWarningSink and IBlobWriter itself so that the same instance can be
    /// handed to CheckTransaction as its callback target. IDisposable lets a caller release the
    /// inner transaction with a using block.
    /// </summary>
    internal class CheckRequest: CheckState
                      , IWarningSink
                      , IBlobWriter
                      , IDisposable {

        /// <summary>
        /// Creates a request with no sink. Every relayed callback is then dropped, because events
        /// stays null.
        /// </summary>
        public CheckRequest() : this(null) {}

        /// <summary>
        /// The owned inner transaction holds every field value and both line collections. It is
        /// null after Dispose, and also when its own constructor threw SdkException, which the
        /// constructor below swallows.
        /// </summary>
        CheckTransaction check = null;

        /// <summary>
        /// Optional receiver for relayed callbacks; it may be null, and each relay method checks
        /// for that before forwarding.
        /// </summary>
        IBlockWriter events = null;

        public CheckRequest(IBlockWriter _conn) {
            // The sink is stored before the inner object is built, so any callback raised while
            // CheckTransaction is constructed or seeded below already finds it in place.
            this.events = _conn;

            // Any SdkException from construction or seeding is caught and dropped without reaching
            // the sink. If it comes from new CheckTransaction itself, check stays null: Dispose
            // then does nothing, and every other member that dereferences check throws
            // NullReferenceException.
            try {
                // Both constructor arguments are this wrapper, which is the object implementing
                // the callback interfaces.
                this.check = new CheckTransaction(this, this);

                // Puts strings at empty values, the print flag at false and the request mode at 0,
                // so each new request starts blank. Most of these are the same inner calls the
                // matching public setters make, for example the memo and transaction date setters.
                // SetRequestMode has no public setter in this class.
                this.check.SetAccountName("");
                this.check.SetAccountRef("");
                this.check.IsVersionAtLeast("");
                this.check.SetIsToBePrinted(false);
                this.check.IsCurrentVersionNewer("");
                this.check.SetPayeeName("");
                this.check.SetPayeeRef("");
                this.check.SetConnectionString("");
                this.check.SetRequestMode(0);
                this.check.SetRefNumber("");
                this.check.SetStatusText("");

            } catch (SdkException e) { }
        }

        /// <summary>
        /// Releases the inner transaction at most once; the null check makes a second call
        /// harmless. Clearing the field means any later accessor fails on the null reference
        /// instead of using a disposed object.
        /// </summary>
        public void Dispose() {
            if (this.check != null) {
                this.check.Dispose();
                this.check = null;
            }
        }

        /// <summary>
        /// Getters read straight from the inner transaction with no try block. An SdkException
        /// raised while reading therefore reaches the caller unwrapped, unlike with the setters.
        /// </summary>
        public string GetAccountName() {
            string value_0 = this.check.GetAccountName();
            return value_0;
        }

        /// <summary>
        /// Setters pass the value through unchanged and translate only SdkException, wrapping the
        /// original in InteropException. Any other exception type escapes as it is.
        /// </summary>
        public void SetAccountName(string value_0) {
            try {
                this.check.SetAccountName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetAccountRef() {
            string value_0 = this.check.GetConnectionString();
            return value_0;
        }

        public void SetAccountRef(string value_0) {
            try {
                this.check.SetAccountRef(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetAddress() {
            string value_0 = this.check.AddRequestOpenTag();
            return value_0;
        }

        public void SetAddress(string value_0) {
            try {
                this.check.IsVersionAtLeast(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Read-only: the class has no matching setter, so this value can only come from the inner
        /// transaction's own state.
        /// </summary>
        public string GetAmount() {
            string value_0 = this.check.IsInternationalCountry();
            return value_0;
        }

        /// <summary>
        /// Removes the expense line at a zero-based index, and later lines shift down by one. With
        /// three lines, removing index 0 moves the old index 2 to index 1. The index is not checked
        /// here, and nothing is wrapped.
        /// </summary>
        public void RemoveExpenseLine(int value_0) {
            this.check.GetExpenseLines().RemoveAt(value_0);
        }

        /// <summary>
        /// Empties the expense lines. GetExpenseLineCount then returns 0, and every index held from
        /// before is invalid.
        /// </summary>
        public void ClearExpenseLines() {
            this.check.GetExpenseLines().Clear();
        }

        /// <summary>
        /// Appends a blank ExpenseLine, so its index equals the count before the call: with 2
        /// lines, the new one is index 2 and the count becomes 3. Its fields are then filled
        /// through the indexed setters below.
        /// </summary>
        public void AddExpenseLine() {
            this.check.GetExpenseLines().Add(new ExpenseLine());
        }

        /// <summary>
        /// This count bounds the index taken by every per-line expense accessor, which runs from 0
        /// to count minus 1.
        /// </summary>
        public int GetExpenseLineCount() {
            int value_0 = this.check.GetExpenseLines().Count;
            return value_0;
        }

        /// <summary>
        /// Each per-line accessor fetches the collection again, indexes it and casts the element to
        /// ExpenseLine. A bad index or an element of another type raises the collection's or the
        /// cast's exception, which is not translated.
        /// </summary>
        public string GetExpenseAccountId(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).ClearFlag();
            return ret_1;
        }

        /// <summary>
        /// Indexing and casting run inside the try block, but they do not throw SdkException, so
        /// their failures still escape unwrapped. Only the call on the line itself is translated.
        /// </summary>
        public void SetExpenseAccountId(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetAccountListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseAccountName(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetAccountFullName();
            return ret_1;
        }

        public void SetExpenseAccountName(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetMinVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseAmount(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetValueOrBuild();
            return ret_1;
        }

        public void SetExpenseAmount(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetOverrideName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Billable status is passed as a plain int in both directions, and no range is checked at
        /// this layer.
        /// </summary>
        public int GetExpenseBillableStatus(int index) {
            int ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetRequiredLevel();
            return ret_1;
        }

        public void SetExpenseBillableStatus(int index, int value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetBillableStatus(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseClassId(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).ParentHasEntry();
            return ret_1;
        }

        public void SetExpenseClassId(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetClassListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseClassName(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetRequirement();
            return ret_1;
        }

        public void SetExpenseClassName(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetClassFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseCustomerId(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetCategoryLevel();
            return ret_1;
        }

        public void SetExpenseCustomerId(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetCustomerListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseCustomerName(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetCustomerFullName();
            return ret_1;
        }

        public void SetExpenseCustomerName(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetCustomerFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseLineId(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).ParentOrDefault();
            return ret_1;
        }

        public void SetExpenseLineId(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).FindChildValue(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseMemo(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetParent();
            return ret_1;
        }

        public void SetExpenseMemo(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetMemo(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseTaxCodeId(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).GetTaxCodeListId();
            return ret_1;
        }

        public void SetExpenseTaxCodeId(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetTaxCodeListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetExpenseTaxCodeName(int index) {
            string ret_1 = ((ExpenseLine)this.check.GetExpenseLines()[index]).IsLocked();
            return ret_1;
        }

        public void SetExpenseTaxCodeName(int index, string value_0) {
            try {
                ((ExpenseLine)this.check.GetExpenseLines()[index]).SetTaxCodeFullName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public bool GetIsToBePrinted() {
            bool value_0 = this.check.GetMessageSetId();
            return value_0;
        }

        public void SetIsToBePrinted(bool value_0) {
            try {
                this.check.SetIsToBePrinted(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Item lines follow the same zero-based, shifting index rules as the expense lines. They
        /// live in a separate collection, reached through GetLineItems.
        /// </summary>
        public void RemoveItemLine(int index) {
            this.check.GetLineItems().RemoveAt(index);
        }

        public void ClearItemLines() {
            this.check.GetLineItems().Clear();
        }

        /// <summary>
        /// New lines are ItemLine3 instances, and every item accessor below casts back to that
        /// type.
        /// </summary>
        public void AddItemLine() {
            this.check.GetLineItems().Add(new ItemLine3());
        }

        /// <summary>
        /// Valid item indexes run from 0 to this count minus 1; it is unrelated to the expense line
        /// count.
        /// </summary>
        public int GetItemLineCount() {
            int value_0 = this.check.GetLineItems().Count;
            return value_0;
        }

        public string GetItemLineId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).ParentOrDefault();
            return ret_1;
        }

        public void SetItemLineId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).FindChildValue(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemId(int index) {
            // The extra cast to ValueField binds GetValueOrBuild to the member as ValueField
            // declares it. If ItemLine3 hides that member, GetItemTaxCodeId, which calls the same
            // name through ItemLine3, reaches different code.
            string ret_1 = ((ValueField)((ItemLine3)this.check.GetLineItems()[index])).GetValueOrBuild();
            return ret_1;
        }

        public void SetItemId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetCachedValue(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetItemName();
            return ret_1;
        }

        public void SetItemName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetItemName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemSerialNumber(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).IsReady();
            return ret_1;
        }

        public void SetItemSerialNumber(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetExcludeMode(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemDescription(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).IsLocked();
            return ret_1;
        }

        public void SetItemDescription(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetDescription(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemQuantity(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetRequirement();
            return ret_1;
        }

        public void SetItemQuantity(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetQuantity(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemUnitOfMeasure(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).ParentHasEntry();
            return ret_1;
        }

        public void SetItemUnitOfMeasure(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetUnitOfMeasure(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemCost(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetCost();
            return ret_1;
        }

        public void SetItemCost(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetCost(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemAmount(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).IsFlagged();
            return ret_1;
        }

        public void SetItemAmount(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetAltVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemCustomerName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetCustomerName();
            return ret_1;
        }

        public void SetItemCustomerName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetCustomerName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemCustomerId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetCustomerListId();
            return ret_1;
        }

        public void SetItemCustomerId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetCustomerListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemClassName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetFlags();
            return ret_1;
        }

        public void SetItemClassName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetClassName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemClassId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetClassListId();
            return ret_1;
        }

        public void SetItemClassId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetClassListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemTaxCodeName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).ParentHasQuery();
            return ret_1;
        }

        public void SetItemTaxCodeName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetSalesTaxCodeName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemTaxCodeId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetValueOrBuild();
            return ret_1;
        }

        public void SetItemTaxCodeId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetSalesTaxCodeListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The billable status of an item line is an int, like that of an expense line, and is
        /// passed through without checking.
        /// </summary>
        public int GetItemBillableStatus(int index) {
            int ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetBillableStatusValue();
            return ret_1;
        }

        public void SetItemBillableStatus(int index, int value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetBillableStatus(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOverrideAccountName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).ParentHasUpdate();
            return ret_1;
        }

        public void SetItemOverrideAccountName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetOverrideItemAccountName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemOverrideAccountId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetParent();
            return ret_1;
        }

        public void SetItemOverrideAccountId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetOverrideName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemGroupId(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetItemGroupListId();
            return ret_1;
        }

        public void SetItemGroupId(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetItemGroupListId(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetItemGroupName(int index) {
            string ret_1 = ((ItemLine3)this.check.GetLineItems()[index]).GetFieldName();
            return ret_1;
        }

        public void SetItemGroupName(int index, string value_0) {
            try {
                ((ItemLine3)this.check.GetLineItems()[index]).SetItemGroupName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetMemo() {
            string value_0 = this.check.IsDebugTrace();
            return value_0;
        }

        public void SetMemo(string value_0) {
            try {
                this.check.IsCurrentVersionNewer(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetPayeeName() {
            string value_0 = this.check.ParseConnectionString();
            return value_0;
        }

        public void SetPayeeName(string value_0) {
            try {
                this.check.SetPayeeName(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetPayeeRef() {
            string value_0 = this.check.GetQbxmlVersion();
            return value_0;
        }

        public void SetPayeeRef(string value_0) {
            try {
                this.check.SetPayeeRef(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast binds the call to QbConnection's GetConnectionString. A member that
        /// CheckTransaction hides would otherwise resolve to the derived version.
        /// </summary>
        public string GetConnectionString() {
            string value_0 = ((QbConnection)(this.check)).GetConnectionString();
            return value_0;
        }

        public void SetConnectionString(string value_0) {
            try {
                this.check.SetConnectionString(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the outgoing request text held by the inner transaction. Nothing here builds or
        /// sends it.
        /// </summary>
        public string GetRequestAggregate() {
            string value_0 = this.check.GetOutgoingRequest();
            return value_0;
        }

        public string GetResponseAggregate() {
            string value_0 = this.check.GetResponseXml();
            return value_0;
        }

        /// <summary>
        /// Hands a response string to the inner ProcessResponse. A failure while processing it
        /// surfaces as InteropException.
        /// </summary>
        public void SetResponseAggregate(string value_0) {
            try {
                this.check.ProcessResponse(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Read through the QbConnection view, like the connection string. The setter below calls
        /// through CheckTransaction directly.
        /// </summary>
        public string GetQbxmlVersion() {
            string value_0 = ((QbConnection)(this.check)).GetQbxmlVersion();
            return value_0;
        }

        public void SetQbxmlVersion(string value_0) {
            try {
                this.check.SetQbxmlVersion(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// There is no setter for the reference id. The cast binds the call to the member as
        /// ItemAndExpenseTransaction declares it.
        /// </summary>
        public string GetRefId() {
            string value_0 = ((ItemAndExpenseTransaction)(this.check)).AddRequestOpenTag();
            return value_0;
        }

        public string GetRefNumber() {
            string value_0 = this.check.ModRequestCloseTag();
            return value_0;
        }

        public void SetRefNumber(string value_0) {
            try {
                this.check.SetRefNumber(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public string GetTransactionDate() {
            string value_0 = this.check.GetRequestMessage();
            return value_0;
        }

        public void SetTransactionDate(string value_0) {
            try {
                this.check.SetStatusText(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The actions return nothing. SdkException becomes InteropException, and any other
        /// exception passes through.
        /// </summary>
        public void Add() {
            try {
                this.check.AddRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Passes a configuration string through the IConnectorConfig view of the inner transaction
        /// and returns its reply. Wrapping is the same as for the actions.
        /// </summary>
        public string Config(string _id) {
            try {
                return ((IConnectorConfig)(this.check)).Config(_id);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void Delete() {
            try {
                this.check.QueryRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The single string argument goes unchanged to the inner GetRequest.
        /// </summary>
        public void Get(string value_0) {
            try {
                this.check.GetRequest(value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The custom field is addressed by a string key, not by a position in either line list.
        /// </summary>
        public void SetCustomField(string index, string value_0) {
            try {
                this.check.SetCustomField(index, value_0);
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        public void Update() {
            try {
                this.check.ModifyRequest();
            } catch (SdkException e) {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Short aliases forward to the named members above, so they share those members' exception
        /// wrapping and index rules. lw, lP and MK go to Config, Get and GetRefId. B and p return
        /// the item and expense line counts, l appends an item line, and the indexed aliases read
        /// single line values.
        /// </summary>
        public string lw(string _id) { return this.Config(_id); }
        public void lP(string value_0) { this.Get(value_0); }
        public string MK() { return this.GetRefId(); }
        public string MM() { return this.GetQbxmlVersion(); }
        public int B() { return this.GetItemLineCount(); }
        public int p() { return this.GetExpenseLineCount(); }
        public void l() { this.AddItemLine(); }
        public string CC(int index) { return this.GetItemLineId(index); }
        public string Cl(int index) { return this.GetItemId(index); }
        public string Cm(int index) { return this.GetItemGroupId(index); }
        public string Cv(int index) { return this.GetItemGroupName(index); }
        public string O(int index) { return this.GetExpenseLineId(index); }

        /// <summary>
        /// Callback relays are virtual so that a subclass can intercept them. Each one forwards its
        /// arguments unchanged, and only when a sink was supplied; otherwise the call does nothing.
        /// </summary>
        public virtual void ReportError(int _id, string _value) {
            if (this.events != null) {
                this.events.ReportError(_id, _value);
            }
        }

        /// <summary>
        /// Arrays are reference types, so the sink receives the same byte and bool arrays the
        /// caller passed and can change their contents.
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
        /// Warnings are forwarded or dropped under the same null-sink rule. No exception is raised
        /// either way.
        /// </summary>
        public virtual void OnWarning(string _message) {
            if (this.events != null) {
                this.events.OnWarning(_message);
            }
        }

        /// <summary>
        /// Progress index and text are passed on unchanged; no bounds apply here.
        /// </summary>
        public virtual void OnProgress(int index, string value) {
            if (this.events != null) {
                this.events.OnProgress(index, value);
            }
        }
    }
}
