/*
 * Exposes one SalesReceipt request object through profile-style getters and setters, line-item
 * accessors that take a position, and request actions, all of which delegate to the receipt held
 * in a field. The receipt is built with this facade as both of its constructor arguments, so its
 * callbacks land in the forwarding methods at the end, which pass them on to an optional
 * IRecordLookup. Setters and actions turn SdkException into InteropException. Getters, the count,
 * and the list add, remove and clear calls let exceptions pass unchanged. After Dispose the field
 * is null, so any member that touches the receipt throws NullReferenceException.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests
{
  /// <summary>
  /// Derives from ProfileBase. The IWarningSink and IBlobWriter members are the virtual forwarders
  /// at the bottom, and a subclass can override them to handle receipt callbacks itself instead of
  /// passing them to the lookup.
  /// </summary>
  internal class ProfileFacade : ProfileBase, IWarningSink, IBlobWriter, IDisposable
  {

    /// <summary>
    /// Chains to the main constructor with a null lookup, so every callback the receipt makes is
    /// dropped rather than forwarded.
    /// </summary>
    public ProfileFacade() : this(null) { }


    /// <summary>
    /// The only receipt this facade works on. It is null until the constructor assigns it and null
    /// again after Dispose.
    /// </summary>
    private SalesReceipt salesReceipt = null;
    /// <summary>
    /// Optional target for forwarded callbacks. Null is allowed and turns each forwarder into a
    /// no-op.
    /// </summary>
    private IRecordLookup recordLookup = null;


    /// <summary>
    /// Builds the receipt, then pushes a starting value through a fixed series of receipt members:
    /// an empty string for the text members, false for the two flag members and 0 for the request
    /// mode. The series mostly follows the order of the setters further down.
    /// </summary>
    public ProfileFacade(IRecordLookup lookup)
    {
      // Stored before the receipt is created, so any callback the receipt makes into this object
      // during the setup calls below already reaches the lookup.
      this.recordLookup = lookup;
      // An SdkException from any step is caught and discarded. Construction then still succeeds,
      // but the remaining setup calls are skipped. If the SalesReceipt constructor itself throws,
      // the field stays null and every later member that uses it throws NullReferenceException.
      try
      {
        // The facade fills both constructor arguments, so warnings and blob writes from the
        // receipt come back to this object.
        this.salesReceipt = new SalesReceipt(this, this);
        ((SalesTransaction)this.salesReceipt).FindFieldIndex("");
        this.salesReceipt.SetCheckNumber("");
        this.salesReceipt.SetCustomerFullName("");
        this.salesReceipt.HasXPathResult("");
        this.salesReceipt.IsCurrentVersionNewer("");
        this.salesReceipt.SetCustomerListId("");
        this.salesReceipt.SetDepositToAccountRef("");
        this.salesReceipt.SetItemSalesTaxListId("");
        this.salesReceipt.SetDueDate("");
        this.salesReceipt.EnsureConnectionStringLoaded(false);
        this.salesReceipt.SetIsToBePrinted(false);
        this.salesReceipt.LoadCertificateFile("");
        // Called directly on the receipt, whereas the first setup call went through a
        // SalesTransaction cast. The two calls reach different code only if SalesReceipt hides
        // that member rather than overriding it.
        this.salesReceipt.FindFieldIndex("");
        this.salesReceipt.GetRequest("");
        this.salesReceipt.SetConnectionString("");
        this.salesReceipt.SetRequestMode(0);
        this.salesReceipt.BuildGetRequest("");
        this.salesReceipt.SetSalesRepFullName("");
        this.salesReceipt.SetSalesRepListId("");
        this.salesReceipt.GetCustomField("");
        this.salesReceipt.SetShipMethodFullName("");
        this.salesReceipt.SetShipMethodListId("");
        ((SalesTransaction)this.salesReceipt).SetShipAddress("");
        this.salesReceipt.SetItemSalesTaxFullName("");
        ((SalesTransaction)this.salesReceipt).SetItemSalesTaxListId("");
        // Last setup step. An exception earlier in the sequence means this and every call before
        // it down to the failing one are not run.
        this.salesReceipt.SetXPath("");
      }
      catch (SdkException e)
      {
      }
    }


    /// <summary>
    /// Disposes the receipt only when it is still present, so a repeated call finds null and does
    /// nothing.
    /// </summary>
    public void Dispose()
    {
      if (this.salesReceipt != null) this.salesReceipt.Dispose();
      // Clearing the field makes a second Dispose a no-op and keeps the disposed receipt from
      // being reached again.
      this.salesReceipt = null;
    }


    /// <summary>
    /// Reads GetBillAddress, while SetName writes through FindFieldIndex. In this and other pairs
    /// the getter and setter reach different receipt members, so a value that is set is not shown
    /// to come back from the matching getter.
    /// </summary>
    public string GetName()
    {
      string s = this.salesReceipt.GetBillAddress();
      return s;
    }


    public void SetName(string s)
    {
      // The cast binds the call to the SalesTransaction member, as the first setup call in the
      // constructor does. SetStoragePath calls the same name without the cast.
      try { ((SalesTransaction)this.salesReceipt).FindFieldIndex(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetDisplayName()
    {
      string s = this.salesReceipt.GetShipDate();
      return s;
    }


    public void SetDisplayName(string s)
    {
      try { this.salesReceipt.SetCheckNumber(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetDescription()
    {
      // Returns whatever ParseConnectionString yields for the receipt's current state; nothing is
      // passed in.
      string s = this.salesReceipt.ParseConnectionString();
      return s;
    }


    public void SetDescription(string s)
    {
      try { this.salesReceipt.SetCustomerFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetFolder()
    {
      string s = this.salesReceipt.GetCustomerMessageFullName();
      return s;
    }


    public void SetFolder(string s)
    {
      try { this.salesReceipt.HasXPathResult(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetExtension()
    {
      string s = this.salesReceipt.GetCustomerMessageListId();
      return s;
    }


    public void SetExtension(string s)
    {
      try { this.salesReceipt.IsCurrentVersionNewer(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetLanguage()
    {
      // HasQboeCredentials returns a string here, and the value is passed through untouched.
      string s = this.salesReceipt.HasQboeCredentials();
      return s;
    }


    public void SetLanguage(string s)
    {
      try { this.salesReceipt.SetCustomerListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetTimeZone()
    {
      string s = this.salesReceipt.GetShipMethodFullName();
      return s;
    }


    public void SetTimeZone(string s)
    {
      try { this.salesReceipt.SetDepositToAccountRef(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetFormat()
    {
      string s = this.salesReceipt.IsInternationalCountry();
      return s;
    }


    public void SetFormat(string s)
    {
      try { this.salesReceipt.SetItemSalesTaxListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetEncoding()
    {
      string s = this.salesReceipt.GetMessageSetId();
      return s;
    }


    public void SetEncoding(string s)
    {
      try { this.salesReceipt.SetDueDate(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// The receipt's own GetQbxmlVersion returns bool. GetCatalog reaches a string-returning member
    /// of the same name through a QbConnection cast, so the two calls bind to different members.
    /// </summary>
    public bool IsActive()
    {
      bool b = this.salesReceipt.GetQbxmlVersion();
      return b;
    }


    public void SetActive(bool b)
    {
      // The flag goes to EnsureConnectionStringLoaded, the same member the constructor primes with
      // false.
      try { this.salesReceipt.EnsureConnectionStringLoaded(b); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public bool IsVisible()
    {
      bool b = this.salesReceipt.GetIsToBePrinted();
      return b;
    }


    public void SetVisible(bool b)
    {
      try { this.salesReceipt.SetIsToBePrinted(b); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// The index goes straight to the list. An out-of-range index throws from the collection, and
    /// no SdkException wrapping applies to this call.
    /// </summary>
    public void RemoveProfileAt(int i)
    {
      this.salesReceipt.GetLineItems().RemoveAt(i);
    }


    /// <summary>
    /// Removes every line, so each indexed accessor fails until AddProfile adds a line again.
    /// </summary>
    public void ClearProfiles()
    {
      this.salesReceipt.GetLineItems().Clear();
    }


    /// <summary>
    /// Appends a blank SalesReceiptLine at the end, so its index equals the count before the call.
    /// For example, with 2 lines present the new one is index 2.
    /// </summary>
    public void AddProfile()
    {
      this.salesReceipt.GetLineItems().Add(new SalesReceiptLine());
    }


    /// <summary>
    /// Counts the receipt's line items. Valid indexes for the accessors below run from 0 to this
    /// count minus one.
    /// </summary>
    public int GetProfileCount()
    {
      int n = this.salesReceipt.GetLineItems().Count;
      return n;
    }


    /// <summary>
    /// Each indexed accessor fetches the list item and casts it to SalesReceiptLine. An item of
    /// another type in that list would raise InvalidCastException, which is not wrapped.
    /// </summary>
    public string GetProfileName(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).ParentOrDefault();
      return s;
    }


    public void SetProfileName(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).FindChildValue(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// The extra ValueField cast binds the call to that type's GetValueOrBuild. GetProfileSource
    /// calls the same name on the line without it.
    /// </summary>
    public string GetProfileTitle(int index)
    {
      string s = ((ValueField)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).GetValueOrBuild();
      return s;
    }


    public void SetProfileTitle(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetCachedValue(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileNote(int index)
    {
      // The ItemLine3 cast selects that base type's GetItemName. GetProfileLabel calls the line's
      // own member of the same name.
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).GetItemName();
      return s;
    }


    public void SetProfileNote(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetItemName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfilePath(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).IsReady();
      return s;
    }


    public void SetProfilePath(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetExcludeMode(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileKind(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).IsLocked();
      return s;
    }


    public void SetProfileKind(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetDescription(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileOwner(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).GetRequirement();
      return s;
    }


    public void SetProfileOwner(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetQuantity(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileUrl(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).ParentHasEntry();
      return s;
    }


    public void SetProfileUrl(int index, string s)
    {
      // Here the setter also goes through the ItemLine3 cast, unlike most line setters, which call
      // SalesReceiptLine members directly.
      try { ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).SetUnitOfMeasure(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileLabel(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetItemName();
      return s;
    }


    public void SetProfileLabel(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetRate(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileRegion(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).IsReady();
      return s;
    }


    public void SetProfileRegion(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetRatePercent(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Write-only: no getter in this class reads the price level list id back.
    /// </summary>
    public void SetProfileCulture(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetPriceLevelListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Write-only, like SetProfileCulture; the value goes to the line's price level name.
    /// </summary>
    public void SetProfileToken(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetPriceLevelName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileTag(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).GetFlags();
      return s;
    }


    public void SetProfileTag(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetClassName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileFormat(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).GetClassListId();
      return s;
    }


    public void SetProfileFormat(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetClassListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileHint(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).IsFlagged();
      return s;
    }


    public void SetProfileHint(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetAltVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileGroup(int index)
    {
      // IsLocked on the line itself returns a string; GetProfileKind reaches the ItemLine3 member
      // of that name instead.
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).IsLocked();
      return s;
    }


    public void SetProfileGroup(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetItemGroupName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileComment(int index)
    {
      string s = ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).ParentHasQuery();
      return s;
    }


    public void SetProfileComment(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetSalesTaxCodeName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileSource(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetValueOrBuild();
      return s;
    }


    public void SetProfileSource(int index, string s)
    {
      try { ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).SetSalesTaxCodeListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileScope(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).ParentHasUpdate();
      return s;
    }


    public void SetProfileScope(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetOverrideItemAccountName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileRange(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetParent();
      return s;
    }


    public void SetProfileRange(int index, string s)
    {
      // Reaches SetOverrideName through ItemLine3, while SetProfileWeight calls the line's own
      // SetOverrideName.
      try { ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).SetOverrideName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileMode(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetRequirement();
      return s;
    }


    public void SetProfileMode(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetMinVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileWeight(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).ParentHasEntry();
      return s;
    }


    public void SetProfileWeight(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetOverrideName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileStatus(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetFieldName();
      return s;
    }


    public void SetProfileStatus(int index, string s)
    {
      // Goes through the ItemLine3 cast, whereas SetProfileGroup calls the line's own
      // SetItemGroupName.
      try { ((ItemLine3)((SalesReceiptLine)this.salesReceipt.GetLineItems()[index])).SetItemGroupName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetProfileBadge(int index)
    {
      string s = ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).GetItemGroupListId();
      return s;
    }


    public void SetProfileBadge(int index, string s)
    {
      try { ((SalesReceiptLine)this.salesReceipt.GetLineItems()[index]).SetItemGroupListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetStorageKey()
    {
      string s = this.salesReceipt.GetMemo();
      return s;
    }


    public void SetStorageKey(string s)
    {
      // Sends the value to LoadCertificateFile, the member the constructor primes with an empty
      // string.
      try { this.salesReceipt.LoadCertificateFile(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetStoragePath()
    {
      string s = this.salesReceipt.GetRequestMessage();
      return s;
    }


    public void SetStoragePath(string s)
    {
      try { this.salesReceipt.FindFieldIndex(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetBackupPath()
    {
      string s = this.salesReceipt.GetConnectionMode();
      return s;
    }


    public void SetBackupPath(string s)
    {
      // Passes the value to GetRequest. Its result, if any, is discarded, and only its side
      // effects on the receipt remain.
      try { this.salesReceipt.GetRequest(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetTempPath()
    {
      string s = this.salesReceipt.GetConnectionString();
      return s;
    }


    public void SetTempPath(string s)
    {
      try { this.salesReceipt.SetConnectionString(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// The QbRequestBase cast binds to that type's GetOutgoingRequest. GetPreset calls the same
    /// name directly on the receipt.
    /// </summary>
    public string GetArchive()
    {
      string s = ((QbRequestBase)this.salesReceipt).GetOutgoingRequest();
      return s;
    }


    /// <summary>
    /// Returns the stored response XML. SetSnapshot feeds a response string to ProcessResponse, so
    /// this getter reflects what the last processed response left behind.
    /// </summary>
    public string GetSnapshot()
    {
      string s = this.salesReceipt.GetResponseXml();
      return s;
    }


    public void SetSnapshot(string s)
    {
      try { this.salesReceipt.ProcessResponse(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetCatalog()
    {
      // The QbConnection cast selects a GetQbxmlVersion that returns string, unlike the bool one
      // IsActive reads.
      string s = ((QbConnection)this.salesReceipt).GetQbxmlVersion();
      return s;
    }


    public void SetCatalog(string s)
    {
      try { this.salesReceipt.SetQbxmlVersion(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Read-only: the value is built by BuildAcctSyncExport each time this is called.
    /// </summary>
    public string GetIndex()
    {
      string s = this.salesReceipt.BuildAcctSyncExport();
      return s;
    }


    public string GetRevision()
    {
      string s = this.salesReceipt.GetIncludeLinkedTxns();
      return s;
    }


    public void SetRevision(string s)
    {
      try { this.salesReceipt.BuildGetRequest(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetBaseline()
    {
      string s = this.salesReceipt.GetElementName();
      return s;
    }


    public void SetBaseline(string s)
    {
      try { this.salesReceipt.SetSalesRepFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetChecksum()
    {
      string s = this.salesReceipt.GetSalesRepListId();
      return s;
    }


    public void SetChecksum(string s)
    {
      try { this.salesReceipt.SetSalesRepListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Read-only: returns BuildIncludeRetElements output; there is no matching setter.
    /// </summary>
    public string GetSignatureKey()
    {
      string s = this.salesReceipt.BuildIncludeRetElements();
      return s;
    }


    public string GetHeaderText()
    {
      // The SalesTransaction cast binds to that type's GetShipDate. GetDisplayName calls the name
      // on the receipt directly.
      string s = ((SalesTransaction)this.salesReceipt).GetShipDate();
      return s;
    }


    public void SetHeaderText(string s)
    {
      // Passes the value to GetCustomField and discards any result. ReplaceValue is the member
      // that sets a custom field with a value.
      try { this.salesReceipt.GetCustomField(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetFooterText()
    {
      string s = ((SalesTransaction)this.salesReceipt).GetShipMethodFullName();
      return s;
    }


    public string GetSeal()
    {
      string s = this.salesReceipt.GetShipMethodListId();
      return s;
    }


    public void SetSeal(string s)
    {
      try { this.salesReceipt.SetShipMethodListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetManifest()
    {
      // Read-only counterpart of SetManifest by name only; it reads RejectWebExport, while the
      // setter writes the ship address.
      string s = this.salesReceipt.RejectWebExport();
      return s;
    }


    public void SetManifest(string s)
    {
      try { ((SalesTransaction)this.salesReceipt).SetShipAddress(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetPreset()
    {
      string s = this.salesReceipt.GetOutgoingRequest();
      return s;
    }


    public string GetDefaults()
    {
      string s = this.salesReceipt.GetItemSalesTaxFullName();
      return s;
    }


    public void SetDefaults(string s)
    {
      try { this.salesReceipt.SetItemSalesTaxFullName(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public string GetOverrides()
    {
      string s = this.salesReceipt.GetItemSalesTaxListId();
      return s;
    }


    public void SetOverrides(string s)
    {
      try { ((SalesTransaction)this.salesReceipt).SetItemSalesTaxListId(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Reads ModRequestCloseTag, while SetTemplateName writes through SetXPath, and GetLocaleName
    /// has no setter.
    /// </summary>
    public string GetTemplateName()
    {
      string s = this.salesReceipt.ModRequestCloseTag();
      return s;
    }


    public string GetLocaleName()
    {
      string s = ((SalesTransaction)this.salesReceipt).GetRequestMessage();
      return s;
    }


    public void SetTemplateName(string s)
    {
      try { this.salesReceipt.SetXPath(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Calls AddRequest with no arguments, so everything set so far on the receipt is what the
    /// request is built from. Restore and Persist run QueryRequest and ModifyRequest in the same
    /// way.
    /// </summary>
    public void Commit()
    {
      try { this.salesReceipt.AddRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Casts the receipt to IConnectorConfig and returns Config's result for the given string. If
    /// the receipt did not implement that interface, the cast would throw InvalidCastException,
    /// which the catch does not convert.
    /// </summary>
    public string FormatValue(string s)
    {
      try
      {
        string sd = ((IConnectorConfig)this.salesReceipt).Config(s);
        return sd;
      }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void Restore()
    {
      try { this.salesReceipt.QueryRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Differs from SetBackupPath only by the QbRequestBase cast, which binds GetRequest to that
    /// base type's member.
    /// </summary>
    public void ApplyLegacy(string s)
    {
      try { ((QbRequestBase)this.salesReceipt).GetRequest(s); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Hands the first argument and then the second to SetCustomField, in that order.
    /// </summary>
    public void ReplaceValue(string s, string sd)
    {
      try { this.salesReceipt.SetCustomField(s, sd); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    public void Persist()
    {
      try { this.salesReceipt.ModifyRequest(); }
      catch (SdkException e) { throw new InteropException(e); }
    }


    /// <summary>
    /// Each forwarder checks the lookup for null first. Without a lookup the call is silently
    /// dropped, so the receipt's errors and warnings go nowhere unless a subclass overrides this.
    /// </summary>
    public virtual void ReportError(int code, string message)
    {
      if (this.recordLookup != null) this.recordLookup.ReportError(code, message);
    }


    /// <summary>
    /// The results array is passed by reference, so anything the lookup writes into it is visible
    /// to the receipt that made the call.
    /// </summary>
    public virtual void WriteBlobFile(byte[] data, string name, string kind, string path, bool[] results)
    {
      if (this.recordLookup != null) this.recordLookup.WriteBlobFile(data, name, kind, path, results);
    }


    public virtual void SetFileName(string fileName)
    {
      if (this.recordLookup != null) this.recordLookup.SetFileName(fileName);
    }


    public virtual void OnWarning(string message)
    {
      if (this.recordLookup != null) this.recordLookup.OnWarning(message);
    }


    public virtual void OnProgress(int progress, string message)
    {
      if (this.recordLookup != null) this.recordLookup.OnProgress(progress, message);
    }
  }

}
