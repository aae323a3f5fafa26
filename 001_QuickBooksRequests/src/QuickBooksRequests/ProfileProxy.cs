/*
 * Three internal proxies each wrap one SDK record object (CustomerRecord, Deposit or Employee) and
 * expose it through flat Get/Set methods and a few request operations. Each constructor builds its
 * record by passing the proxy itself as both arguments. The proxy implements IWarningSink and
 * IBlobWriter, and its virtual forwarding methods at the end of each class relay errors, warnings,
 * progress and blob files to an optional listener given at construction. The constructor then
 * pushes starting values into the record inside a try that discards SdkException. Setters and
 * request operations rethrow SdkException wrapped in InteropException, while getters and the
 * item-list add, remove, clear and count methods let exceptions pass unchanged. Dispose releases
 * the record and nulls the field, so any later member that touches the record throws
 * NullReferenceException.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Presents a CustomerRecord through ISessionClient accessors. Accessor names do not follow the
    /// record's member names, and a getter and its setter can reach different record members:
    /// GetUser reads GetRootElementName, while SetUser calls SetAltContactName. Check each method
    /// body before relying on a get/set pair. Some members, such as the session-name, buffer-size,
    /// retry and proxy accessors, go through the object returned by record.GetConnectionMode()
    /// instead of the record itself.
    /// </summary>
    internal class SessionProxy : ISessionClient, IWarningSink, IBlobWriter, IDisposable
    {
        /// <summary>
        /// The wrapped record. It stays null if constructing the CustomerRecord throws
        /// SdkException, and it becomes null again after Dispose. In both cases every accessor that
        /// uses it throws NullReferenceException.
        /// </summary>
        private CustomerRecord record = null;
        /// <summary>
        /// Optional listener that receives relayed notifications. It may be null, and each
        /// forwarding method checks it before calling.
        /// </summary>
        private IBlockReader sink = null;

        /// <summary>
        /// Chains to the listener constructor with null, so the proxy works but every relayed
        /// error, warning, progress report and blob file is dropped.
        /// </summary>
        public SessionProxy() : this(null)
        {
        }

        /// <summary>
        /// Stores the listener before creating the record, so callbacks the record makes during its
        /// own construction or during the default calls below can already be relayed.
        /// </summary>
        public SessionProxy(IBlockReader listener)
        {
            sink = listener;
            // An SdkException from any call here stops the remaining defaults and is swallowed. If
            // the failure comes from the CustomerRecord constructor itself, record stays null. If
            // it comes from a later default, the object is usable but only partly initialised.
            try
            {
                // The proxy is passed as both constructor arguments. It serves as the record's
                // warning and blob targets, whose calls reach the forwarding methods at the bottom
                // of this class.
                record = new CustomerRecord(this, this);
                // The defaults give each setter-backed field an empty starting value. The calls
                // use the same record members the public setters use, so HasXPathResult,
                // IsCurrentVersionNewer and FindFieldIndex below are the targets of SetPath,
                // SetAddress and SetAlias.
                record.SetAccountNumber("");
                record.SetAltContactName("");
                record.SetAltPhone("");
                record.HasXPathResult("");
                record.IsCurrentVersionNewer("");
                record.FindFieldIndex("");
                // SetCreditLimit takes a string, so its neutral default is "0" rather than an
                // empty string.
                record.SetCreditLimit("0");
                record.SetCustomerName("");
                record.SetCustomerTypeName("");
                record.SetCustomerTypeId("");
                record.SetEmail("");
                record.SetFax("");
                // This is the only boolean default. SetSecure writes the same member.
                record.SetActive(true);
                record.SetNotes("");
                record.SetParentName("");
                record.SetParentId("");
                record.SetPhone("");
                record.SetConnectionString("");
                // No public member of this class sets the request mode again, so this 0 remains in
                // place unless the record itself changes it.
                record.SetRequestMode(0);
                record.SetResaleNumber("");
                record.SetSalesRepName("");
                record.SetSalesRepId("");
                record.SetShippingAddress("");
                record.SetTaxCodeName("");
                record.SetTaxCodeId("");
                record.SetTaxItemName("");
                record.SetTaxItemId("");
                record.SetTermsName("");
                record.SetTermsId("");
            }
            catch (SdkException)
            {
            }
        }

        /// <summary>
        /// Calling Dispose more than once is harmless, because the null check skips the second
        /// release.
        /// </summary>
        public void Dispose()
        {
            if (record != null)
            {
                record.Dispose();
                // Clearing the field prevents a double dispose of the record. It also makes any
                // later accessor fail with NullReferenceException instead of using a released
                // object.
                record = null;
            }
        }

        /// <summary>
        /// Getters have no try block, so an SdkException from the record reaches the caller
        /// unwrapped, unlike the setters.
        /// </summary>
        public string GetHost()
        {
            return record.GetAccountNumber();
        }

        /// <summary>
        /// Setters follow one pattern: forward the value to a single record member and convert
        /// SdkException into InteropException. Other exception types pass through unchanged.
        /// </summary>
        public void SetHost(string value)
        {
            try
            {
                record.SetAccountNumber(value);
            }
            catch (SdkException e)
            {
                // The original SdkException is handed to InteropException, so callers of the
                // setters handle one exception type.
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetRootElementName from the record, which is not the member that SetUser writes.
        /// </summary>
        public string GetUser()
        {
            return record.GetRootElementName();
        }

        public void SetUser(string value)
        {
            try
            {
                record.SetAltContactName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the result of IsEnforceMaxLength as a string. SetPassword writes through
        /// SetAltPhone.
        /// </summary>
        public string GetPassword()
        {
            return record.IsEnforceMaxLength();
        }

        public void SetPassword(string value)
        {
            try
            {
                record.SetAltPhone(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// A read-only value with no setter in this class.
        /// </summary>
        public string GetDomain()
        {
            return record.GetTotalBalance();
        }

        public string GetPath()
        {
            return record.GetBillingAddressText();
        }

        /// <summary>
        /// Passes the value to HasXPathResult and discards whatever that call returns.
        /// </summary>
        public void SetPath(string value)
        {
            try
            {
                record.HasXPathResult(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAddress()
        {
            return record.GetCompanyName();
        }

        /// <summary>
        /// Passes the value to IsCurrentVersionNewer, the same record member that Execute reaches
        /// through a ListQueryBase cast.
        /// </summary>
        public void SetAddress(string value)
        {
            try
            {
                record.IsCurrentVersionNewer(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAlias()
        {
            return record.GetConnectionString();
        }

        public void SetAlias(string value)
        {
            try
            {
                record.FindFieldIndex(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// GetConnectionMode is called again on every access instead of being cached, and the
        /// sub-object's ParentOrDefault result is returned.
        /// </summary>
        public string GetSessionName()
        {
            return record.GetConnectionMode().ParentOrDefault();
        }

        /// <summary>
        /// Writes through the connection-mode sub-object's SetCardAddress.
        /// </summary>
        public void SetSessionName(string value)
        {
            try
            {
                record.GetConnectionMode().SetCardAddress(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the int from the sub-object's IsLocked. SetBufferSize writes SetExpirationMonth.
        /// </summary>
        public int GetBufferSize()
        {
            return record.GetConnectionMode().IsLocked();
        }

        public void SetBufferSize(int value)
        {
            try
            {
                record.GetConnectionMode().SetExpirationMonth(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// This pair is symmetric: both sides use the sub-object's expiration year.
        /// </summary>
        public int GetRetryCount()
        {
            return record.GetConnectionMode().GetExpirationYear();
        }

        public void SetRetryCount(int value)
        {
            try
            {
                record.GetConnectionMode().SetExpirationYear(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetProxyHost()
        {
            return record.GetConnectionMode().GetCategoryLevel();
        }

        public void SetProxyHost(string value)
        {
            try
            {
                record.GetConnectionMode().SetNameOnCard(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetProxyUser()
        {
            return record.GetConnectionMode().GetRequiredLevel();
        }

        public void SetProxyUser(string value)
        {
            try
            {
                record.GetConnectionMode().SetCardNumber(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Another symmetric pair: both sides use the sub-object's postal code.
        /// </summary>
        public string GetProxyPassword()
        {
            return record.GetConnectionMode().GetPostalCode();
        }

        public void SetProxyPassword(string value)
        {
            try
            {
                record.GetConnectionMode().SetPostalCode(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The certificate value is stored as the record's credit limit, which the constructor set
        /// to "0".
        /// </summary>
        public string GetCertificate()
        {
            return record.GetCreditLimit();
        }

        public void SetCertificate(string value)
        {
            try
            {
                record.SetCreditLimit(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetCipher()
        {
            return record.GetCustomerName();
        }

        public void SetCipher(string value)
        {
            try
            {
                record.SetCustomerName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetProtocol()
        {
            return record.GetCustomerTypeName();
        }

        public void SetProtocol(string value)
        {
            try
            {
                record.SetCustomerTypeName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetRealm()
        {
            return record.GetCustomerTypeId();
        }

        public void SetRealm(string value)
        {
            try
            {
                record.SetCustomerTypeId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetNonce()
        {
            return record.GetEmail();
        }

        public void SetNonce(string value)
        {
            try
            {
                record.SetEmail(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns RejectWebExport, while SetToken writes the fax field.
        /// </summary>
        public string GetToken()
        {
            return record.RejectWebExport();
        }

        public void SetToken(string value)
        {
            try
            {
                record.SetFax(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns CheckActive, and SetSecure writes SetActive, which the constructor set to true.
        /// </summary>
        public bool IsSecure()
        {
            return record.CheckActive();
        }

        public void SetSecure(bool value)
        {
            try
            {
                record.SetActive(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetLabel()
        {
            return record.GetNotes();
        }

        public void SetLabel(string value)
        {
            try
            {
                record.SetNotes(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetCharset()
        {
            return record.GetParentName();
        }

        public void SetCharset(string value)
        {
            try
            {
                record.SetParentName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetEncoding()
        {
            return record.GetParentId();
        }

        public void SetEncoding(string value)
        {
            try
            {
                record.SetParentId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns ModRequestCloseTag, while SetLocale writes the phone field.
        /// </summary>
        public string GetLocale()
        {
            return record.ModRequestCloseTag();
        }

        public void SetLocale(string value)
        {
            try
            {
                record.SetPhone(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Write-only: the value goes to the record's connection string, which has no getter in
        /// this class.
        /// </summary>
        public void SetRegion(string value)
        {
            try
            {
                record.SetConnectionString(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the record's outgoing request. SetZone below feeds ProcessResponse instead, and
        /// GetScope returns GetResponseXml.
        /// </summary>
        public string GetZone()
        {
            return record.GetOutgoingRequest();
        }

        public string GetScope()
        {
            return record.GetResponseXml();
        }

        /// <summary>
        /// Hands the value to ProcessResponse, so it is treated as response input for the record
        /// rather than a stored field.
        /// </summary>
        public void SetZone(string value)
        {
            try
            {
                record.ProcessResponse(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// A symmetric pair over the record's QbxmlVersion.
        /// </summary>
        public string GetFormat()
        {
            return record.GetQbxmlVersion();
        }

        public void SetFormat(string value)
        {
            try
            {
                record.SetQbxmlVersion(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Read-only: returns the record's GetId.
        /// </summary>
        public string GetMode()
        {
            return record.GetId();
        }

        public string GetFlags()
        {
            return record.GetResaleNumber();
        }

        public void SetFlags(string value)
        {
            try
            {
                record.SetResaleNumber(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetTag()
        {
            return record.GetSalesRepName();
        }

        public void SetTag(string value)
        {
            try
            {
                record.SetSalesRepName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetOwner()
        {
            return record.GetSalesRepId();
        }

        public void SetOwner(string value)
        {
            try
            {
                record.SetSalesRepId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetRoot()
        {
            return record.GetShippingAddressText();
        }

        public void SetRoot(string value)
        {
            try
            {
                record.SetShippingAddress(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetBase()
        {
            return record.GetTaxCodeName();
        }

        public void SetBase(string value)
        {
            try
            {
                record.SetTaxCodeName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetIdentity()
        {
            return record.GetTaxCodeId();
        }

        public void SetIdentity(string value)
        {
            try
            {
                record.SetTaxCodeId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetKey()
        {
            return record.GetTaxItemName();
        }

        public void SetKey(string value)
        {
            try
            {
                record.SetTaxItemName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetSecret()
        {
            return record.GetTaxItemId();
        }

        public void SetSecret(string value)
        {
            try
            {
                record.SetTaxItemId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetVersion()
        {
            return record.GetTermsName();
        }

        public void SetVersion(string value)
        {
            try
            {
                record.SetTermsName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetStatus()
        {
            return record.GetTermsId();
        }

        public void SetStatus(string value)
        {
            try
            {
                record.SetTermsId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Connect runs the record's AddRequest. Like the other operations, it converts
        /// SdkException into InteropException.
        /// </summary>
        public void Connect()
        {
            try
            {
                record.AddRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast to IConnectorConfig reaches Config even when the record implements that member
        /// explicitly. Config's string result is returned unchanged.
        /// </summary>
        public string Query(string p)
        {
            try
            {
                return ((IConnectorConfig)record).Config(p);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Disconnect runs QueryRequest on the record.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                record.QueryRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Open passes the value to the record's GetRequest.
        /// </summary>
        public void Open(string value)
        {
            try
            {
                record.GetRequest(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Execute casts the record to ListQueryBase, so the call binds to IsCurrentVersionNewer as
        /// declared on that type, while SetAddress calls it through CustomerRecord.
        /// </summary>
        public void Execute(string value)
        {
            try
            {
                ((ListQueryBase)record).IsCurrentVersionNewer(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Passes the name and value pair to SetCustomField unchanged.
        /// </summary>
        public void Submit(string name, string value)
        {
            try
            {
                record.SetCustomField(name, value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Flush runs the record's ModifyRequest.
        /// </summary>
        public void Flush()
        {
            try
            {
                record.ModifyRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Relays an error to the listener's OnError. The method is virtual so a subclass can
        /// intercept it, and it does nothing when no listener was supplied.
        /// </summary>
        public virtual void ReportError(int code, string message)
        {
            if (sink != null)
            {
                sink.OnError(code, message);
            }
        }

        /// <summary>
        /// The handled array is passed along as the same array instance, so a listener can set its
        /// elements for the caller to read. With no listener, the array keeps whatever values it
        /// had.
        /// </summary>
        public virtual void WriteBlobFile(byte[] data, string name, string type, string path, bool[] handled)
        {
            if (sink != null)
            {
                sink.WriteBlobFile(data, name, type, path, handled);
            }
        }

        /// <summary>
        /// Relays the file name to the listener, if there is one.
        /// </summary>
        public virtual void SetFileName(string name)
        {
            if (sink != null)
            {
                sink.SetFileName(name);
            }
        }

        /// <summary>
        /// Relays the warning text to the listener, if there is one.
        /// </summary>
        public virtual void OnWarning(string message)
        {
            if (sink != null)
            {
                sink.OnWarning(message);
            }
        }

        /// <summary>
        /// Relays the percent and message unchanged, without range checks.
        /// </summary>
        public virtual void OnProgress(int percent, string message)
        {
            if (sink != null)
            {
                sink.OnProgress(percent, message);
            }
        }
    }

    /// <summary>
    /// Presents a Deposit through the DepositData accessors. The deposit lines are the list
    /// returned by record.GetOutgoingRequest(), and the indexed item methods address it by position
    /// and cast each element to DepositLine. The same getter/setter asymmetry as in SessionProxy
    /// applies, so read each method body.
    /// </summary>
    internal class RecordListProxy : DepositData, IWarningSink, IBlobWriter, IDisposable
    {
        /// <summary>
        /// The wrapped Deposit. It is null if its construction threw SdkException, and null after
        /// Dispose.
        /// </summary>
        private Deposit record = null;
        /// <summary>
        /// Optional listener of type IChannelWriter that receives relayed notifications.
        /// </summary>
        private IChannelWriter sink = null;

        public RecordListProxy() : this(null)
        {
        }

        /// <summary>
        /// Stores the listener first, then creates the Deposit and applies its defaults.
        /// </summary>
        public RecordListProxy(IChannelWriter listener)
        {
            sink = listener;
            try
            {
                // The proxy serves as both of the Deposit's callback arguments.
                record = new Deposit(this, this);
                record.SetCashBackMemo("");
                // GetRequest("") and LoadCertificateFile("") two lines below are the targets of
                // SetSubtitle and SetNote, so these calls give those accessors an empty starting
                // value.
                record.GetRequest("");
                record.SetStatusText("");
                record.LoadCertificateFile("");
                record.SetDepositToAccountName("");
                record.SetDepositToAccountId("");
                record.SetMemo("");
                record.SetConnectionString("");
                // Request mode starts at 0, and no public member here changes it.
                record.SetRequestMode(0);
                record.SetTransactionDate("");
            }
            catch (SdkException)
            {
            }
        }

        /// <summary>
        /// Idempotent: after the first call, record is null and later calls skip the release.
        /// </summary>
        public void Dispose()
        {
            if (record != null)
            {
                record.Dispose();
                record = null;
            }
        }

        /// <summary>
        /// Returns GetMessageSetId, while SetTitle writes the cash-back memo.
        /// </summary>
        public string GetTitle()
        {
            return record.GetMessageSetId();
        }

        public void SetTitle(string value)
        {
            try
            {
                record.SetCashBackMemo(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetSubtitle()
        {
            return record.GetCashBackAccountName();
        }

        /// <summary>
        /// Calls GetRequest directly on the Deposit, whereas Assign reaches GetRequest through a
        /// QbRequestBase cast.
        /// </summary>
        public void SetSubtitle(string value)
        {
            try
            {
                record.GetRequest(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetCashBackReturnAccount. SetDescription writes SetStatusText.
        /// </summary>
        public string GetDescription()
        {
            return record.GetCashBackReturnAccount();
        }

        public void SetDescription(string value)
        {
            try
            {
                record.SetStatusText(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetNote()
        {
            return record.GetCashBackAccountId();
        }

        /// <summary>
        /// Read-only: returns RejectWebExport.
        /// </summary>
        public string GetAuthor()
        {
            return record.RejectWebExport();
        }

        /// <summary>
        /// Hands the value to LoadCertificateFile.
        /// </summary>
        public void SetNote(string value)
        {
            try
            {
                record.LoadCertificateFile(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Removing shifts later lines down by one. With lines A, B, C, RemoveItemAt(0) leaves B at
        /// index 0 and C at index 1. An invalid index fails in the list unwrapped, because there is
        /// no try block here.
        /// </summary>
        public void RemoveItemAt(int index)
        {
            record.GetOutgoingRequest().RemoveAt(index);
        }

        /// <summary>
        /// Empties the line list, so GetItemCount returns 0 until AddItem is called.
        /// </summary>
        public void ClearItems()
        {
            record.GetOutgoingRequest().Clear();
        }

        /// <summary>
        /// Appends a blank DepositLine at the end. With two lines present, the new one lands at
        /// index 2 and GetItemCount becomes 3. Fill it through the SetItem methods with that index.
        /// </summary>
        public void AddItem()
        {
            record.GetOutgoingRequest().Add(new DepositLine());
        }

        /// <summary>
        /// The valid item indexes run from 0 to this count minus 1.
        /// </summary>
        public int GetItemCount()
        {
            return record.GetOutgoingRequest().Count;
        }

        /// <summary>
        /// Casts the list element to DepositLine before reading the account id. A wrong index fails
        /// in the list indexer.
        /// </summary>
        public string GetItemName(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetAccountId();
        }

        /// <summary>
        /// Only SdkException from SetAccountId is wrapped. Index errors from the list escape in
        /// their own type.
        /// </summary>
        public void SetItemName(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetAccountId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemTitle(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetAccountName();
        }

        public void SetItemTitle(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetAccountName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the line's amount, while SetItemNote writes SetPrefix.
        /// </summary>
        public string GetItemNote(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetAmount();
        }

        public void SetItemNote(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetPrefix(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemValue(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetCheckNumber();
        }

        public void SetItemValue(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetCheckNumber(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemCategory(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetClassId();
        }

        public void SetItemCategory(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetClassId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemCode(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetClassName();
        }

        public void SetItemCode(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetClassName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemDetail(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetEntityId();
        }

        /// <summary>
        /// Passes the value to the line's FindChildValue.
        /// </summary>
        public void SetItemDetail(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).FindChildValue(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemLabel(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetEntityName();
        }

        public void SetItemLabel(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetEntityName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns ParentOrDefault from the line. SetItemColor casts through AddModField.
        /// </summary>
        public string GetItemColor(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).ParentOrDefault();
        }

        /// <summary>
        /// The extra cast to AddModField binds FindChildValue to that type's declaration, while
        /// SetItemDetail calls it through DepositLine.
        /// </summary>
        public void SetItemColor(int index, string value)
        {
            try
            {
                ((AddModField)(DepositLine)record.GetOutgoingRequest()[index]).FindChildValue(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemSize(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetMemo();
        }

        /// <summary>
        /// Writes SetElementName on the line, while GetItemSize reads its memo.
        /// </summary>
        public void SetItemSize(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetElementName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemWeight(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetPaymentTxnId();
        }

        public void SetItemWeight(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetPaymentTxnId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemRank(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetPaymentTxnLineId();
        }

        /// <summary>
        /// Writes SetOverrideName on the line, while GetItemRank reads its payment transaction line
        /// id.
        /// </summary>
        public void SetItemRank(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetOverrideName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemScore(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetPaymentMethodId();
        }

        public void SetItemScore(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetPaymentMethodId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemGroup(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetPaymentMethodName();
        }

        public void SetItemGroup(int index, string value)
        {
            try
            {
                ((DepositLine)record.GetOutgoingRequest()[index]).SetPaymentMethodName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Read-only: returns the line's transaction id.
        /// </summary>
        public string GetItemStamp(int index)
        {
            return ((DepositLine)record.GetOutgoingRequest()[index]).GetTxnId();
        }

        /// <summary>
        /// A symmetric pair over the deposit-to account name.
        /// </summary>
        public string GetOwner()
        {
            return record.GetDepositToAccountName();
        }

        public void SetOwner(string value)
        {
            try
            {
                record.SetDepositToAccountName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetRequestMessage, while SetVersion writes the deposit-to account id.
        /// </summary>
        public string GetVersion()
        {
            return record.GetRequestMessage();
        }

        public void SetVersion(string value)
        {
            try
            {
                record.SetDepositToAccountId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetChecksum()
        {
            return record.HasQboeCredentials();
        }

        public void SetChecksum(string value)
        {
            try
            {
                record.SetMemo(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Write-only: the value goes to the connection string.
        /// </summary>
        public void SetSeal(string value)
        {
            try
            {
                record.SetConnectionString(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Deposit's own GetOutgoingRequest returns the line list used by the item methods. The
        /// cast to QbRequestBase selects the base member, which returns a string here.
        /// </summary>
        public string GetSource()
        {
            return ((QbRequestBase)record).GetOutgoingRequest();
        }

        public string GetPath()
        {
            return record.GetResponseXml();
        }

        /// <summary>
        /// Feeds the value to ProcessResponse. GetPath returns GetResponseXml.
        /// </summary>
        public void SetPath(string value)
        {
            try
            {
                record.ProcessResponse(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public void SetUrl(string value)
        {
            try
            {
                record.SetQbxmlVersion(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns BuildAcctSyncExport, while SetUrl writes the QbxmlVersion.
        /// </summary>
        public string GetUrl()
        {
            return record.BuildAcctSyncExport();
        }

        public string GetTag()
        {
            return record.GetIncludeLinkedTxns();
        }

        /// <summary>
        /// Returns ParseConnectionString. SetKind writes the transaction date.
        /// </summary>
        public string GetKind()
        {
            return record.ParseConnectionString();
        }

        public void SetKind(string value)
        {
            try
            {
                record.SetTransactionDate(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Reset runs AddRequest, the same record call that SessionProxy.Connect makes.
        /// </summary>
        public void Reset()
        {
            try
            {
                record.AddRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast to IConnectorConfig reaches Config even if the member is implemented
        /// explicitly.
        /// </summary>
        public string Query(string p)
        {
            try
            {
                return ((IConnectorConfig)record).Config(p);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Refresh runs QueryRequest.
        /// </summary>
        public void Refresh()
        {
            try
            {
                record.QueryRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Binds GetRequest through QbRequestBase, unlike SetSubtitle, which calls it on Deposit
        /// directly.
        /// </summary>
        public void Assign(string value)
        {
            try
            {
                ((QbRequestBase)record).GetRequest(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Passes the name and value to SetCustomField.
        /// </summary>
        public void Merge(string name, string value)
        {
            try
            {
                record.SetCustomField(name, value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Commit runs ModifyRequest.
        /// </summary>
        public void Commit()
        {
            try
            {
                record.ModifyRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Relays to the IChannelWriter listener's OnError, and does nothing without a listener.
        /// </summary>
        public virtual void ReportError(int code, string message)
        {
            if (sink != null)
            {
                sink.OnError(code, message);
            }
        }

        /// <summary>
        /// The listener receives the same handled array and can set its elements. With no listener,
        /// the array is left as it was.
        /// </summary>
        public virtual void WriteBlobFile(byte[] data, string name, string type, string path, bool[] handled)
        {
            if (sink != null)
            {
                sink.WriteBlobFile(data, name, type, path, handled);
            }
        }

        public virtual void SetFileName(string name)
        {
            if (sink != null)
            {
                sink.SetFileName(name);
            }
        }

        public virtual void OnWarning(string message)
        {
            if (sink != null)
            {
                sink.OnWarning(message);
            }
        }

        public virtual void OnProgress(int percent, string message)
        {
            if (sink != null)
            {
                sink.OnProgress(percent, message);
            }
        }
    }

    /// <summary>
    /// Presents an Employee through the EmployeeData accessors. The indexed item methods work on
    /// the Earnings list from GetEarnings(). The Nested members drive the object from
    /// GetSickHours() and the Aux members drive GetVacationHours(), with the same member mapping in
    /// both groups. Getters and setters of one name can reach different record members.
    /// </summary>
    internal class ProfileProxy : EmployeeData, IWarningSink, IBlobWriter, IDisposable
    {
        /// <summary>
        /// The wrapped Employee. It is null if its construction threw SdkException, and null after
        /// Dispose.
        /// </summary>
        private Employee record = null;
        /// <summary>
        /// Optional IBlockSink listener that receives relayed notifications.
        /// </summary>
        private IBlockSink sink = null;

        public ProfileProxy() : this(null)
        {
        }

        /// <summary>
        /// Stores the listener, creates the Employee and sets defaults. The sick-hours and
        /// vacation-hours objects receive no defaults here.
        /// </summary>
        public ProfileProxy(IBlockSink listener)
        {
            sink = listener;
            try
            {
                record = new Employee(this, this);
                record.SetAccountNumber("");
                record.SetAddress("");
                record.SetAltPhone("");
                record.SetEmail("");
                record.SetName("");
                // Employee type, gender and pay period use int defaults of 0, matching the int
                // accessors SetLimit, SetOffset and SetPriority.
                record.SetEmployeeType(0);
                record.SetGender(0);
                record.SetHiredDate("");
                // SetDebugTrace(true) is the target of SetEnabled, so that setter's member starts
                // at true.
                record.SetDebugTrace(true);
                // FindFieldIndex, IsVersionAtLeast and ParseDataExt receive empty strings here.
                // They are the targets of SetCaption, SetHeader and SetSummary.
                record.FindFieldIndex("");
                record.SetPayPeriod(0);
                record.SetPayrollClassId("");
                record.SetPayrollClassName("");
                record.IsVersionAtLeast("");
                record.SetConnectionString("");
                record.SetRequestMode(0);
                record.SetReleasedDate("");
                record.ParseDataExt("");
                // SetUseTimeData(0) is the target of SetRevision.
                record.SetUseTimeData(0);
            }
            catch (SdkException)
            {
            }
        }

        /// <summary>
        /// Repeated calls do nothing once record has been released and set to null.
        /// </summary>
        public void Dispose()
        {
            if (record != null)
            {
                record.Dispose();
                record = null;
            }
        }

        /// <summary>
        /// A symmetric pair over the account number.
        /// </summary>
        public string GetBaseUrl()
        {
            return record.GetAccountNumber();
        }

        public void SetBaseUrl(string value)
        {
            try
            {
                record.SetAccountNumber(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns IsInternationalCountry, while SetAccount writes the address.
        /// </summary>
        public string GetAccount()
        {
            return record.IsInternationalCountry();
        }

        public void SetAccount(string value)
        {
            try
            {
                record.SetAddress(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetSession()
        {
            return record.GetMessageSetId();
        }

        public void SetSession(string value)
        {
            try
            {
                record.SetAltPhone(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Removing shifts later earnings lines down by one index. There is no try block, so list
        /// errors propagate unwrapped.
        /// </summary>
        public void RemoveItemAt(int index)
        {
            record.GetEarnings().RemoveAt(index);
        }

        public void ClearItems()
        {
            record.GetEarnings().Clear();
        }

        /// <summary>
        /// Appends a blank Earnings entry at index GetItemCount() before the call.
        /// </summary>
        public void AddItem()
        {
            record.GetEarnings().Add(new Earnings());
        }

        public int GetItemCount()
        {
            return record.GetEarnings().Count;
        }

        /// <summary>
        /// Returns the entry's rate, while SetItemKey writes SetExcludeMode.
        /// </summary>
        public string GetItemKey(int index)
        {
            return ((Earnings)record.GetEarnings()[index]).GetRate();
        }

        public void SetItemKey(int index, string value)
        {
            try
            {
                ((Earnings)record.GetEarnings()[index]).SetExcludeMode(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns IsFlagged as a string. SetItemText writes SetRatePercent.
        /// </summary>
        public string GetItemText(int index)
        {
            return ((Earnings)record.GetEarnings()[index]).IsFlagged();
        }

        public void SetItemText(int index, string value)
        {
            try
            {
                ((Earnings)record.GetEarnings()[index]).SetRatePercent(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetItemHint(int index)
        {
            return ((Earnings)record.GetEarnings()[index]).GetCategoryLevel();
        }

        public void SetItemHint(int index, string value)
        {
            try
            {
                ((Earnings)record.GetEarnings()[index]).SetAltVersion(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetValueOrBuild. SetItemFlag writes the payroll item wage id.
        /// </summary>
        public string GetItemFlag(int index)
        {
            return ((Earnings)record.GetEarnings()[index]).GetValueOrBuild();
        }

        public void SetItemFlag(int index, string value)
        {
            try
            {
                ((Earnings)record.GetEarnings()[index]).SetPayrollItemWageId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetCursor()
        {
            return record.RejectWebExport();
        }

        public void SetCursor(string value)
        {
            try
            {
                record.SetEmail(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// On Employee, GetConnectionMode returns a string directly, unlike the sub-object it
        /// returns in SessionProxy.
        /// </summary>
        public string GetFilter()
        {
            return record.GetConnectionMode();
        }

        public void SetFilter(string value)
        {
            try
            {
                record.SetName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Both sides use the employee type int, which starts at 0.
        /// </summary>
        public int GetLimit()
        {
            return record.GetEmployeeType();
        }

        public void SetLimit(int value)
        {
            try
            {
                record.SetEmployeeType(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Both sides use the gender int, which starts at 0.
        /// </summary>
        public int GetOffset()
        {
            return record.GetGender();
        }

        public void SetOffset(int value)
        {
            try
            {
                record.SetGender(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetMarker()
        {
            return record.GetHiredDate();
        }

        public void SetMarker(string value)
        {
            try
            {
                record.SetHiredDate(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetIsActive, while SetEnabled writes SetDebugTrace.
        /// </summary>
        public bool IsEnabled()
        {
            return record.GetIsActive();
        }

        public void SetEnabled(bool value)
        {
            try
            {
                record.SetDebugTrace(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns AddRequestOpenTag. SetCaption passes its value to FindFieldIndex.
        /// </summary>
        public string GetCaption()
        {
            return record.AddRequestOpenTag();
        }

        public void SetCaption(string value)
        {
            try
            {
                record.FindFieldIndex(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public int GetPriority()
        {
            return record.GetPayPeriod();
        }

        public void SetPriority(int value)
        {
            try
            {
                record.SetPayPeriod(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAnchor()
        {
            return record.GetPayrollClassId();
        }

        public void SetAnchor(string value)
        {
            try
            {
                record.SetPayrollClassId(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetTrail()
        {
            return record.GetPayrollClassName();
        }

        public void SetTrail(string value)
        {
            try
            {
                record.SetPayrollClassName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the QbxmlVersion, while SetHeader calls IsVersionAtLeast. SetFormat is the
        /// setter that writes the version.
        /// </summary>
        public string GetHeader()
        {
            return record.GetQbxmlVersion();
        }

        public void SetHeader(string value)
        {
            try
            {
                record.IsVersionAtLeast(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Write-only: the value goes to the connection string.
        /// </summary>
        public void SetFooter(string value)
        {
            try
            {
                record.SetConnectionString(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the outgoing request string. SetPattern feeds ProcessResponse, and GetFormat
        /// returns GetResponseXml.
        /// </summary>
        public string GetPattern()
        {
            return record.GetOutgoingRequest();
        }

        public string GetFormat()
        {
            return record.GetResponseXml();
        }

        public void SetPattern(string value)
        {
            try
            {
                record.ProcessResponse(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public void SetFormat(string value)
        {
            try
            {
                record.SetQbxmlVersion(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Read-only: returns GetMessageFooter.
        /// </summary>
        public string GetCode()
        {
            return record.GetMessageFooter();
        }

        public string GetDetail()
        {
            return record.GetReleasedDate();
        }

        public void SetDetail(string value)
        {
            try
            {
                record.SetReleasedDate(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// GetSickHours is called again on every Nested access. The count comes from IsLocked, and
        /// SetNestedCount calls BuildXmlForMode.
        /// </summary>
        public int GetNestedCount()
        {
            return record.GetSickHours().IsLocked();
        }

        public void SetNestedCount(int value)
        {
            try
            {
                record.GetSickHours().BuildXmlForMode(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetAccrualStartDate, while SetNestedName writes SetElementName.
        /// </summary>
        public string GetNestedName()
        {
            return record.GetSickHours().GetAccrualStartDate();
        }

        public void SetNestedName(string value)
        {
            try
            {
                record.GetSickHours().SetElementName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetCategoryLevel. SetNestedNote writes the hours accrued.
        /// </summary>
        public string GetNestedNote()
        {
            return record.GetSickHours().GetCategoryLevel();
        }

        public void SetNestedNote(string value)
        {
            try
            {
                record.GetSickHours().SetHoursAccrued(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetNestedValue()
        {
            return record.GetSickHours().GetValueOrBuild();
        }

        public void SetNestedValue(string value)
        {
            try
            {
                record.GetSickHours().SetHoursAvailable(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns GetRequirement. SetNestedCode writes the maximum hours.
        /// </summary>
        public string GetNestedCode()
        {
            return record.GetSickHours().GetRequirement();
        }

        public void SetNestedCode(string value)
        {
            try
            {
                record.GetSickHours().SetMaximumHours(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns ParentHasUpdate. SetNestedFlag writes SetResetEachYear.
        /// </summary>
        public bool IsNestedFlag()
        {
            return record.GetSickHours().ParentHasUpdate();
        }

        public void SetNestedFlag(bool value)
        {
            try
            {
                record.GetSickHours().SetResetEachYear(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the string from the sick-hours Lock call. SetNestedLabel writes the hours used.
        /// </summary>
        public string GetNestedLabel()
        {
            return record.GetSickHours().Lock();
        }

        public void SetNestedLabel(string value)
        {
            try
            {
                record.GetSickHours().SetHoursUsed(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns HasQboeCredentials. SetSummary feeds ParseDataExt.
        /// </summary>
        public string GetSummary()
        {
            return record.HasQboeCredentials();
        }

        public void SetSummary(string value)
        {
            try
            {
                record.ParseDataExt(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// A symmetric pair over UseTimeData, which starts at 0.
        /// </summary>
        public int GetRevision()
        {
            return record.GetUseTimeData();
        }

        public void SetRevision(int value)
        {
            try
            {
                record.SetUseTimeData(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The Aux members mirror the Nested group one for one, but act on the object from
        /// GetVacationHours.
        /// </summary>
        public int GetAuxCount()
        {
            return record.GetVacationHours().IsLocked();
        }

        public void SetAuxCount(int value)
        {
            try
            {
                record.GetVacationHours().BuildXmlForMode(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAuxName()
        {
            return record.GetVacationHours().GetAccrualStartDate();
        }

        public void SetAuxName(string value)
        {
            try
            {
                record.GetVacationHours().SetElementName(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAuxNote()
        {
            return record.GetVacationHours().GetCategoryLevel();
        }

        public void SetAuxNote(string value)
        {
            try
            {
                record.GetVacationHours().SetHoursAccrued(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAuxValue()
        {
            return record.GetVacationHours().GetValueOrBuild();
        }

        public void SetAuxValue(string value)
        {
            try
            {
                record.GetVacationHours().SetHoursAvailable(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        public string GetAuxCode()
        {
            return record.GetVacationHours().GetRequirement();
        }

        public void SetAuxCode(string value)
        {
            try
            {
                record.GetVacationHours().SetMaximumHours(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the vacation object's ParentHasUpdate, while the setter writes SetResetEachYear.
        /// </summary>
        public bool IsAuxFlag()
        {
            return record.GetVacationHours().ParentHasUpdate();
        }

        public void SetAuxFlag(bool value)
        {
            try
            {
                record.GetVacationHours().SetResetEachYear(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Returns the vacation object's Lock result. SetAuxLabel writes the hours used.
        /// </summary>
        public string GetAuxLabel()
        {
            return record.GetVacationHours().Lock();
        }

        public void SetAuxLabel(string value)
        {
            try
            {
                record.GetVacationHours().SetHoursUsed(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Reset runs AddRequest on the Employee.
        /// </summary>
        public void Reset()
        {
            try
            {
                record.AddRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// The cast to IConnectorConfig reaches Config even if the member is implemented
        /// explicitly.
        /// </summary>
        public string Query(string p)
        {
            try
            {
                return ((IConnectorConfig)record).Config(p);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Refresh runs QueryRequest.
        /// </summary>
        public void Refresh()
        {
            try
            {
                record.QueryRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Calls GetRequest directly on the Employee, without the base-type cast used in
        /// RecordListProxy.
        /// </summary>
        public void Assign(string value)
        {
            try
            {
                record.GetRequest(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Passes the value to IsCurrentVersionNewer directly on the Employee.
        /// </summary>
        public void Apply(string value)
        {
            try
            {
                record.IsCurrentVersionNewer(value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Passes the name and value to SetCustomField.
        /// </summary>
        public void Merge(string name, string value)
        {
            try
            {
                record.SetCustomField(name, value);
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Commit runs ModifyRequest.
        /// </summary>
        public void Commit()
        {
            try
            {
                record.ModifyRequest();
            }
            catch (SdkException e)
            {
                throw new InteropException(e);
            }
        }

        /// <summary>
        /// Relays to the IBlockSink listener's OnError, and does nothing without a listener.
        /// </summary>
        public virtual void ReportError(int code, string message)
        {
            if (sink != null)
            {
                sink.OnError(code, message);
            }
        }

        /// <summary>
        /// The listener gets the same handled array and can set its elements. Without a listener,
        /// the array keeps its values.
        /// </summary>
        public virtual void WriteBlobFile(byte[] data, string name, string type, string path, bool[] handled)
        {
            if (sink != null)
            {
                sink.WriteBlobFile(data, name, type, path, handled);
            }
        }

        public virtual void SetFileName(string name)
        {
            if (sink != null)
            {
                sink.SetFileName(name);
            }
        }

        public virtual void OnWarning(string message)
        {
            if (sink != null)
            {
                sink.OnWarning(message);
            }
        }

        /// <summary>
        /// Relays progress unchanged. The percent is not checked or clamped.
        /// </summary>
        public virtual void OnProgress(int percent, string message)
        {
            if (sink != null)
            {
                sink.OnProgress(percent, message);
            }
        }
    }
}
