/*
 * Adapts one ItemReceiptTxn to IServerBase, forwarding each public member to one member of the
 * receipt or of an element in one of its three collections. These are expense lines (Entry
 * members), ItemLine3 item lines (Child members) and LinkedTxn records (Record members, read-only
 * here). The constructor builds the receipt with the proxy as both arguments, seeds a fixed
 * sequence of settings and swallows SdkException, and Dispose releases the receipt. Setters,
 * SetEnabled and the actions wrap SdkException in InteropException, while getters and collection
 * operations let exceptions pass. Callback methods forward to an optional IRecordTransformer.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// Members use receipt without a null check, so the proxy is usable only between a constructor
    /// that built the receipt and Dispose.
    /// </summary>
    internal class ServerProxy : IServerBase, IWarningSink, IBlobWriter, IDisposable
    {
        internal static int[] SharedIndices;
        /// <summary>
        /// Chains with a null transformer, so the callback methods below do nothing.
        /// </summary>
        public ServerProxy() : this(null)
        {
        }
        /// <summary>
        /// Created once in the constructor and nulled by Dispose; every accessor reads it directly.
        /// </summary>
        ItemReceiptTxn receipt = null;
        /// <summary>
        /// Optional receiver for the callbacks; each callback tests it for null first.
        /// </summary>
        IRecordTransformer transformer = null;
        public ServerProxy(IRecordTransformer recordTransformer)
        {
            // Set before the receipt is created, so it is available if the ItemReceiptTxn
            // constructor reaches back through the references it receives.
            transformer = recordTransformer;
            // SdkException from the constructor or any seeding call is swallowed, and the
            // remaining seeding calls are skipped. If the ItemReceiptTxn constructor threw,
            // receipt stays null and later members throw NullReferenceException.
            try
            {
                receipt = new ItemReceiptTxn(this, this);
                // Seeds the receipt in this order. The sequence includes IsCurrentVersionNewer("")
                // and GetRequest(""), the same members that SetDefaultTitle and SetDefaultCategory
                // later call with caller-supplied values.
                receipt.SetApAccountFullName("");
                receipt.SetApAccountListId("");
                // Starts the value read by IsEnabled at false.
                receipt.SetIncludeLinkedTxns(false);
                receipt.SetLinkToTxnId("");
                receipt.IsCurrentVersionNewer("");
                receipt.SetConnectionString("");
                receipt.SetRequestMode(0);
                receipt.SetRefNumber("");
                receipt.SetStatusText("");
                receipt.GetRequest("");
                receipt.SetVendorListId("");
            }
            catch (SdkException)
            {
            }
        }
        /// <summary>
        /// A second Dispose finds receipt null and does nothing; any other member called afterwards
        /// throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (receipt != null)
            {
                receipt.Dispose();
                receipt = null;
            }
        }
        /// <summary>
        /// No setter in this class writes this value; the read is not wrapped, so SdkException
        /// reaches the caller as is.
        /// </summary>
        public string GetName()
        {
            string RetVal = receipt.IsInternationalCountry();
            return RetVal;
        }
        public string GetPath()
        {
            string RetVal = receipt.GetConnectionMode();
            return RetVal;
        }
        /// <summary>
        /// Setters here forward Value unchanged and rethrow SdkException as a new InteropException
        /// built from it; other exception types pass through.
        /// </summary>
        public void SetPath(string Value)
        {
            try
            {
                receipt.SetApAccountFullName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetMode()
        {
            string RetVal = receipt.GetApAccountListId();
            return RetVal;
        }
        public void SetMode(string Value)
        {
            try
            {
                receipt.SetApAccountListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Entry members call receipt.GetExpenseLines() again each time. Index is unchecked, and
        /// remove, clear, add and count are not wrapped, so out-of-range indices fail with whatever
        /// the collection throws.
        /// </summary>
        public void RemoveEntry(int Index)
        {
            receipt.GetExpenseLines().RemoveAt(Index);
        }
        public void ClearEntries()
        {
            receipt.GetExpenseLines().Clear();
        }
        /// <summary>
        /// Appends a default ExpenseLine. With two lines, the new one is at index 2 and
        /// GetEntryCount returns 3, so its fields are set with index 2.
        /// </summary>
        public void AddEntry()
        {
            receipt.GetExpenseLines().Add(new ExpenseLine());
        }
        public int GetEntryCount()
        {
            int RetVal = receipt.GetExpenseLines().Count;
            return RetVal;
        }
        /// <summary>
        /// Each entry accessor casts the element at Index to ExpenseLine, which throws
        /// InvalidCastException for any other element type.
        /// </summary>
        public string GetEntryKey(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).ClearFlag();
            return RetVal;
        }
        public void SetEntryKey(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetAccountListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryValue(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetAccountFullName();
            return RetVal;
        }
        public void SetEntryValue(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetMinVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryAlias(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetValueOrBuild();
            return RetVal;
        }
        public void SetEntryAlias(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetOverrideName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// An int getter; SetEntryIndex writes an int through SetBillableStatus, and only the
        /// setter wraps SdkException.
        /// </summary>
        public int GetEntryIndex(int Index)
        {
            int RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetRequiredLevel();
            return RetVal;
        }
        public void SetEntryIndex(int Index, int Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetBillableStatus(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryLabel(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).ParentHasEntry();
            return RetVal;
        }
        public void SetEntryLabel(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetClassListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryOwner(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetRequirement();
            return RetVal;
        }
        public void SetEntryOwner(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetClassFullName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryNote(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetCategoryLevel();
            return RetVal;
        }
        public void SetEntryNote(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetCustomerListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryTag(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetCustomerFullName();
            return RetVal;
        }
        public void SetEntryTag(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetCustomerFullName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryTitle(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).ParentOrDefault();
            return RetVal;
        }
        /// <summary>
        /// Hands Value to FindChildValue and discards any result; SdkException is converted as in
        /// the other setters.
        /// </summary>
        public void SetEntryTitle(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).FindChildValue(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryFlag(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetParent();
            return RetVal;
        }
        public void SetEntryFlag(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetMemo(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryCode(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).GetTaxCodeListId();
            return RetVal;
        }
        public void SetEntryCode(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetTaxCodeListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryHint(int Index)
        {
            string RetVal = ((ExpenseLine)receipt.GetExpenseLines()[Index]).IsLocked();
            return RetVal;
        }
        public void SetEntryHint(int Index, string Value)
        {
            try
            {
                ((ExpenseLine)receipt.GetExpenseLines()[Index]).SetTaxCodeFullName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns the receipt's include-linked-transactions flag, which the constructor starts at
        /// false.
        /// </summary>
        public bool IsEnabled()
        {
            bool RetVal = receipt.GetIncludeLinkedTxns();
            return RetVal;
        }
        /// <summary>
        /// One of the few bool members here; it wraps SdkException like the string setters.
        /// </summary>
        public void SetEnabled(bool Value)
        {
            try
            {
                receipt.SetIncludeLinkedTxns(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Child members work on receipt.GetLineItems(), fetched on each call. Index is unchecked
        /// and the collection operations are not wrapped.
        /// </summary>
        public void RemoveChild(int Index)
        {
            receipt.GetLineItems().RemoveAt(Index);
        }
        public void ClearChildren()
        {
            receipt.GetLineItems().Clear();
        }
        /// <summary>
        /// Appends a default ItemLine3. With no lines, the new one is at index 0 and GetChildCount
        /// returns 1.
        /// </summary>
        public void AddChild()
        {
            receipt.GetLineItems().Add(new ItemLine3());
        }
        public int GetChildCount()
        {
            int RetVal = receipt.GetLineItems().Count;
            return RetVal;
        }
        /// <summary>
        /// Each child accessor casts the element at Index to ItemLine3, which throws
        /// InvalidCastException for any other type.
        /// </summary>
        public string GetChildKey(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).ParentOrDefault();
            return RetVal;
        }
        /// <summary>
        /// Value goes to FindChildValue, and any result is dropped.
        /// </summary>
        public void SetChildKey(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).FindChildValue(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The cast to ValueField selects that type's GetValueOrBuild. If ItemLine3 overrides it,
        /// this matches GetChildCategory; if ItemLine3 hides it with new, the base version runs
        /// here.
        /// </summary>
        public string GetChildValue(int Index)
        {
            string RetVal = ((ValueField)((ItemLine3)receipt.GetLineItems()[Index])).GetValueOrBuild();
            return RetVal;
        }
        public void SetChildValue(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetCachedValue(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildAlias(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetItemName();
            return RetVal;
        }
        public void SetChildAlias(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetItemName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildLabel(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).IsReady();
            return RetVal;
        }
        public void SetChildLabel(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetExcludeMode(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildNote(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).IsLocked();
            return RetVal;
        }
        public void SetChildNote(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetDescription(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildOwner(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetRequirement();
            return RetVal;
        }
        /// <summary>
        /// Value is passed to SetQuantity as a string, with no numeric parsing or range check in
        /// this class.
        /// </summary>
        public void SetChildOwner(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetQuantity(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildTitle(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).ParentHasEntry();
            return RetVal;
        }
        public void SetChildTitle(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetUnitOfMeasure(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildFlag(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetCost();
            return RetVal;
        }
        /// <summary>
        /// Cost is handed over as a string, unparsed and unchecked here.
        /// </summary>
        public void SetChildFlag(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetCost(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildCode(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).IsFlagged();
            return RetVal;
        }
        public void SetChildCode(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetAltVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildHint(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetCustomerName();
            return RetVal;
        }
        public void SetChildHint(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetCustomerName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildGroup(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetCustomerListId();
            return RetVal;
        }
        public void SetChildGroup(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetCustomerListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildRegion(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetFlags();
            return RetVal;
        }
        public void SetChildRegion(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetClassName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildStatus(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetClassListId();
            return RetVal;
        }
        public void SetChildStatus(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetClassListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildKind(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).ParentHasQuery();
            return RetVal;
        }
        public void SetChildKind(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetSalesTaxCodeName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Calls GetValueOrBuild on ItemLine3 directly, which can differ from the ValueField
        /// version used by GetChildValue when ItemLine3 hides that member.
        /// </summary>
        public string GetChildCategory(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetValueOrBuild();
            return RetVal;
        }
        public void SetChildCategory(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetSalesTaxCodeListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns an int from GetBillableStatusValue; SetChildPriority writes an int through
        /// SetBillableStatus and wraps SdkException.
        /// </summary>
        public int GetChildPriority(int Index)
        {
            int RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetBillableStatusValue();
            return RetVal;
        }
        public void SetChildPriority(int Index, int Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetBillableStatus(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildDetail(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).ParentHasUpdate();
            return RetVal;
        }
        public void SetChildDetail(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetOverrideItemAccountName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildRemark(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetParent();
            return RetVal;
        }
        public void SetChildRemark(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetOverrideName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildComment(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetItemGroupListId();
            return RetVal;
        }
        public void SetChildComment(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetItemGroupListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetChildExtra(int Index)
        {
            string RetVal = ((ItemLine3)receipt.GetLineItems()[Index]).GetFieldName();
            return RetVal;
        }
        public void SetChildExtra(int Index, string Value)
        {
            try
            {
                ((ItemLine3)receipt.GetLineItems()[Index]).SetItemGroupName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Record members read receipt.GetRootElementName() and cast its elements to LinkedTxn.
        /// This class offers count and reads only, with no add, remove or set, and nothing is
        /// wrapped.
        /// </summary>
        public int GetRecordCount()
        {
            int RetVal = receipt.GetRootElementName().Count;
            return RetVal;
        }
        /// <summary>
        /// Valid indices run from 0 to GetRecordCount() minus 1. With three records, index 3 is out
        /// of range and fails with whatever the collection throws.
        /// </summary>
        public string GetRecordName(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).GetAmount();
            return RetVal;
        }
        public string GetRecordPath(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).IsReady();
            return RetVal;
        }
        public string GetRecordMode(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).IsFlagged();
            return RetVal;
        }
        public string GetRecordOwner(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).ParentOrDefault();
            return RetVal;
        }
        public string GetRecordLabel(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).GetRequirement();
            return RetVal;
        }
        public string GetRecordTitle(int Index)
        {
            string RetVal = ((LinkedTxn)receipt.GetRootElementName()[Index]).GetFlags();
            return RetVal;
        }
        /// <summary>
        /// Writes the link-to-transaction id, which the constructor seeds with an empty string.
        /// </summary>
        public void SetDefaultName(string Value)
        {
            try
            {
                receipt.SetLinkToTxnId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultTitle()
        {
            string RetVal = receipt.IsDebugTrace();
            return RetVal;
        }
        /// <summary>
        /// Calls IsCurrentVersionNewer with Value and discards any result; the constructor made the
        /// same call with an empty string.
        /// </summary>
        public void SetDefaultTitle(string Value)
        {
            try
            {
                receipt.IsCurrentVersionNewer(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reads the connection string that SetDefaultMode writes and the constructor seeds with an
        /// empty string.
        /// </summary>
        public string GetDefaultMode()
        {
            string RetVal = receipt.GetConnectionString();
            return RetVal;
        }
        public void SetDefaultMode(string Value)
        {
            try
            {
                receipt.SetConnectionString(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns the outgoing request text, and GetDefaultHost returns the response XML; neither
        /// call is wrapped.
        /// </summary>
        public string GetDefaultUrl()
        {
            string RetVal = receipt.GetOutgoingRequest();
            return RetVal;
        }
        public string GetDefaultHost()
        {
            string RetVal = receipt.GetResponseXml();
            return RetVal;
        }
        /// <summary>
        /// Hands Value to ProcessResponse and converts an SdkException from it.
        /// </summary>
        public void SetDefaultEndpoint(string Value)
        {
            try
            {
                receipt.ProcessResponse(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultSignature()
        {
            string RetVal = receipt.GetQbxmlVersion();
            return RetVal;
        }
        /// <summary>
        /// Forwards Value to SetQbxmlVersion; GetDefaultSignature reads GetQbxmlVersion.
        /// </summary>
        public void SetDefaultBinding(string Value)
        {
            try
            {
                receipt.SetQbxmlVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultFlag()
        {
            string RetVal = receipt.AddRequestOpenTag();
            return RetVal;
        }
        public string GetDefaultStatus()
        {
            string RetVal = receipt.ModRequestCloseTag();
            return RetVal;
        }
        /// <summary>
        /// Writes the ref number, seeded with an empty string by the constructor; GetDefaultStatus
        /// above reads a different member.
        /// </summary>
        public void SetDefaultStatus(string Value)
        {
            try
            {
                receipt.SetRefNumber(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultKind()
        {
            string RetVal = receipt.GetRequestMessage();
            return RetVal;
        }
        /// <summary>
        /// Writes the status text, also seeded with an empty string.
        /// </summary>
        public void SetDefaultKind(string Value)
        {
            try
            {
                receipt.SetStatusText(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultCategory()
        {
            string RetVal = receipt.GetMessageSetId();
            return RetVal;
        }
        /// <summary>
        /// Calls receipt.GetRequest(Value) without a cast, unlike Apply, which goes through
        /// QbRequestBase. The two reach the same member unless ItemReceiptTxn hides it with new.
        /// </summary>
        public void SetDefaultCategory(string Value)
        {
            try
            {
                receipt.GetRequest(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultGroup()
        {
            string RetVal = receipt.IsQbpos();
            return RetVal;
        }
        /// <summary>
        /// Writes the vendor list id, seeded with an empty string by the constructor.
        /// </summary>
        public void SetDefaultGroup(string Value)
        {
            try
            {
                receipt.SetVendorListId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reset, Commit, Apply and Flush forward to AddRequest, QueryRequest, GetRequest and
        /// ModifyRequest and wrap SdkException; no call order is enforced here.
        /// </summary>
        public void Reset()
        {
            try
            {
                receipt.AddRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reaches t(string) through IConnectorConfig; the cast throws InvalidCastException if
        /// receipt does not implement it.
        /// </summary>
        public string Translate(string Modifiers)
        {
            try
            {
                return ((IConnectorConfig)receipt).t(Modifiers);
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
                receipt.QueryRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The cast binds GetRequest to QbRequestBase's member, so the base version runs if
        /// ItemReceiptTxn declares its own with new.
        /// </summary>
        public void Apply(string Value)
        {
            try
            {
                ((QbRequestBase)receipt).GetRequest(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Passes Name and Value unchanged to SetCustomField.
        /// </summary>
        public void Merge(string Name, string Value)
        {
            try
            {
                receipt.SetCustomField(Name, Value);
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
                receipt.ModifyRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// These virtual callbacks forward their arguments unchanged to transformer and do nothing
        /// when it is null; a subclass can override them.
        /// </summary>
        public virtual void ReportError(int iError, string strError)
        {
            if (transformer != null)
                transformer.ReportError(iError, strError);
        }
        /// <summary>
        /// result is an array reference, so values the transformer writes into it reach the
        /// original caller.
        /// </summary>
        public virtual void WriteBlobFile(byte[] imgpos, string fname, string para, string img, bool[] result)
        {
            if (transformer != null)
                transformer.WriteBlobFile(imgpos, fname, para, img, result);
        }
        public virtual void SetFileName(string strMessage)
        {
            if (transformer != null)
                transformer.SetFileName(strMessage);
        }
        public virtual void OnWarning(string strMessage)
        {
            if (transformer != null)
                transformer.OnWarning(strMessage);
        }
        public virtual void OnProgress(int iProgress, string strMessage)
        {
            if (transformer != null)
                transformer.OnProgress(iProgress, strMessage);
        }
    }
}
