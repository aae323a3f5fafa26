/*
 * Wraps one ClientCore behind IClientBase, mapping each public getter, setter and action onto a
 * single core member whose name usually does not match the public one. The constructor builds the
 * core, hands it the proxy itself twice, and seeds its settings with empty strings, the string "0"
 * or the integer 0. Dispose then releases it. Setters and actions turn SdkException into
 * InteropException, while getters and the list operations on core.l() and core.F() let exceptions
 * pass unchanged. The callback methods at the end forward to an optional IRecordCache and do
 * nothing when none was supplied.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// Every accessor dereferences core without a null check, so an instance is usable only between
    /// a constructor that built the core and the call to Dispose.
    /// </summary>
    internal class ClientProxy : IClientBase, IWarningSink, IBlobWriter, IDisposable
    {
        /// <summary>
        /// Chains with a null cache, so the callback methods below become no-ops and anything
        /// reported through them is dropped.
        /// </summary>
        public ClientProxy() : this(null)
        {
        }
        /// <summary>
        /// Assigned once by the constructor and set back to null by Dispose; no other member
        /// reassigns it.
        /// </summary>
        ClientCore core = null;
        /// <summary>
        /// Optional receiver for the callback methods; each of them tests it for null before
        /// forwarding.
        /// </summary>
        IRecordCache cache = null;
        public ClientProxy(IRecordCache recordCache)
        {
            // Stored before the core is built, so cache is already in place if ClientCore's
            // constructor reaches back into this object through the references passed to it.
            cache = recordCache;
            // SdkException from the constructor or any seeding call is swallowed and construction
            // still succeeds. If ClientCore's constructor itself threw, core stays null and the
            // first member used later throws NullReferenceException. Exceptions of other types
            // leave the constructor.
            try
            {
                // The proxy passes itself for both arguments, so the core holds a reference back
                // to this object and can reach the callback methods defined below.
                core = new ClientCore(this, this);
                // Seeds the settings one after another. If one of them throws SdkException, the
                // catch ends the sequence there, and the settings after it keep whatever
                // ClientCore set up.
                core.AJ("");
                core.AA("");
                core.l("");
                core.y("");
                core.M("0");
                core.H("0");
                core.v("0");
                core.N("");
                core.B(0);
                core.p("");
                core.I("");
                core.z("");
                core.AB("");
                core.SetConnectionString("");
                core.SetRequestMode(0);
                core.W("");
                core.O("");
            }
            catch (SdkException)
            {
            }
        }
        /// <summary>
        /// Disposing the core and nulling the field makes a second Dispose do nothing. Any other
        /// member called afterwards dereferences a null core and throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (core != null)
            {
                core.Dispose();
                core = null;
            }
        }
        /// <summary>
        /// Getters call the core outside any try block, so an SdkException raised while reading
        /// reaches the caller as SdkException rather than InteropException.
        /// </summary>
        public string GetName()
        {
            string RetVal = core.vA();
            return RetVal;
        }
        /// <summary>
        /// Setters in this class share this shape: Value goes unchanged to one core member, and an
        /// SdkException is rethrown as a new InteropException built from it. Other exception types
        /// are not caught.
        /// </summary>
        public void SetName(string Value)
        {
            try
            {
                core.AJ(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetPath()
        {
            string RetVal = core.vB();
            return RetVal;
        }
        public void SetPath(string Value)
        {
            try
            {
                core.AA(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetMode()
        {
            string RetVal = core.I();
            return RetVal;
        }
        public void SetMode(string Value)
        {
            try
            {
                core.l(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetOwner()
        {
            string RetVal = core.vE();
            return RetVal;
        }
        public void SetOwner(string Value)
        {
            try
            {
                core.y(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetLabel()
        {
            string RetVal = core.J();
            return RetVal;
        }
        public void SetLabel(string Value)
        {
            try
            {
                core.M(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetTitle()
        {
            string RetVal = core.S();
            return RetVal;
        }
        public void SetTitle(string Value)
        {
            try
            {
                core.H(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// No getter in this class reads this value back. core.v(Value) is the string overload,
        /// distinct from the parameterless core.v() that GetRevision reads as an int.
        /// </summary>
        public void SetSummary(string Value)
        {
            try
            {
                core.v(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// core.t() takes no argument and is a different member from the t(string) that Translate
        /// reaches through IConnectorConfig.
        /// </summary>
        public string GetNotes()
        {
            string RetVal = core.t();
            return RetVal;
        }
        public void SetNotes(string Value)
        {
            try
            {
                core.N(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns an int, unlike the string getters around it; the constructor seeds it with 0
        /// through core.B.
        /// </summary>
        public int GetRevision()
        {
            int RetVal = core.v();
            return RetVal;
        }
        public void SetRevision(int Value)
        {
            try
            {
                core.B(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Entry members work on the collection returned by the parameterless core.l(), which is a
        /// different member from the l(string) used by SetMode. Index is not checked here and
        /// nothing is wrapped, so an out-of-range index fails with whatever that collection throws.
        /// </summary>
        public void RemoveEntry(int Index)
        {
            core.l().RemoveAt(Index);
        }
        public void ClearEntries()
        {
            core.l().Clear();
        }
        /// <summary>
        /// Appends a default ItemGroupLine. For example, with two entries the new one is at index 2
        /// and GetEntryCount then returns 3, so its fields are filled with SetEntryKey(2, ...) and
        /// the matching setters.
        /// </summary>
        public void AddEntry()
        {
            core.l().Add(new ItemGroupLine());
        }
        public int GetEntryCount()
        {
            int RetVal = core.l().Count;
            return RetVal;
        }
        /// <summary>
        /// Each entry accessor fetches core.l() again, looks the element up by position and casts
        /// it to ItemGroupLine. The cast throws InvalidCastException if the element at Index is of
        /// another type.
        /// </summary>
        public string GetEntryKey(int Index)
        {
            string RetVal = ((ItemGroupLine)core.l()[Index]).GetRequirement();
            return RetVal;
        }
        public void SetEntryKey(int Index, string Value)
        {
            try
            {
                ((ItemGroupLine)core.l()[Index]).SetItemId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryValue(int Index)
        {
            string RetVal = ((ItemGroupLine)core.l()[Index]).GetItemName();
            return RetVal;
        }
        public void SetEntryValue(int Index, string Value)
        {
            try
            {
                ((ItemGroupLine)core.l()[Index]).SetItemName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetEntryAlias(int Index)
        {
            string RetVal = ((ItemGroupLine)core.l()[Index]).Lock();
            return RetVal;
        }
        public void SetEntryAlias(int Index, string Value)
        {
            try
            {
                ((ItemGroupLine)core.l()[Index]).SetMaxVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// core.H() here is the parameterless member; SetTitle writes through H(string), a separate
        /// member, so a shared core name does not pair a getter with a setter.
        /// </summary>
        public string GetTag()
        {
            string RetVal = core.H();
            return RetVal;
        }
        public void SetTag(string Value)
        {
            try
            {
                core.p(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// core.p() without an argument is separate from the p(string) that SetTag calls, and
        /// likewise core.I() in GetMode is separate from the I(string) that SetFilter calls.
        /// </summary>
        public string GetFilter()
        {
            string RetVal = core.p();
            return RetVal;
        }
        public void SetFilter(string Value)
        {
            try
            {
                core.I(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetSource()
        {
            string RetVal = core.vv();
            return RetVal;
        }
        public void SetSource(string Value)
        {
            try
            {
                core.z(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetTarget()
        {
            string RetVal = core.vk();
            return RetVal;
        }
        public void SetTarget(string Value)
        {
            try
            {
                core.AB(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The accessors from GetDetail through SetRegion each call core.vX() again and read or
        /// write one field of the object it returns. If that call returns null, they throw
        /// NullReferenceException, and only the setters wrap SdkException.
        /// </summary>
        public string GetDetail()
        {
            string RetVal = core.vX().GetAssetAccountId();
            return RetVal;
        }
        public void SetDetail(string Value)
        {
            try
            {
                core.vX().SetAssetAccountId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetRemark()
        {
            string RetVal = core.vX().GetAssetAccountName();
            return RetVal;
        }
        public void SetRemark(string Value)
        {
            try
            {
                core.vX().SetAssetAccountName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetComment()
        {
            string RetVal = core.vX().GetCogsAccountId();
            return RetVal;
        }
        public void SetComment(string Value)
        {
            try
            {
                core.vX().SetCogsAccountId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetExtra()
        {
            string RetVal = core.vX().GetCogsAccountName();
            return RetVal;
        }
        public void SetExtra(string Value)
        {
            try
            {
                core.vX().SetCogsAccountName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetHint()
        {
            string RetVal = core.vX().GetPurchaseCost();
            return RetVal;
        }
        public void SetHint(string Value)
        {
            try
            {
                core.vX().SetPurchaseCost(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetFlag()
        {
            string RetVal = core.vX().GetPurchaseDate();
            return RetVal;
        }
        public void SetFlag(string Value)
        {
            try
            {
                core.vX().SetPurchaseDate(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetStatus()
        {
            string RetVal = core.vX().GetPurchaseDescription();
            return RetVal;
        }
        public void SetStatus(string Value)
        {
            try
            {
                core.vX().SetPurchaseDescription(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetKind()
        {
            string RetVal = core.vX().GetExpenseAccountId();
            return RetVal;
        }
        public void SetKind(string Value)
        {
            try
            {
                core.vX().SetExpenseAccountId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetCategory()
        {
            string RetVal = core.vX().GetExpenseAccountName();
            return RetVal;
        }
        public void SetCategory(string Value)
        {
            try
            {
                core.vX().SetExpenseAccountName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetGroup()
        {
            string RetVal = core.vX().GetPreferredVendorId();
            return RetVal;
        }
        public void SetGroup(string Value)
        {
            try
            {
                core.vX().SetPreferredVendorId(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetRegion()
        {
            string RetVal = core.vX().GetPreferredVendorName();
            return RetVal;
        }
        public void SetRegion(string Value)
        {
            try
            {
                core.vX().SetPreferredVendorName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Writes the core's connection string, which the constructor seeds with an empty string;
        /// no getter here reads it back.
        /// </summary>
        public void SetLocale(string Value)
        {
            try
            {
                core.SetConnectionString(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Returns the core's outgoing request text; nothing in this method builds or checks a URL.
        /// </summary>
        public string GetUrl()
        {
            string RetVal = core.GetOutgoingRequest();
            return RetVal;
        }
        public string GetHost()
        {
            string RetVal = core.GetResponseXml();
            return RetVal;
        }
        /// <summary>
        /// Passes Value to ProcessResponse; a failure in that call reaches the caller as
        /// InteropException.
        /// </summary>
        public void SetEndpoint(string Value)
        {
            try
            {
                core.ProcessResponse(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public void SetBinding(string Value)
        {
            try
            {
                core.SetQbxmlVersion(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetVersion()
        {
            string RetVal = core.R();
            return RetVal;
        }
        /// <summary>
        /// core.z() here is the parameterless member, separate from the z(string) that SetSource
        /// writes through.
        /// </summary>
        public string GetHash()
        {
            string RetVal = core.z();
            return RetVal;
        }
        public void SetHash(string Value)
        {
            try
            {
                core.W(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetSignature()
        {
            string RetVal = core.O();
            return RetVal;
        }
        public void SetSignature(string Value)
        {
            try
            {
                core.O(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Item members mirror the entry members, but they work on the collection from core.F() and
        /// cast each element to ItemSalesTax. Index is not checked, and Add, Remove, Clear and
        /// Count are not wrapped.
        /// </summary>
        public void RemoveItem(int Index)
        {
            core.F().RemoveAt(Index);
        }
        public void ClearItems()
        {
            core.F().Clear();
        }
        /// <summary>
        /// Appends a default ItemSalesTax. With one item, the new one is at index 1 and
        /// GetItemCount returns 2.
        /// </summary>
        public void AddItem()
        {
            core.F().Add(new ItemSalesTax());
        }
        public int GetItemCount()
        {
            int RetVal = core.F().Count;
            return RetVal;
        }
        public string GetItemKey(int Index)
        {
            string RetVal = ((ItemSalesTax)core.F()[Index]).GetItemSalesTaxRef();
            return RetVal;
        }
        public void SetItemKey(int Index, string Value)
        {
            try
            {
                ((ItemSalesTax)core.F()[Index]).SetItemSalesTaxRef(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        public string GetItemValue(int Index)
        {
            string RetVal = ((ItemSalesTax)core.F()[Index]).GetItemSalesTaxName();
            return RetVal;
        }
        public void SetItemValue(int Index, string Value)
        {
            try
            {
                ((ItemSalesTax)core.F()[Index]).SetItemSalesTaxName(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Reset, Commit, Apply and Flush forward to AddRequest, QueryRequest, GetRequest and
        /// ModifyRequest and only wrap SdkException. This class imposes no order among them.
        /// </summary>
        public void Reset()
        {
            try
            {
                core.AddRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The cast selects IConnectorConfig's t(string), which differs from the parameterless
        /// core.t() read by GetNotes. It throws InvalidCastException at run time if core does not
        /// implement that interface.
        /// </summary>
        public string Translate(string Modifiers)
        {
            try
            {
                return ((IConnectorConfig)core).t(Modifiers);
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
                core.QueryRequest();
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
                core.GetRequest(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The cast binds the call to ListQueryBase's IsCurrentVersionNewer. If ClientCore hides
        /// that member with new, the base version still runs here, and any return value is
        /// discarded.
        /// </summary>
        public void Import(string Value)
        {
            try
            {
                ((ListQueryBase)core).IsCurrentVersionNewer(Value);
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// Name and Value are handed unchanged to SetCustomField; an empty or repeated Name is
        /// whatever that member makes of it.
        /// </summary>
        public void Merge(string Name, string Value)
        {
            try
            {
                core.SetCustomField(Name, Value);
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
                core.ModifyRequest();
            }
            catch (SdkException ex)
            {
                throw new InteropException(ex);
            }
        }
        /// <summary>
        /// The callbacks are virtual so a subclass can intercept them. Here each one passes its
        /// arguments unchanged to cache and does nothing when cache is null.
        /// </summary>
        public virtual void ReportError(int iError, string strError)
        {
            if (cache != null)
                cache.ReportError(iError, strError);
        }
        /// <summary>
        /// result is an array, so any element that cache sets is visible to whoever passed the
        /// array in.
        /// </summary>
        public virtual void WriteBlobFile(byte[] imgpos, string fname, string para, string img, bool[] result)
        {
            if (cache != null)
                cache.WriteBlobFile(imgpos, fname, para, img, result);
        }
        public virtual void SetFileName(string strMessage)
        {
            if (cache != null)
                cache.SetFileName(strMessage);
        }
        public virtual void OnWarning(string strMessage)
        {
            if (cache != null)
                cache.OnWarning(strMessage);
        }
        public virtual void OnProgress(int iProgress, string strMessage)
        {
            if (cache != null)
                cache.OnProgress(iProgress, strMessage);
        }
    }
}
