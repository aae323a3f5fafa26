/*
 * Adapts a ReceivePaymentTxn to IRecordBridge. Scalar Get/Set members forward to the payment, and
 * the indexed Record members address its GetAppliedToTxns collection, whose entries are cast to
 * AppliedToTxnLine. Setters convert SdkException into InteropException; getters and the collection
 * edits AddRecord, RemoveRecord and ClearRecords let exceptions pass unchanged. A Get and Set of
 * the same name often reach different payment members: GetPrimary reads GetIncludeLinkedTxns,
 * while SetPrimary writes SetARAccountFullName. The bridge passes itself to the payment twice and
 * relays callbacks to an optional IRecordQueue.
 */
using System;
namespace QuickBooksRequests
{
	internal class RecordBridge : IRecordBridge, IWarningSink, IBlobWriter, System.IDisposable
	{
		public RecordBridge() : this(null)
		{
		}
		private ReceivePaymentTxn payment = null;
		
		/// <summary>
		/// Optional callback receiver. It is null after the parameterless constructor, in which
		/// case every relayed callback is dropped.
		/// </summary>
		private IRecordQueue listener = null;
		
		public RecordBridge(IRecordQueue queue)
		{
			listener = queue;
			// Seeds the payment through the same members the setters use, in this order. An
			// SdkException is swallowed, so construction succeeds. However, every step after the
			// failing one is skipped, and if the ReceivePaymentTxn constructor throws, payment
			// stays null for every later call.
			try
			{
				payment = new ReceivePaymentTxn(this, this);
				// Seeded with "0" rather than the empty string used by the other steps. SetBuffer
				// and ResetText later write through this same GetRequest member.
				payment.GetRequest("0");
				payment.SetARAccountFullName("");
				payment.BuildGetRequest("");
				payment.SetAutoApplyMode(0);
				payment.SetXPath("");
				payment.GetCustomField("");
				payment.SetDepositToAccountFullName("");
				payment.SetDepositToAccountListId("");
				payment.ImportAcctSync("");
				payment.SetPaymentMethodFullName("");
				payment.SetPaymentMethodListId("");
				payment.SetConnectionString("");
				// Request mode is fixed here; no member of this class sets it afterwards.
				payment.SetRequestMode(0);
				payment.SetStatusText("");
				payment.SetTransactionDate("");
			} // try
			catch (SdkException)
			{
			}
		}

		public void Dispose()
		{
			// Clearing the field makes a repeated Dispose a no-op. Any other member called after
			// Dispose dereferences null.
			if (payment != null)
			{
				payment.Dispose();
				payment = null;
			}

		}

		/// <summary>
		/// GetBuffer reads GetAmount, while SetBuffer writes through GetRequest, so the value set
		/// is not what this returns.
		/// </summary>
		public string GetBuffer()
		{
			string result = payment.GetAmount();
			return result;
		}

		public void SetBuffer(string value)
		{
			try
			{
				payment.GetRequest(value);
			}
			catch (SdkException ex)
			{
				// Wrapping gives callers one exception type for SDK failures, built from the
				// original SdkException.
				throw new InteropException(ex);
			}
		}

		public void RemoveRecord(int index)
		{
			// Collection edits have no try, so an out-of-range index or SDK failure reaches the
			// caller unwrapped.
			payment.GetAppliedToTxns().RemoveAt(index);
		}

		public void ClearRecords()
		{
			payment.GetAppliedToTxns().Clear();
		}

		public void AddRecord()
		{
			// Adds a blank AppliedToTxnLine, whose fields are then filled through the indexed
			// SetRecord* members.
			payment.GetAppliedToTxns().Add(new AppliedToTxnLine());
		}

		public int GetRecordCount()
		{
			int result = payment.GetAppliedToTxns().Count;
			return result;
		}

		public string GetRecordKey(int index)
		{
			// Every indexed accessor fetches the collection again and casts the entry. The index
			// is not checked here, and an entry that is not an AppliedToTxnLine raises
			// InvalidCastException.
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).IsFlagged();
			return result;
		}

		public string GetRecordValue(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetParent();
			return result;
		}

		public string GetRecordNote(int index)
		{
			// GetRecordNote reads GetCreditMemoAppliedAmount, while SetRecordNote writes
			// SetCachedValue on the same line.
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetCreditMemoAppliedAmount();
			return result;
		}

		public void SetRecordNote(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetCachedValue(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordTitle(int index)
		{
			// GetRecordTitle reads Flag, while SetRecordTitle writes SetCreditMemoId.
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).Flag();
			return result;
		}

		public void SetRecordTitle(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetCreditMemoId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordTag(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).MarkReady();
			return result;
		}

		public void SetRecordTag(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetDiscountAccountFullName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordOwner(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetRequirement();
			return result;
		}

		public void SetRecordOwner(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetDiscountAccountListId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordStamp(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetCategoryLevel();
			return result;
		}

		public void SetRecordStamp(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetDiscountAmount(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordColor(int index)
		{
			// Color is one of the few symmetric pairs: both directions use the line's
			// PaymentAmount.
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetPaymentAmount();
			return result;
		}

		public void SetRecordColor(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetPaymentAmount(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordSize(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetRequiredLevel();
			return result;
		}

		public void SetRecordSize(int index, string value)
		{
			try
			{
				((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).SetTxnId(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetRecordWeight(int index)
		{
			// Weight, Rank and Score are read-only here and have no setters.
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).ParentHasUpdate();
			return result;
		}

		public string GetRecordRank(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetTransactionDate();
			return result;
		}

		public string GetRecordScore(int index)
		{
			string result = ((AppliedToTxnLine)payment.GetAppliedToTxns()[index]).GetTxnType();
			return result;
		}

		public string GetPrimary()
		{
			string result = payment.GetIncludeLinkedTxns();
			return result;
		}

		public void SetPrimary(string propertyValue)
		{
			try
			{
				payment.SetARAccountFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetSecondary()
		{
			string result = payment.GetMessageSetId();
			return result;
		}

		public void SetSecondary(string propertyValue)
		{
			try
			{
				payment.BuildGetRequest(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public int GetLimit()
		{
			// int-valued pair: GetLimit reads IsEnforceMaxLength, while SetLimit writes
			// SetAutoApplyMode, which the constructor seeds with 0.
			int result = payment.IsEnforceMaxLength();
			return result;
		}

		public void SetLimit(int propertyValue)
		{
			try
			{
				payment.SetAutoApplyMode(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetOffset()
		{
			string result = payment.GetCustomerFullName();
			return result;
		}

		public void SetOffset(string propertyValue)
		{
			try
			{
				payment.SetXPath(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetMarker()
		{
			string result = payment.GetCustomerListId();
			return result;
		}

		public void SetMarker(string propertyValue)
		{
			try
			{
				// Single-argument GetCustomField, unlike SetPair, which passes a name and value to
				// SetCustomField.
				payment.GetCustomField(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetSeparator()
		{
			string result = payment.GetDepositToAccountFullName();
			return result;
		}

		public void SetSeparator(string propertyValue)
		{
			try
			{
				payment.SetDepositToAccountFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetTerminator()
		{
			string result = payment.GetDepositToAccountListId();
			return result;
		}

		public void SetTerminator(string propertyValue)
		{
			try
			{
				payment.SetDepositToAccountListId(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetEncoding()
		{
			string result = payment.GetRootElementName();
			return result;
		}

		public void SetEncoding(string propertyValue)
		{
			try
			{
				payment.ImportAcctSync(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetDelimiter()
		{
			string result = payment.GetPaymentMethodFullName();
			return result;
		}

		public void SetDelimiter(string propertyValue)
		{
			try
			{
				payment.SetPaymentMethodFullName(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetEscape()
		{
			string result = payment.GetPaymentMethodListId();
			return result;
		}

		public void SetEscape(string propertyValue)
		{
			try
			{
				payment.SetPaymentMethodListId(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetHeaderLine(string propertyValue)
		{
			try
			{
				// Writes the connection string; this class has no getter for it.
				payment.SetConnectionString(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLeadText()
		{
			// GetLeadText returns the outgoing request text. SetLeadText hands text to
			// ProcessResponse, and GetTrailText reads GetResponseXml.
			string result = payment.GetOutgoingRequest();
			return result;
		}

		public string GetTrailText()
		{
			string result = payment.GetResponseXml();
			return result;
		}

		public void SetLeadText(string propertyValue)
		{
			try
			{
				payment.ProcessResponse(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetTrailText(string propertyValue)
		{
			try
			{
				// SetTrailText sets the qbXML version; there is no matching getter here.
				payment.SetQbxmlVersion(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetFirstToken()
		{
			// GetFirstToken reads AddRequestOpenTag, while SetFirstToken writes SetStatusText.
			string result = payment.AddRequestOpenTag();
			return result;
		}

		public string GetLastToken()
		{
			string result = payment.GetIncludeLineItems();
			return result;
		}

		public void SetFirstToken(string propertyValue)
		{
			try
			{
				payment.SetStatusText(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetNextToken()
		{
			string result = payment.GetMessageFooter();
			return result;
		}

		public void SetNextToken(string propertyValue)
		{
			try
			{
				payment.SetTransactionDate(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetPreviousToken()
		{
			// Read-only, with no setter counterpart.
			string result = payment.GetUnusedPayment();
			return result;
		}

		public void Flush()
		{
			try
			{
				// Flush, Refresh and Apply call AddRequest, QueryRequest and ModifyRequest
				// respectively, and each wraps SDK failures the same way.
				payment.AddRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string TransformText(string propertyValue)
		{
			try
			{
				// Transform is called through the IConnectorConfig view of the payment.
				return ((IConnectorConfig)payment).Transform(propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Refresh()
		{
			try
			{
				payment.QueryRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Same call as SetBuffer, except that it is bound against QbRequestBase. The cast picks a
		/// different method only if ReceivePaymentTxn hides GetRequest rather than overriding it.
		/// </summary>
		public void ResetText(string propertyValue)
		{
			try
			{
				( ( QbRequestBase ) payment ). GetRequest ( propertyValue );
			}
			catch ( SdkException ex )
			{
				throw new InteropException( ex );
			}
		}

		public void SetPair(string name, string propertyValue)
		{
			try
			{
				// Two-argument custom field write; SetMarker uses the single-argument
				// GetCustomField instead.
				payment.SetCustomField(name, propertyValue);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Apply()
		{
			try
			{
				payment.ModifyRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can intercept a callback before the relay.
		/// </summary>
		public virtual void ReportError(int code, string message)
		{
			if (listener != null)
			{
				listener.ReportError(code, message);
			}
		}

		public virtual void WriteBlobFile(byte[] data, string name, string path, string kind, bool[] cancel)
		{
			if (listener != null)
			{
				// Because cancel is an array, elements the listener sets are seen by the caller
				// after return.
				listener.WriteBlobFile(data, name, path, kind, cancel);
			}
		}

		public virtual void SetFileName(string fileName)
		{
			if (listener != null)
			{
				listener.SetFileName(fileName);
			}
		}

		public virtual void OnWarning(string message)
		{
			if (listener != null)
			{
				listener.OnWarning(message);
			}
		}

		public virtual void OnProgress(int code, string message)
		{
			if (listener != null)
			{
				listener.OnProgress(code, message);
			}
		}

	}
}
