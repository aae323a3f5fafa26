/*
 * Wraps one PriceLevel object and exposes its properties and operations under other method names.
 * Each setter and operation turns an SdkException into an InteropException, while getters pass
 * exceptions through unchanged. The constructor stores an optional IRecordCursor, creates the
 * PriceLevel with this instance as both constructor arguments, and pushes starting values through
 * the same setters the public methods use. Callbacks arriving through the IWarningSink and
 * IBlobWriter members go to the cursor when one exists and are dropped otherwise. The indexed
 * members work on PriceLevelPerItem elements of the list returned by GetConnectionString.
 */
namespace QuickBooksRequests {
	using System;

	internal class DepositRequest: NodeBase, IWarningSink, IBlobWriter, IDisposable {
		/// <summary>
		/// Chains with a null cursor, so every forwarding callback below does nothing for objects
		/// built this way.
		/// </summary>
		public DepositRequest():this((IRecordCursor)null) {
		}

		/// <summary>
		/// Stays null if the PriceLevel constructor throws an SdkException, and becomes null again
		/// after Dispose; in either state every member that dereferences it throws
		/// NullReferenceException.
		/// </summary>
		private PriceLevel priceLevel = null;

		/// <summary>
		/// Target of the forwarded callbacks; null is allowed and checked before each use.
		/// </summary>
		private IRecordCursor recordCursor = null;

		public DepositRequest(IRecordCursor cursor) {
			recordCursor = cursor;
			// Each starting value goes through its normal setter in this order. An SdkException at
			// any step is swallowed, so the steps after it are skipped and the object is left
			// partly set up.
			try {
				priceLevel = new PriceLevel(this, this);
				priceLevel.FindFieldIndex("");
				priceLevel.EnsureConnectionStringLoaded(true);
				priceLevel.ImportAcctSync("");
				priceLevel.SetPriceLevelType(0);
				priceLevel.SetConnectionString("");
				priceLevel.SetRequestMode(0);
			} catch (SdkException) {
			}
		}

		/// <summary>
		/// Safe to call twice: the second call finds the field null and returns.
		/// </summary>
		public void Dispose() {
			bool isDisposed = priceLevel == null;
			if (!isDisposed) {
				priceLevel.Dispose();
				priceLevel = null;
			}
		}

		public string GetName() {
			// Getters have no try block, so any exception from the wrapped object reaches the
			// caller unwrapped.
			string result = priceLevel.IsEnforceMaxLength();
			return result;
		}

		public void SetName(string value) {
			try {
				priceLevel.FindFieldIndex(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public bool HasValue() {
			bool result = priceLevel.GetRequestMessage();
			return result;
		}

		public void SetEnabled(bool value) {
			try {
				priceLevel.EnsureConnectionStringLoaded(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Appends a default PriceLevelPerItem; its index is the count before the call, for example
		/// 2 when two entries already exist.
		/// </summary>
		public void AddNode() {
			priceLevel.GetConnectionString().Add(new PriceLevelPerItem());
		}

		public int GetNodeCount() {
			int count = priceLevel.GetConnectionString().Count;
			return count;
		}

		/// <summary>
		/// Indexed members cast the list element to PriceLevelPerItem. A bad index throws from the
		/// list, and an element of another type throws InvalidCastException; neither is wrapped,
		/// because only SdkException is caught.
		/// </summary>
		public string GetNodeTitle(int index) {
			string result = ((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).GetParent();
			return result;
		}

		public void SetNodeTitle(int index, string value) {
			try {
				((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).SetCustomPrice(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetNodeLabel(int index) {
			string result = ((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).GetCustomPricePercent();
			return result;
		}

		public void SetNodeLabel(int index, string value) {
			try {
				((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).FindChildValue(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetNodeValue(int index) {
			string result = ((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).ParentHasUpdate();
			return result;
		}

		public void SetNodeValue(int index, string value) {
			try {
				((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).SetMinVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetNodeIcon(int index) {
			string result = ((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).IsFlagged();
			return result;
		}

		public void SetNodeIcon(int index, string value) {
			try {
				((PriceLevelPerItem)priceLevel.GetConnectionString()[index]).SetOverrideName(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetStatus() {
			string result = priceLevel.GetName();
			return result;
		}

		public void SetStatus(string value) {
			try {
				priceLevel.ImportAcctSync(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public int GetPriority() {
			int result = priceLevel.GetPriceLevelType();
			return result;
		}

		public void SetPriority(int value) {
			try {
				priceLevel.SetPriceLevelType(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetDescription(string value) {
			try {
				priceLevel.SetConnectionString(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetDetails() {
			string result = priceLevel.GetOutgoingRequest();
			return result;
		}

		public string GetNotes() {
			string result = priceLevel.GetResponseXml();
			return result;
		}

		public void SetNotes(string value) {
			try {
				priceLevel.ProcessResponse(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetFooterText(string value) {
			try {
				priceLevel.SetQbxmlVersion(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string GetSubtitle() {
			string result = priceLevel.GetListId();
			return result;
		}

		/// <summary>
		/// Runs AddRequest on the wrapped object.
		/// </summary>
		public void ClearNodes() {
			try {
				priceLevel.AddRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public string FindNode(string value) {
			try {
				// The explicit IConnectorConfig cast picks that interface's t member on the
				// wrapped object. The t method of this class calls back into FindNode, so the
				// chain does not recurse.
				return ((IConnectorConfig)priceLevel).t(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void RefreshNodes() {
			try {
				priceLevel.QueryRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void SetTag(string value) {
			try {
				priceLevel.GetRequest(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The ListQueryBase cast binds IsCurrentVersionNewer as that type declares it.
		/// </summary>
		public void SetKey(string value) {
			try {
				((ListQueryBase)priceLevel).IsCurrentVersionNewer(value);
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		public void ResetNodes() {
			try {
				priceLevel.ModifyRequest();
			} catch (SdkException ex) {
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The callback members are virtual, so a subclass can replace the forwarding; the base
		/// versions do nothing when no cursor was given.
		/// </summary>
		public virtual void ReportError(int code, string message) {
			bool hasNoCursor = recordCursor == null;
			if (!hasNoCursor) {
				recordCursor.ReportError(code, message);
			}
		}

		/// <summary>
		/// Forwards every argument unchanged, including the flags array reference.
		/// </summary>
		public virtual void WriteBlobFile(byte[] data, string name, string path, string kind, bool[] flags) {
			bool hasNoCursor = recordCursor == null;
			if (!hasNoCursor) {
				recordCursor.WriteBlobFile(data, name, path, kind, flags);
			}
		}

		public virtual void SetFileName(string fileName) {
			bool hasNoCursor = recordCursor == null;
			if (!hasNoCursor) {
				recordCursor.SetFileName(fileName);
			}
		}

		public virtual void OnWarning(string message) {
			bool hasNoCursor = recordCursor == null;
			if (!hasNoCursor) {
				recordCursor.OnWarning(message);
			}
		}

		public virtual void OnProgress(int code, string message) {
			bool hasNoCursor = recordCursor == null;
			if (!hasNoCursor) {
				recordCursor.OnProgress(code, message);
			}
		}
		/// <summary>
		/// Short aliases that only delegate, so each keeps the exception wrapping of the method it
		/// calls.
		/// </summary>
		public string t(string v) { return FindNode(v); }
		public int D() { return GetNodeCount(); }
		public string M(int i) { return GetNodeValue(i); }
		public string N() { return GetDetails(); }
		public string l(int i) { return GetNodeIcon(i); }
	}
}
