namespace QuickBooksRequests {
	using System;

	internal class QueryRequest: SettingsBase, IWarningSink, IBlobWriter, IDisposable {
		public QueryRequest():this((IRecordFilter)null) {
		}

		private SearchQuery searchQuery = null;

		private IRecordFilter recordFilter = null;

		public QueryRequest(IRecordFilter filter) {
			recordFilter = filter;
			try {
				searchQuery = new SearchQuery(this, this);
				searchQuery.SetDebugTrace(true);
				searchQuery.SetSuppressLinkedTxns(false);
				searchQuery.SetIterateResultsFlag(true);
				searchQuery.BuildRequestMessage(0);
				searchQuery.sV("");
				searchQuery.SetRequestMode(0);
				searchQuery.SetQueryType(0);
				searchQuery.SetRetrieveNamesOnly(false);
				searchQuery.SetCustomTypeName("");
			} catch (SdkException) {
			}
		}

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

		public void SetCounter(int value) {
			try {
				searchQuery.BuildRequestMessage(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetLabel(string value) {
			try {
				searchQuery.sV(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetLabel() {
			string result = searchQuery.O();
			return result;
		}

		public void SetCaption(string value) {
			try {
				searchQuery.gf(value);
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

		public int GetOffset() {
			int result = searchQuery.IsQbpos();
			return result;
		}

		public int GetEntryCount() {
			int count = searchQuery.GetResultItems().Count;
			return count;
		}

		public string GetEntryText(int index) {
			string result = ((TextTriple)searchQuery.GetResultItems()[index]).GetThirdText();
			return result;
		}

		public void AddEntryName(string value) {
			try {
				searchQuery.ParseConnectionString().Dg(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryDetail(string value) {
			try {
				searchQuery.ParseConnectionString().DD(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryOrder(int value) {
			try {
				searchQuery.ParseConnectionString().DS(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void RemoveEntry(int value) {
			try {
				searchQuery.ParseConnectionString().B(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryNote(string value) {
			try {
				searchQuery.ParseConnectionString().Dk(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryHint(string value) {
			try {
				searchQuery.ParseConnectionString().DO(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntrySize(int value) {
			try {
				searchQuery.ParseConnectionString().Df(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryOwner(string value) {
			try {
				searchQuery.ParseConnectionString().S(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryUnit(string value) {
			try {
				searchQuery.ParseConnectionString().l(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryCaption(string value) {
			try {
				searchQuery.ParseConnectionString().kO(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTag(string value) {
			try {
				searchQuery.ParseConnectionString().kl(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTitle(string value) {
			try {
				searchQuery.ParseConnectionString().U(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryValue(string value) {
			try {
				searchQuery.ParseConnectionString().t(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryIcon(string value) {
			try {
				searchQuery.ParseConnectionString().kD(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryWeight(int value) {
			try {
				searchQuery.ParseConnectionString().Dh(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryColor(string value) {
			try {
				searchQuery.ParseConnectionString().Dm(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryStyle(string value) {
			try {
				searchQuery.ParseConnectionString().kB(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryFormat(string value) {
			try {
				searchQuery.ParseConnectionString().kU(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryTooltip(string value) {
			try {
				searchQuery.ParseConnectionString().kp(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryAlias(string value) {
			try {
				searchQuery.ParseConnectionString().kW(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryGroup(string value) {
			try {
				searchQuery.ParseConnectionString().kt(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryRank(string value) {
			try {
				searchQuery.ParseConnectionString().ky(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryLink(string value) {
			try {
				searchQuery.ParseConnectionString().kS(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryBadge(string value) {
			try {
				searchQuery.ParseConnectionString().y(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void AddEntryFlag(string value) {
			try {
				searchQuery.ParseConnectionString().x(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetDefaultKey(string value) {
			try {
				searchQuery.SetCustomTypeName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void ApplyEntries() {
			try {
				searchQuery.YQ();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string ResolveEntry(string value) {
			try {
				return searchQuery.t(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void CommitEntries() {
			try {
				searchQuery.ExecuteIteratorSearch();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void ValidateEntries() {
			try {
				searchQuery.Yx();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void RefreshEntries() {
			try {
				searchQuery.ExecuteSearch();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public virtual void ReportError(int code, string message) {
			bool hasNoFilter = recordFilter == null;
			if (!hasNoFilter) {
				recordFilter.ReportError(code, message);
			}
		}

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
	}
}
