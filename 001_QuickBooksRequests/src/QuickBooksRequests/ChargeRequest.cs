/*
 * Adapts a BillPaymentTransaction from the CData QuickBooks provider to flat get and set methods,
 * in the same shape as BillRequest. The constructor creates the transaction with this instance as
 * its callback target, gives a set of its fields starting values, and drops any SdkException.
 * Header accessors map onto transaction members, and the Entry methods index into the
 * GetAppliedToTxns collection of AppliedToTxnLine elements. Flush, Reset and Refresh issue add,
 * query and modify requests, callbacks pass to the optional _p reader, and Dispose releases the
 * transaction.
 */
using System;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
	internal class ChargeRequest : BillPaymentState, IWarningSink, IBlobWriter, IDisposable
	{
		/// <summary>
		/// With no reader, every callback stops at its null check and is dropped.
		/// </summary>
		public ChargeRequest() : this(null)
		{
		}
		/// <summary>
		/// The wrapped transaction. It is null after Dispose or after a failed creation, and other
		/// members use it without a check.
		/// </summary>
		private BillPaymentTransaction _native = null;
		private IChannelReader _p = null;

		public ChargeRequest(IChannelReader p)
		{
			_p = p;
			// Any SdkException from creation or from the setup calls is swallowed here. If the
			// transaction constructor itself throws, _native stays null.
			try {
				_native = new BillPaymentTransaction(this, this);
				// The calls below start the fields that the public setters write as empty, false
				// or zero. An exception part-way through skips the remaining calls.
				_native.SetApAccountName("");
				_native.SetXPath("");
				_native.SetBankAccountName("");
				_native.SetBankAccountRef("");
				_native.IsVersionAtLeast("");
				_native.LoadCertificateFile("");
				_native.SetIsToBePrinted(false);
				_native.SetMemo("");
				_native.GetRequest("");
				_native.HasXPathResult("");
				_native.SetPaymentMethod(0);
				_native.SetConnectionString("");
				_native.SetRequestMode(0);
				_native.SetRefNumber("");
				_native.SetMessageSetId("");
			} catch (SdkException ex) {
			}

		}
		/// <summary>
		/// Disposing twice is harmless because the reference is cleared. No other member may be
		/// used after this.
		/// </summary>
		public void Dispose(){
			if ((_native != null)) {
				_native.Dispose();
				_native = null;
			}
		}

		/// <summary>
		/// GetTag and GetSubject are read-only. Getters have no try block, so an SdkException
		/// passes through unwrapped, and a getter need not return what a same-named setter wrote.
		/// </summary>
		public string GetTag()
		{
			string ret = _native.GetAddress();
			return ret;
		}
		public string GetSubject()
		{
			string ret = _native.RejectWebExport();
			return ret;
		}
		public string GetBody()
		{
			string ret = _native.AddRequestOpenTag();
			return ret;
		}
		public void SetBody(string value)
		{
			try {
				_native.SetApAccountName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetHeader()
		{
			string ret = _native.GetMessageFooter();
			return ret;
		}
		public void SetHeader(string value)
		{
			try {
				_native.SetXPath(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Entry methods fetch GetAppliedToTxns on each call and index it without a range check.
		/// Valid indexes run from 0 to GetEntryCount() minus one, and each element must be an
		/// AppliedToTxnLine for the casts to succeed.
		/// </summary>
		public void RemoveEntryAt(int index)
		{
			_native.GetAppliedToTxns().RemoveAt(index);
		}
		public void ClearEntries()
		{
			_native.GetAppliedToTxns().Clear();
		}
		/// <summary>
		/// Appends a new AppliedToTxnLine. For example, after ClearEntries and two calls to
		/// AddEntry, GetEntryCount returns 2 and the lines sit at indexes 0 and 1.
		/// </summary>
		public void AddEntry()
		{
			_native.GetAppliedToTxns().Add(new AppliedToTxnLine());
		}
		public int GetEntryCount()
		{
			int ret = _native.GetAppliedToTxns().Count;
			return ret;
		}
		public string GetEntryTitle(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).IsFlagged();
			return ret;
		}
		public string GetEntryCode(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetParent();
			return ret;
		}
		public string GetEntryKey(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetCreditMemoAppliedAmount();
			return ret;
		}
		/// <summary>
		/// Entry getters and setters reach different line members. SetEntryAlias writes
		/// SetCachedValue, while GetEntryAlias reads Flag.
		/// </summary>
		public void SetEntryAlias(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetCachedValue(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryAlias(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).Flag();
			return ret;
		}
		public void SetEntryRank(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetCreditMemoId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryRank(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).MarkReady();
			return ret;
		}
		public void SetEntryCode(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetDiscountAccountFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryNote(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetRequirement();
			return ret;
		}
		public void SetEntryNote(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetDiscountAccountListId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryOwner(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetCategoryLevel();
			return ret;
		}
		public void SetEntryOwner(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetDiscountAmount(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void SetEntryTitle(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetPaymentAmount(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryPath(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetRequiredLevel();
			return ret;
		}
		public void SetEntryLabel(int index, string value)
		{
			try {
				((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).SetTxnId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetEntryTag(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).ParentHasUpdate();
			return ret;
		}
		public string GetEntryLabel(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetTransactionDate();
			return ret;
		}
		public string GetEntryValue(int index)
		{
			string ret = ((AppliedToTxnLine) this._native.GetAppliedToTxns()[index]).GetTxnType();
			return ret;
		}
		public string GetFooter()
		{
			string ret = _native.GetRequestMessage();
			return ret;
		}
		public void SetFooter(string value)
		{
			try {
				_native.SetBankAccountName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetStatus()
		{
			string ret = _native.GetBankAccountRef();
			return ret;
		}
		public void SetStatus(string value)
		{
			try {
				_native.SetBankAccountRef(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetSubtitle()
		{
			string ret = _native.GetCreditCardAccountName();
			return ret;
		}
		public void SetSubtitle(string value)
		{
			try {
				_native.IsVersionAtLeast(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetCaption()
		{
			string ret = _native.IsQbpos();
			return ret;
		}
		public void SetCaption(string value)
		{
			try {
				_native.LoadCertificateFile(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Enabled reads GetMessageSetId as a bool but writes SetIsToBePrinted. The constructor
		/// starts that printed flag at false.
		/// </summary>
		public bool GetEnabled()
		{
			bool ret = _native.GetMessageSetId();
			return ret;
		}
		public void SetEnabled(bool value)
		{
			try {
				_native.SetIsToBePrinted(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetNotes()
		{
			string ret = _native.GetRootElementName();
			return ret;
		}
		public void SetNotes(string value)
		{
			try {
				_native.SetMemo(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetDetails()
		{
			string ret = _native.BuildAcctSyncExport();
			return ret;
		}
		public void SetDetails(string value)
		{
			try {
				_native.GetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetPreview()
		{
			string ret = _native.ModRequestCloseTag();
			return ret;
		}
		public void SetPreview(string value)
		{
			try {
				_native.HasXPathResult(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Limit reads GetQbxmlVersion as an int and writes its int through SetPaymentMethod.
		/// SetPattern is the member that writes SetQbxmlVersion.
		/// </summary>
		public int GetLimit()
		{
			int ret = _native.GetQbxmlVersion();
			return ret;
		}
		public void SetLimit(int value)
		{
			try {
				_native.SetPaymentMethod(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// SetMode has no getter; it writes the connection string.
		/// </summary>
		public void SetMode(string value)
		{
			try {
				_native.SetConnectionString(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetPattern()
		{
			string ret = _native.GetOutgoingRequest();
			return ret;
		}
		public string GetFilter()
		{
			string ret = _native.GetResponseXml();
			return ret;
		}
		/// <summary>
		/// SetFilter passes its string to ProcessResponse. ParseResponse further down reaches the
		/// same call through SetFilter.
		/// </summary>
		public void SetFilter(string value)
		{
			try {
				_native.ProcessResponse(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void SetPattern(string value)
		{
			try {
				_native.SetQbxmlVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetPrefix()
		{
			string ret = _native.IsInternationalCountry();
			return ret;
		}
		public string GetSuffix()
		{
			string ret = _native.IsDebugTrace();
			return ret;
		}
		public void SetSuffix(string value)
		{
			try {
				_native.SetRefNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public string GetLocale()
		{
			string ret = _native.HasQboeCredentials();
			return ret;
		}
		public void SetLocale(string value)
		{
			try {
				_native.SetMessageSetId(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Flush, Reset and Refresh issue AddRequest, QueryRequest and ModifyRequest, wrapping
		/// SdkException the same way as the setters.
		/// </summary>
		public void Flush()
		{
			try {
				_native.AddRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Calls Config through the IConnectorConfig interface. The public Config method below
		/// returns this same result.
		/// </summary>
		public string ResolveText(string value)
		{
			try {
				return ((IConnectorConfig) this._native).Config(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void Reset()
		{
			try {
				_native.QueryRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void ApplyFilter(string value)
		{
			try {
				((QbRequestBase) this._native).GetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Passes the name and then the value to SetCustomField without checking either.
		/// </summary>
		public void AssignPair(string p_n, string p_t)
		{
			try {
				_native.SetCustomField(p_n, p_t);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		public void Refresh()
		{
			try {
				_native.ModifyRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}
		/// <summary>
		/// Each short member from here to the callbacks forwards to one public method above and
		/// returns its result unchanged. AppliedToCount and S both return GetEntryCount.
		/// </summary>
		public string mE(string value) { return ResolveText(value); }
		public string Config(string value) { return ResolveText(value); }
		public void ma(string value) { ApplyFilter(value); }
		public void ParseResponse(string value) { SetFilter(value); }
		public string vE() { return GetPattern(); }
		public string vk() { return GetPrefix(); }
		public int z() { return GetLimit(); }
		public void mN(int value) { SetLimit(value); }
		public int S() { return GetEntryCount(); }
		public int AppliedToCount() { return GetEntryCount(); }
		public string a(int index) { return GetEntryPath(index); }
		/// <summary>
		/// The callback methods forward to _p when one was supplied and otherwise do nothing. They
		/// are virtual, so a subclass can take over handling.
		/// </summary>
		public virtual void ReportError(int code, string message)
		{
			if ((_p != null)) {
				_p.ReportError(code, message);
			}
		}
		/// <summary>
		/// When _p is null the success array is not written, so its prior contents stand.
		/// </summary>
		public virtual void WriteBlobFile(byte[] data, string width, string height, string prms, bool[] success)
		{
			if ((_p != null)) {
				_p.WriteBlobFile(data, width, height, prms, success);
			}
		}
		public virtual void SetFileName(string fileName)
		{
			if ((_p != null)) {
				_p.SetFileName(fileName);
			}
		}
		public virtual void OnWarning(string message)
		{
			if ((_p != null)) {
				_p.OnWarning(message);
			}
		}
		public virtual void OnProgress(int code, string message)
		{
			if ((_p != null)) {
				_p.OnProgress(code, message);
			}
		}
	}
}
