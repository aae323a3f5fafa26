/*
 * Exposes one SalesOrder request object through settings-style getters and setters, line-item
 * accessors that take a position, read-only access to a linked-transaction list, and request
 * actions. All of these delegate to the order held in a field. The order is built with this facade
 * as both of its constructor arguments, so its callbacks arrive at the forwarding methods at the
 * end and go on to an optional IRecordWriter. Setters and actions wrap SdkException in
 * InteropException, while getters and list operations let exceptions through. After Dispose the
 * field is null, so receipt-touching members throw NullReferenceException.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests
{
  /// <summary>
  /// Derives from SettingsBase. IWarningSink and IBlobWriter are met by the virtual forwarders at
  /// the bottom, which a subclass may override.
  /// </summary>
  internal class SettingsFacade : SettingsBase, IWarningSink, IBlobWriter, IDisposable
  {

    /// <summary>
    /// Chains with a null writer, so every callback from the order is dropped.
    /// </summary>
    public SettingsFacade() : this(null) { }


    /// <summary>
    /// The only order this facade works on. It is null before the constructor assigns it and after
    /// Dispose.
    /// </summary>
    private SalesOrder salesOrder = null;
    /// <summary>
    /// Optional callback target. Null makes each forwarder a no-op.
    /// </summary>
    private IRecordWriter recordWriter = null;


    /// <summary>
    /// Creates the order and then primes a fixed list of members with an empty string, false or 0.
    /// An SdkException at any step is swallowed, which leaves the later steps unrun. If the
    /// SalesOrder constructor throws, the field stays null and later members throw
    /// NullReferenceException.
    /// </summary>
    public SettingsFacade(IRecordWriter writer)
    {
      // Set before the order exists, so callbacks raised during the setup calls already reach the
      // writer.
      this.recordWriter = writer;
      try
      {
        // The facade fills both constructor arguments, so the order reports warnings and blob
        // writes back to this object.
        this.salesOrder = new SalesOrder(this, this);
        this.salesOrder.FindFieldIndex("");
        this.salesOrder.SetCustomerFullName("");
        this.salesOrder.HasXPathResult("");
        ((SalesTransaction)this.salesOrder).IsCurrentVersionNewer("");
        this.salesOrder.SetCustomerListId("");
        this.salesOrder.SetDueDate("");
        // SetIncludeLinkedTxns takes a bool here, matching SetEnabled further down.
        this.salesOrder.SetIncludeLinkedTxns(false);
        this.salesOrder.SetIsToBePrinted(false);
        // SetIsManuallyClosed takes an int. SelectIndex later writes through the same member.
        this.salesOrder.SetIsManuallyClosed(0);
        this.salesOrder.LoadCertificateFile("");
        // The same name was called through a SalesTransaction cast a few lines earlier. This
        // direct call reaches different code only if SalesOrder hides that member.
        this.salesOrder.IsCurrentVersionNewer("");
        this.salesOrder.ParseDataExt("");
        this.salesOrder.SetConnectionMode(0);
        this.salesOrder.SetConnectionString("");
        this.salesOrder.SetRequestMode(0);
        this.salesOrder.BuildGetRequest("");
        this.salesOrder.SetSalesRepFullName("");
        this.salesOrder.SetSalesRepListId("");
        this.salesOrder.GetCustomField("");
        ((SalesTransaction)this.salesOrder).SetShipMethodFullName("");
        this.salesOrder.SetShipMethodListId("");
        this.salesOrder.SetShipAddress("");
        this.salesOrder.SetItemSalesTaxFullName("");
        this.salesOrder.SetItemSalesTaxListId("");
        // SetShipMethodFullName also ran earlier through a SalesTransaction cast, so both the cast
        // and the direct member are primed.
        this.salesOrder.SetShipMethodFullName("");
        this.salesOrder.SetTermsName("");
        // Final setup step, skipped along with everything after any step that throws.
        this.salesOrder.SetXPath("");
      }
      catch (SdkException e)
      {
      }
    }


    /// <summary>
    /// Disposes only a present order, so a repeated call finds null and does nothing.
    /// </summary>
    public void Dispose()
    {
      if (this.salesOrder != null) this.salesOrder.Dispose();
      // Clearing the field keeps the disposed order from being reached again and makes a second
      // Dispose a no-op.
      this.salesOrder = null;
    }


    public string GetTitle()
    {
      // Reads GetTotalAmount, while SetTitle writes through FindFieldIndex. Getter and setter
      // pairs here often reach different order members, so a round trip is not implied.
      string s = this.salesOrder.GetTotalAmount();
      return s;
    }


    public string GetDescription()
    {
      string s = this.salesOrder.GetBillAddress();
      return s;
    }


    public void SetTitle(string s)
    {
      try { this.salesOrder.FindFieldIndex(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetOwner()
    {
      // The SalesTransaction cast binds ParseConnectionString to that type's member. GetSelection
      // calls the name directly on the order.
      string s = ((SalesTransaction)this.salesOrder).ParseConnectionString();
      return s;
    }


    public void SetOwner(string s)
    {
      try { this.salesOrder.SetCustomerFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetPath()
    {
      string s = this.salesOrder.GetCustomerMessageFullName();
      return s;
    }


    public void SetPath(string s)
    {
      try { this.salesOrder.HasXPathResult(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetVersion()
    {
      string s = this.salesOrder.GetCustomerMessageListId();
      return s;
    }


    public void SetVersion(string s)
    {
      // Goes through the SalesTransaction cast, while SetSelection calls IsCurrentVersionNewer on
      // the order directly.
      try { ((SalesTransaction)this.salesOrder).IsCurrentVersionNewer(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetAuthor()
    {
      string s = this.salesOrder.HasQboeCredentials();
      return s;
    }


    public void SetAuthor(string s)
    {
      try { this.salesOrder.SetCustomerListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetHost()
    {
      // Through the SalesTransaction cast, GetMessageSetId returns a string. Called directly on
      // the order, it returns the indexable list used by the Source accessors.
      string s = ((SalesTransaction)this.salesOrder).GetMessageSetId();
      return s;
    }


    public void SetHost(string s)
    {
      try { this.salesOrder.SetDueDate(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public bool IsEnabled()
    {
      // The TransactionBase cast binds to that type's bool GetIncludeLinkedTxns. IsLoaded calls
      // the order's own one, and GetSuffix reaches a string-returning version through
      // SalesTransaction.
      bool b = ((TransactionBase)this.salesOrder).GetIncludeLinkedTxns();
      return b;
    }


    public void SetEnabled(bool b)
    {
      try { this.salesOrder.SetIncludeLinkedTxns(b); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public bool IsLoaded()
    {
      bool b = this.salesOrder.GetIncludeLinkedTxns();
      return b;
    }


    public bool IsDirty()
    {
      bool b = this.salesOrder.GetIsToBePrinted();
      return b;
    }


    /// <summary>
    /// Writes SetIsToBePrinted, the flag IsDirty reads back.
    /// </summary>
    public void SetReadOnly(bool b)
    {
      try { this.salesOrder.SetIsToBePrinted(b); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// The index goes straight to the list. Out-of-range values throw from the collection and are
    /// not wrapped.
    /// </summary>
    public void RemoveItemAt(int i)
    {
      this.salesOrder.GetLineItems().RemoveAt(i);
    }


    /// <summary>
    /// Removes every line; indexed accessors fail until AddItem runs again.
    /// </summary>
    public void ClearItems()
    {
      this.salesOrder.GetLineItems().Clear();
    }


    /// <summary>
    /// Appends a blank SalesOrderLine, which takes the index equal to the old count. For example,
    /// with 3 lines present the new one is index 3.
    /// </summary>
    public void AddItem()
    {
      this.salesOrder.GetLineItems().Add(new SalesOrderLine());
    }


    public int GetItemCount()
    {
      int n = this.salesOrder.GetLineItems().Count;
      return n;
    }


    /// <summary>
    /// Indexed accessors cast the list item to SalesOrderLine. An item of another type would throw
    /// InvalidCastException, which is not converted.
    /// </summary>
    public string GetItemName(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).ParentOrDefault();
      return s;
    }


    public void SetItemName(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).FindChildValue(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemTitle(int index)
    {
      // The ValueField cast selects that type's GetValueOrBuild. GetItemComment calls the line's
      // own member of that name.
      string s = ((ValueField)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).GetValueOrBuild();
      return s;
    }


    public void SetItemTitle(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetCachedValue(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemNote(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).GetItemName();
      return s;
    }


    public void SetItemNote(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetItemName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemPath(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).IsReady();
      return s;
    }


    public void SetItemPath(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetExcludeMode(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemValue(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).IsLocked();
      return s;
    }


    public void SetItemValue(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetDescription(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemKind(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).GetRequirement();
      return s;
    }


    public void SetItemKind(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetQuantity(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemOwner(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).ParentHasEntry();
      return s;
    }


    public void SetItemOwner(int index, string s)
    {
      // Also goes through ItemLine3, unlike most line setters here, which call SalesOrderLine
      // members directly.
      try { ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).SetUnitOfMeasure(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemUrl(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).GetItemName();
      return s;
    }


    public void SetItemUrl(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetRate(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemLabel(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).IsReady();
      return s;
    }


    public void SetItemLabel(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetRatePercent(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Write-only; nothing reads the price level list id back through this class.
    /// </summary>
    public void SetItemRegion(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetPriceLevelListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Write-only, paired with SetItemRegion; this one sets the price level name.
    /// </summary>
    public void SetItemCulture(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetPriceLevelName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemToken(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).GetFlags();
      return s;
    }


    public void SetItemToken(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetClassName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemFormat(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).GetClassListId();
      return s;
    }


    public void SetItemFormat(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetClassListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemHint(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).IsFlagged();
      return s;
    }


    public void SetItemHint(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetAltVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemGroup(int index)
    {
      string s = ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).ParentHasQuery();
      return s;
    }


    public void SetItemGroup(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetSalesTaxCodeName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemComment(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).GetValueOrBuild();
      return s;
    }


    public void SetItemComment(int index, string s)
    {
      // Reaches SetSalesTaxCodeListId through the ItemLine3 cast.
      try { ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).SetSalesTaxCodeListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemSource(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).GetRequirement();
      return s;
    }


    public void SetItemSource(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetMinVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemScope(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).ParentHasEntry();
      return s;
    }


    public void SetItemScope(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetOverrideName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemTag(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).GetFieldName();
      return s;
    }


    public void SetItemTag(int index, string s)
    {
      // Uses the ItemLine3 cast for SetItemGroupName; no other setter here writes that member.
      try { ((ItemLine3)((SalesOrderLine)this.salesOrder.GetLineItems()[index])).SetItemGroupName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemRange(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).GetItemGroupListId();
      return s;
    }


    public void SetItemRange(int index, string s)
    {
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetItemGroupListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetItemMode(int index)
    {
      string s = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).ParentHasUpdate();
      return s;
    }


    /// <summary>
    /// IsFlagged on SalesOrderLine returns int, whereas GetItemHint reads a string-returning
    /// IsFlagged through ItemLine3.
    /// </summary>
    public int GetItemWeight(int index)
    {
      int n = ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).IsFlagged();
      return n;
    }


    public void SetItemWeight(int index, int j)
    {
      // The int goes to SetManuallyClosed on the line; the order-level SetIsManuallyClosed is
      // separate.
      try { ((SalesOrderLine)this.salesOrder.GetLineItems()[index]).SetManuallyClosed(j); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Counts the list returned by the order's GetMessageSetId. Valid source indexes run from 0 to
    /// this count minus one.
    /// </summary>
    public int GetSourceCount()
    {
      int n = this.salesOrder.GetMessageSetId().Count;
      return n;
    }


    /// <summary>
    /// Source accessors cast list items to LinkedTxn and are read-only. An index outside the list
    /// throws from the collection.
    /// </summary>
    public string GetSourceName(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).GetAmount();
      return s;
    }


    public string GetSourceUrl(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).IsReady();
      return s;
    }


    public string GetSourceTitle(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).IsFlagged();
      return s;
    }


    public string GetSourceLabel(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).ParentOrDefault();
      return s;
    }


    public string GetSourceKind(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).GetRequirement();
      return s;
    }


    public string GetSourceOwner(int index)
    {
      string s = ((LinkedTxn)this.salesOrder.GetMessageSetId()[index]).GetFlags();
      return s;
    }


    /// <summary>
    /// Returns the int from AddRequestOpenTag. SelectIndex writes through SetIsManuallyClosed
    /// instead, so the value set is not shown to come back here.
    /// </summary>
    public int GetSelectedIndex()
    {
      int n = this.salesOrder.AddRequestOpenTag();
      return n;
    }


    public void SelectIndex(int n)
    {
      try { this.salesOrder.SetIsManuallyClosed(n); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetCurrentName()
    {
      string s = this.salesOrder.GetMemo();
      return s;
    }


    public void SetCurrentName(string s)
    {
      // Sends the value to LoadCertificateFile, which the constructor primes with an empty string.
      try { this.salesOrder.LoadCertificateFile(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetSelection()
    {
      string s = this.salesOrder.ParseConnectionString();
      return s;
    }


    public void SetSelection(string s)
    {
      try { this.salesOrder.IsCurrentVersionNewer(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetFilter()
    {
      string s = this.salesOrder.GetRequestMessage();
      return s;
    }


    public void SetFilter(string s)
    {
      // Passes the value to ParseDataExt, the member the constructor primes with an empty string.
      try { this.salesOrder.ParseDataExt(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetSearch()
    {
      string s = this.salesOrder.GetConnectionString();
      return s;
    }


    public void SetSearch(string s)
    {
      try { this.salesOrder.SetConnectionString(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetMatchMode()
    {
      // The QbRequestBase cast binds to that type's GetOutgoingRequest. GetHeader calls the name
      // directly on the order.
      string s = ((QbRequestBase)this.salesOrder).GetOutgoingRequest();
      return s;
    }


    public string GetSortKey()
    {
      // Returns the stored response XML. SetSortKey feeds a response into ProcessResponse, so this
      // reflects what the last processed response left.
      string s = this.salesOrder.GetResponseXml();
      return s;
    }


    public void SetSortKey(string s)
    {
      try { this.salesOrder.ProcessResponse(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetGroupKey()
    {
      string s = this.salesOrder.GetQbxmlVersion();
      return s;
    }


    public void SetGroupKey(string s)
    {
      try { this.salesOrder.SetQbxmlVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetPrefix()
    {
      string s = this.salesOrder.BuildAcctSyncExport();
      return s;
    }


    public string GetSuffix()
    {
      // Through the SalesTransaction cast, GetIncludeLinkedTxns returns a string, unlike the bool
      // versions used by IsEnabled and IsLoaded.
      string s = ((SalesTransaction)this.salesOrder).GetIncludeLinkedTxns();
      return s;
    }


    public void SetPrefix(string s)
    {
      try { this.salesOrder.BuildGetRequest(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetSeparator()
    {
      string s = this.salesOrder.GetElementName();
      return s;
    }


    public void SetSeparator(string s)
    {
      try { this.salesOrder.SetSalesRepFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetTemplate()
    {
      string s = this.salesOrder.GetSalesRepListId();
      return s;
    }


    public void SetTemplate(string s)
    {
      try { this.salesOrder.SetSalesRepListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetSignature()
    {
      string s = this.salesOrder.BuildIncludeRetElements();
      return s;
    }


    public string GetContext()
    {
      string s = this.salesOrder.GetShipDate();
      return s;
    }


    public void SetContext(string s)
    {
      // Passes the value to GetCustomField and drops any result. ReplaceValue sets a custom field
      // with a value.
      try { this.salesOrder.GetCustomField(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetScript()
    {
      string s = this.salesOrder.GetShipMethodFullName();
      return s;
    }


    public void SetScript(string s)
    {
      // Same member as the first SetShipMethodFullName setup call, through the SalesTransaction
      // cast. SetBanner calls the name directly.
      try { ((SalesTransaction)this.salesOrder).SetShipMethodFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetLocale()
    {
      string s = this.salesOrder.GetShipMethodListId();
      return s;
    }


    public void SetLocale(string s)
    {
      try { this.salesOrder.SetShipMethodListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetCaption()
    {
      string s = this.salesOrder.RejectWebExport();
      return s;
    }


    public void SetCaption(string s)
    {
      try { this.salesOrder.SetShipAddress(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetHeader()
    {
      string s = this.salesOrder.GetOutgoingRequest();
      return s;
    }


    public string GetFooter()
    {
      string s = this.salesOrder.GetItemSalesTaxFullName();
      return s;
    }


    public void SetFooter(string s)
    {
      try { this.salesOrder.SetItemSalesTaxFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetTrailer()
    {
      string s = this.salesOrder.GetItemSalesTaxListId();
      return s;
    }


    public void SetTrailer(string s)
    {
      try { this.salesOrder.SetItemSalesTaxListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetBanner()
    {
      // Read through IsDebugTrace, which returns a string here. SetBanner writes the ship method
      // name instead.
      string s = this.salesOrder.IsDebugTrace();
      return s;
    }


    public void SetBanner(string s)
    {
      try { this.salesOrder.SetShipMethodFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetIcon()
    {
      string s = this.salesOrder.IsEnforceMaxLength();
      return s;
    }


    public void SetIcon(string s)
    {
      // Writes SetTermsName, which is also primed in the constructor.
      try { this.salesOrder.SetTermsName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetBadge()
    {
      string s = ((SalesTransaction)this.salesOrder).GetRequestMessage();
      return s;
    }


    public void SetBadge(string s)
    {
      try { this.salesOrder.SetXPath(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Runs AddRequest with everything set so far on the order. Reload and Flush run QueryRequest
    /// and ModifyRequest in the same way.
    /// </summary>
    public void SaveAll()
    {
      try { this.salesOrder.AddRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string Transform(string s)
    {
      try
      {
        // Casts the order to IConnectorConfig. If the cast fails, InvalidCastException escapes
        // unconverted, because only SdkException is caught.
        string sd = ((IConnectorConfig)this.salesOrder).Config(s);
        return sd;
      }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void Reload()
    {
      try { this.salesOrder.QueryRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void Refresh(string s)
    {
      try { this.salesOrder.GetRequest(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void ReplaceValue(string s, string sd)
    {
      // Passes the first argument and then the second to SetCustomField, in that order.
      try { this.salesOrder.SetCustomField(s, sd); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void Flush()
    {
      try { this.salesOrder.ModifyRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Forwarders check the writer for null. Without one, the order's errors and warnings are
    /// dropped unless a subclass overrides these.
    /// </summary>
    public virtual void ReportError(int code, string message)
    {
      if (this.recordWriter != null) this.recordWriter.ReportError(code, message);
    }


    public virtual void WriteBlobFile(byte[] data, string name, string kind, string path, bool[] results)
    {
      // The results array is shared by reference, so the writer's changes to it are visible to the
      // calling order.
      if (this.recordWriter != null) this.recordWriter.WriteBlobFile(data, name, kind, path, results);
    }


    public virtual void SetFileName(string fileName)
    {
      if (this.recordWriter != null) this.recordWriter.SetFileName(fileName);
    }


    public virtual void OnWarning(string message)
    {
      if (this.recordWriter != null) this.recordWriter.OnWarning(message);
    }


    public virtual void OnProgress(int progress, string message)
    {
      if (this.recordWriter != null) this.recordWriter.OnProgress(progress, message);
    }
  }
}
