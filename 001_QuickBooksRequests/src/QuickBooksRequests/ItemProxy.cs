/*
 * Adapts one JournalEntryTxn to IItemBase. Each public member forwards to one member of the
 * transaction, or of a JournalEntryLine in its line collection, under a public name that does not
 * follow the member it reaches. The constructor builds the transaction with the proxy as both
 * arguments, seeds a few settings and swallows SdkException, and Dispose releases the transaction.
 * Setters and actions rethrow SdkException as InteropException, while getters and collection
 * operations catch nothing. Callback methods forward to an optional IRecordReader.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// No member checks entry for null, so calls are valid only between a constructor that built
    /// the transaction and Dispose.
    /// </summary>
    internal class ItemProxy : IItemBase, IWarningSink, IBlobWriter, IDisposable
    {
        /// <summary>
        /// Chains with a null reader, so the callback methods do nothing.
        /// </summary>
        public ItemProxy() : this(null)
        {
        }
        /// <summary>
        /// Built once by the constructor and nulled by Dispose.
        /// </summary>
        JournalEntryTxn entry = null;
        IRecordReader reader = null;
        public ItemProxy(IRecordReader recordReader)
        {
            // Assigned before the transaction exists, so it is already set if the JournalEntryTxn
            // constructor uses the references passed to it.
            reader = recordReader;
            // An SdkException from the constructor or a seeding call ends the sequence silently.
            // If construction itself failed, entry stays null and later members throw
            // NullReferenceException.
            try
            {
                entry = new JournalEntryTxn(this, this);
                // Seeds the adjustment flag with 0, the connection string and ref number with
                // empty strings, the request mode with 0 and the transaction date with an empty
                // string, in this order.
                entry.SetIsAdjustment(0);
                entry.SetConnectionString("");
                entry.SetRequestMode(0);
                entry.SetRefNumber("");
                entry.SetTransactionDate("");
            }
            catch (SdkException)
            {
            }
        }
        /// <summary>
        /// Nulling the field after disposal makes a repeated Dispose do nothing; other members used
        /// afterwards throw NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (entry != null)
            {
                entry.Dispose();
                entry = null;
            }
        }
        /// <summary>
        /// Reads without a try block, so an SdkException from HasQboeCredentials reaches the caller
        /// unwrapped.
        /// </summary>
        public int GetRevision()
        {
            int RetVal = entry.HasQboeCredentials();
            return RetVal;
        }
        public void SetRevision(int Value)
        {
            try
            {
                entry.SetIsAdjustment(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Line members call entry.ModRequestCloseTag() again each time and treat its result as a
        /// positional collection. Index is unchecked, and removal, clearing and adding are not
        /// wrapped.
        /// </summary>
        public void RemoveItem(int Index)
        {
            entry.ModRequestCloseTag().RemoveAt(Index);
        }
        public void ClearItems()
        {
            entry.ModRequestCloseTag().Clear();
        }
        /// <summary>
        /// Appends a default JournalEntryLine. With three lines, the new one sits at index 3 and
        /// GetItemCount returns 4.
        /// </summary>
        public void AddItem()
        {
            entry.ModRequestCloseTag().Add(new JournalEntryLine());
        }
        public int GetItemCount()
        {
            int RetVal = entry.ModRequestCloseTag().Count;
            return RetVal;
        }
        /// <summary>
        /// Each line accessor casts the element at Index to JournalEntryLine. An element of another
        /// type makes the cast throw InvalidCastException, and a getter never converts
        /// SdkException.
        /// </summary>
        public string GetItemKey(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).GetAccountId();
            return RetVal;
        }
        public void SetItemKey(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetElementName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemValue(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).IsLocked();
            return RetVal;
        }
        public void SetItemValue(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetAccountName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemLabel(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).GetCategoryLevel();
            return RetVal;
        }
        public void SetItemLabel(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetAmount(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns an int taken from IsReady; SetItemIndex writes an int through SetBillableStatus.
        /// </summary>
        public int GetItemIndex(int Index)
        {
            int RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).IsReady();
            return RetVal;
        }
        public void SetItemIndex(int Index, int Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetBillableStatus(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemOwner(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).ParentOrDefault();
            return RetVal;
        }
        public void SetItemOwner(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetClassId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemNote(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).Lock();
            return RetVal;
        }
        public void SetItemNote(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetMinVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemTag(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).ParentHasUpdate();
            return RetVal;
        }
        public void SetItemTag(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetEntityId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemTitle(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).GetRequirement();
            return RetVal;
        }
        public void SetItemTitle(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetEntityName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The extra cast to AddModField selects that type's ParentOrDefault. If JournalEntryLine
        /// overrides the member, this returns the same as GetItemOwner; if it hides it with new,
        /// the base version runs.
        /// </summary>
        public string GetItemAlias(int Index)
        {
            string RetVal = ((AddModField)((JournalEntryLine)entry.ModRequestCloseTag()[Index])).ParentOrDefault();
            return RetVal;
        }
        /// <summary>
        /// Passes Value to FindChildValue; any result is discarded, and only SdkException is
        /// converted.
        /// </summary>
        public void SetItemAlias(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).FindChildValue(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// An int read from Flag; SetItemPriority writes an int through SetJournalLineType.
        /// </summary>
        public int GetItemPriority(int Index)
        {
            int RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).Flag();
            return RetVal;
        }
        public void SetItemPriority(int Index, int Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetJournalLineType(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemDetail(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).GetValueOrBuild();
            return RetVal;
        }
        public void SetItemDetail(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetMemo(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemRemark(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).GetFlags();
            return RetVal;
        }
        public void SetItemRemark(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetAltVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemComment(int Index)
        {
            string RetVal = ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).MarkReady();
            return RetVal;
        }
        public void SetItemComment(int Index, string Value)
        {
            try
            {
                ((JournalEntryLine)entry.ModRequestCloseTag()[Index]).SetExcludeMode(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Sets the transaction's connection string, which the constructor seeds with an empty
        /// string.
        /// </summary>
        public void SetDefaultName(string Value)
        {
            try
            {
                entry.SetConnectionString(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns the outgoing request text, and GetDefaultMode below returns the response XML;
        /// neither catches exceptions.
        /// </summary>
        public string GetDefaultTitle()
        {
            string RetVal = entry.GetOutgoingRequest();
            return RetVal;
        }
        public string GetDefaultMode()
        {
            string RetVal = entry.GetResponseXml();
            return RetVal;
        }
        /// <summary>
        /// Hands Value to ProcessResponse and wraps an SdkException it throws.
        /// </summary>
        public void SetDefaultEndpoint(string Value)
        {
            try
            {
                entry.ProcessResponse(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public void SetDefaultBinding(string Value)
        {
            try
            {
                entry.SetQbxmlVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultFlag()
        {
            string RetVal = entry.GetIncludeLinkedTxns();
            return RetVal;
        }
        public string GetDefaultStatus()
        {
            string RetVal = entry.GetIncludeLineItems();
            return RetVal;
        }
        /// <summary>
        /// Writes the ref number, which the constructor seeds with an empty string;
        /// GetDefaultStatus reads GetIncludeLineItems, a separate member.
        /// </summary>
        public void SetDefaultStatus(string Value)
        {
            try
            {
                entry.SetRefNumber(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetDefaultKind()
        {
            string RetVal = entry.IsDebugTrace();
            return RetVal;
        }
        /// <summary>
        /// Writes the transaction date, which the constructor seeds with an empty string.
        /// </summary>
        public void SetDefaultKind(string Value)
        {
            try
            {
                entry.SetTransactionDate(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reset, Commit, Apply and Flush forward to AddRequest, QueryRequest, GetRequest and
        /// ModifyRequest, with no ordering enforced here.
        /// </summary>
        public void Reset()
        {
            try
            {
                entry.AddRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reaches t(string) through IConnectorConfig; the cast throws InvalidCastException if
        /// entry does not implement it.
        /// </summary>
        public string Translate(string Modifiers)
        {
            try
            {
                return ((IConnectorConfig)entry).t(Modifiers);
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
                entry.QueryRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public void Apply(string Value)
        {
            try
            {
                entry.GetRequest(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Forwards Name and Value unchanged to SetCustomField.
        /// </summary>
        public void Merge(string Name, string Value)
        {
            try
            {
                entry.SetCustomField(Name, Value);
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
                entry.ModifyRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// These virtual callbacks forward their arguments unchanged to reader and do nothing when
        /// it is null; a subclass can override them.
        /// </summary>
        public virtual void ReportError(int iError, string strError)
        {
            if (reader != null)
                reader.ReportError(iError, strError);
        }
        /// <summary>
        /// Because result is an array, any element the reader sets is visible to the original
        /// caller.
        /// </summary>
        public virtual void WriteBlobFile(byte[] imgpos, string fname, string para, string img, bool[] result)
        {
            if (reader != null)
                reader.WriteBlobFile(imgpos, fname, para, img, result);
        }
        public virtual void SetFileName(string strMessage)
        {
            if (reader != null)
                reader.SetFileName(strMessage);
        }
        public virtual void OnWarning(string strMessage)
        {
            if (reader != null)
                reader.OnWarning(strMessage);
        }
        public virtual void OnProgress(int iProgress, string strMessage)
        {
            if (reader != null)
                reader.OnProgress(iProgress, strMessage);
        }
    }
}
