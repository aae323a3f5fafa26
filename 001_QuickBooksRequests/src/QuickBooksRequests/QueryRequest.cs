/*
 * Wraps one SearchQuery, passes settings and run commands to it, and turns each SdkException from
 * a setter or command into an InteropException. The constructor stores an optional IRecordFilter,
 * creates the query with this instance as both arguments, and applies starting flags, zeros and
 * empty strings, ignoring SdkException. The AddEntry members each call ParseConnectionString and
 * set one field on the object it returns. Results are read from GetResultItems as TextTriple
 * elements. Callbacks raised through IWarningSink and IBlobWriter go to the filter when one
 * exists. The aliases at the end delegate, many of them to the same few methods.
 */
namespace QuickBooksRequests {
	using System;

	internal class QueryRequest: SettingsBase, IWarningSink, IBlobWriter, IDisposable {
		/// <summary>
		/// Chains with a null filter, so the forwarding callbacks do nothing.
		/// </summary>
		public QueryRequest():this((IRecordFilter)null) {
		}

		/// <summary>
		/// Null if the SearchQuery constructor throws an SdkException, and again after Dispose;
		/// every member that dereferences it then throws NullReferenceException.
		/// </summary>
		private SearchQuery searchQuery = null;

		private IRecordFilter recordFilter = null;

		public QueryRequest(IRecordFilter filter) {
			recordFilter = filter;
			// Starting values go through the normal setters in this order: debug trace on, linked
			// transactions not suppressed, and iteration on. An SdkException skips the remaining
			// steps and is discarded.
			try {
				searchQuery = new SearchQuery(this, this);
				searchQuery.SetDebugTrace(true);
				searchQuery.SetSuppressLinkedTxns(false);
				searchQuery.SetIterateResultsFlag(true);
				searchQuery.BuildRequestMessage(0);
				searchQuery.SetConnectionString("");
				searchQuery.SetRequestMode(0);
				searchQuery.SetQueryType(0);
				searchQuery.SetRetrieveNamesOnly(false);
				searchQuery.SetCustomTypeName("");
			} catch (SdkException) {
			}
		}

		/// <summary>
		/// Repeated calls are harmless because the field is cleared after the first.
		/// </summary>
		public void Dispose() {
			bool isDisposed = searchQuery == null;
			if (!isDisposed) {
				searchQuery.Dispose();
				searchQuery = null;
			}
		}

		public void SetFlagA(bool value) {
			try {
				searchQuery.SetDebugTrace(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetFlagB(bool value) {
			try {
				searchQuery.SetSuppressLinkedTxns(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Reads IsIterateResults, which SetFlagC writes, not SetFlagB.
		/// </summary>
		public bool GetFlagB() {
			bool result = searchQuery.IsIterateResults();
			return result;
		}

		public void SetFlagC(bool value) {
			try {
				searchQuery.SetIterateResultsFlag(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Passes the value to BuildRequestMessage. SetMaxReturned, SetPageSize and F all route
		/// here.
		/// </summary>
		public void SetCounter(int value) {
			try {
				searchQuery.BuildRequestMessage(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetLabel(string value) {
			try {
				searchQuery.SetConnectionString(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetLabel() {
			string result = searchQuery.GetQbxmlVersion();
			return result;
		}

		public void SetCaption(string value) {
			try {
				searchQuery.SetQbxmlVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetOffset(int value) {
			try {
				searchQuery.SetQueryType(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Returns IsQbpos as an int, while SetOffset writes SetQueryType; the aliases S,
		/// RemainingCount and GetRemainingCount read this value.
		/// </summary>
		public int GetOffset() {
			int result = searchQuery.IsQbpos();
			return result;
		}

		/// <summary>
		/// Counts the current result items; no exception here is wrapped.
		/// </summary>
		public int GetEntryCount() {
			int count = searchQuery.GetResultItems().Count;
			return count;
		}

		/// <summary>
		/// Casts the result element to TextTriple and returns its third text. A bad index or
		/// another element type throws unwrapped.
		/// </summary>
		public string GetEntryText(int index) {
			string result = ((TextTriple)searchQuery.GetResultItems()[index]).GetThirdText();
			return result;
		}

		/// <summary>
		/// Sets the credit amount on the object returned by ParseConnectionString. Like each
		/// AddEntry member, it fetches that object again on every call and appends nothing to the
		/// results list.
		/// </summary>
		public void AddEntryName(string value) {
			try {
				searchQuery.ParseConnectionString().SetCreditAmount(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryDetail(string value) {
			try {
				searchQuery.ParseConnectionString().SetDebitAmount(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Takes an int account type; SetAccountType is an alias for it.
		/// </summary>
		public void AddEntryOrder(int value) {
			try {
				searchQuery.ParseConnectionString().SetAccountType(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Sets the active status as an int rather than removing anything from the result list; sW
		/// aliases it.
		/// </summary>
		public void RemoveEntry(int value) {
			try {
				searchQuery.ParseConnectionString().SetActiveStatus(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryNote(string value) {
			try {
				searchQuery.ParseConnectionString().SetBalanceRef(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryHint(string value) {
			try {
				searchQuery.ParseConnectionString().SetBalanceAmount(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntrySize(int value) {
			try {
				searchQuery.ParseConnectionString().SetItemType(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryOwner(string value) {
			try {
				searchQuery.ParseConnectionString().SetModifyTime(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryUnit(string value) {
			try {
				searchQuery.ParseConnectionString().SetCreateTime(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryCaption(string value) {
			try {
				searchQuery.ParseConnectionString().SetAccountNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTag(string value) {
			try {
				searchQuery.ParseConnectionString().SetParentFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTitle(string value) {
			try {
				searchQuery.ParseConnectionString().SetDescription(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryValue(string value) {
			try {
				searchQuery.ParseConnectionString().SetFullName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryIcon(string value) {
			try {
				searchQuery.ParseConnectionString().SetParentRef(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// SetPaidStatus and dd both route to this int setter.
		/// </summary>
		public void AddEntryWeight(int value) {
			try {
				searchQuery.ParseConnectionString().SetPaidStatus(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryColor(string value) {
			try {
				searchQuery.ParseConnectionString().SetCurrencyName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryStyle(string value) {
			try {
				searchQuery.ParseConnectionString().SetStateName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryFormat(string value) {
			try {
				searchQuery.ParseConnectionString().SetCountryName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTooltip(string value) {
			try {
				searchQuery.ParseConnectionString().SetCityName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryAlias(string value) {
			try {
				searchQuery.ParseConnectionString().SetStreetAddress(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryGroup(string value) {
			try {
				searchQuery.ParseConnectionString().SetPostalCode(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryRank(string value) {
			try {
				searchQuery.ParseConnectionString().SetRoutingNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryLink(string value) {
			try {
				searchQuery.ParseConnectionString().SetBankNumber(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryBadge(string value) {
			try {
				searchQuery.ParseConnectionString().SetOriginDate(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryFlag(string value) {
			try {
				searchQuery.ParseConnectionString().SetBalanceDate(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Writes the custom type name, the last default the constructor set.
		/// </summary>
		public void SetDefaultKey(string value) {
			try {
				searchQuery.SetCustomTypeName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Calls Disconnect on the query.
		/// </summary>
		public void ApplyEntries() {
			try {
				searchQuery.Disconnect();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Calls t on the wrapped query. Its result is returned to dF, AddOption, AddConfig and
		/// SetConfig, which all forward here.
		/// </summary>
		public string ResolveEntry(string value) {
			try {
				return searchQuery.t(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Runs ExecuteIteratorSearch. Continue, FetchNextPage, ResetIterator, SearchNext and c all
		/// end up here.
		/// </summary>
		public void CommitEntries() {
			try {
				searchQuery.ExecuteIteratorSearch();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Calls PrepareConnection.
		/// </summary>
		public void ValidateEntries() {
			try {
				searchQuery.PrepareConnection();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Runs ExecuteSearch; Execute, Search, BuildRequests and a all call this.
		/// </summary>
		public void RefreshEntries() {
			try {
				searchQuery.ExecuteSearch();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The callbacks are virtual, and the base versions forward only when a filter was
		/// supplied.
		/// </summary>
		public virtual void ReportError(int code, string message) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.ReportError(code, message);
			}
		}

		/// <summary>
		/// Passes all five arguments to the filter unchanged, including the flags array reference.
		/// </summary>
		public virtual void WriteBlobFile(byte[] data, string name, string path, string kind, bool[] flags) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.WriteBlobFile(data, name, path, kind, flags);
			}
		}

		public virtual void SetFileName(string fileName) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.SetFileName(fileName);
			}
		}

		public virtual void OnWarning(string message) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.OnWarning(message);
			}
		}

		public virtual void OnProgress(int code, string message) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.OnProgress(code, message);
			}
		}
		/// <summary>
		/// Aliases that only delegate, so each shares the wrapping of its target.
		/// </summary>
		public int S() { return GetOffset(); }
		public int RemainingCount() { return GetOffset(); }
		public int GetRemainingCount() { return GetOffset(); }
		public string dF(string v) { return ResolveEntry(v); }
		public void F(int i) { SetCounter(i); }
		public int I() { return GetEntryCount(); }
		public string N(int i) { return GetEntryText(i); }
		public void SetPaidStatus(int i) { AddEntryWeight(i); }
		public string GetResultXml(int i) { return GetEntryText(i); }
		public void SetAccountType(int i) { AddEntryOrder(i); }
		public void dd(int i) { AddEntryWeight(i); }
		public void a() { RefreshEntries(); }
		public void c() { CommitEntries(); }
		public void e(int i) { SetOffset(i); }
		public void sW(int i) { RemoveEntry(i); }
		public int ResultCount() { return GetEntryCount(); }
		public void SetItemType(int i) { AddEntrySize(i); }
		public void SetMaxReturned(int i) { SetCounter(i); }
		public void SetPageSize(int i) { SetCounter(i); }
		public void Execute() { RefreshEntries(); }
		public int GetResultCount() { return GetEntryCount(); }
		public void SetQueryType(int i) { SetOffset(i); }
		public void y(bool v) { SetFlagA(v); }
		public string AddOption(string v) { return ResolveEntry(v); }
		public void SetRequestType(int i) { SetOffset(i); }
		public string GetRequest(int i) { return GetEntryText(i); }
		public int GetRequestCount() { return GetEntryCount(); }
		public void BuildRequests() { RefreshEntries(); }
		public string GetResultId(int i) { return GetEntryText(i); }
		public void Q(string v) { SetCaption(v); }
		public void W(bool v) { SetFlagB(v); }
		public string AddConfig(string v) { return ResolveEntry(v); }
		public void Continue() { CommitEntries(); }
		public void FetchNextPage() { CommitEntries(); }
		public void ResetIterator() { CommitEntries(); }
		public void Search() { RefreshEntries(); }
		public void SearchNext() { CommitEntries(); }
		public void SetAutoIterate(bool v) { SetFlagB(v); }
		public string SetConfig(string v) { return ResolveEntry(v); }
		public void SetSessionKey(string v) { SetCaption(v); }
		public void dC(string v) { AddEntryRank(v); }
		public bool p() { return GetFlagB(); }
		public void sQ(string v) { AddEntryOwner(v); }
		public void se(string v) { AddEntryUnit(v); }
		/// <summary>
		/// The @ prefix lets the keyword do serve as a method name; it forwards to AddEntryLink.
		/// </summary>
		public void @do(string v) { AddEntryLink(v); }
	}
}
