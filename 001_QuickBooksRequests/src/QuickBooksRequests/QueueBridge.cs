/*
 * Adapts a ListRequest to the IServerCallbacks surface, with each public member forwarding to one
 * ListRequest member. Members that take a value convert an SdkException into an InteropException,
 * while the Get* members let exceptions pass unchanged. The bridge hands itself to the ListRequest
 * constructor twice. Callbacks made on it arrive at the virtual members at the end, which relay
 * them to an optional IRecordSerializer. Dispose releases the ListRequest, and any later call
 * reaches a null field.
 */
using System;
using System.Data;
namespace QuickBooksRequests
{
	internal class QueueBridge : IServerCallbacks, IWarningSink, IBlobWriter, System.IDisposable
	{
		public QueueBridge() : this(null)
		{
		}
		private ListRequest listRequest = null;
		
		/// <summary>
		/// Optional receiver for relayed callbacks. It is null after the parameterless constructor,
		/// and then every callback below is silently dropped.
		/// </summary>
		private IRecordSerializer listener = null;
		
		public QueueBridge(IRecordSerializer serializer)
		{
			listener = serializer;
			// Seeds the request with empty strings and mode 0 through the same calls the setters
			// use. An SdkException from any step is swallowed, so construction does not fail on
			// it. The remaining steps are then skipped, and if the ListRequest constructor itself
			// throws, listRequest stays null.
			try
			{
				listRequest = new ListRequest(this, this);
				listRequest.ParseDataExt("");
				listRequest.SetListName("");
				listRequest.SetConnectionString("");
				// Request mode is set only here; no member of this class changes it afterwards.
				listRequest.SetRequestMode(0);
			} // try
			
			catch (SdkException)
			{
			}
		}

		public void Dispose()
		{
			// Clearing the field after disposing makes a second Dispose do nothing.
			if (listRequest != null)
			{
				listRequest.Dispose();
				listRequest = null;
			}

		}

		public void SetLeft(string value)
		{
			try
			{
				listRequest.ParseDataExt(value);
			}
			catch (SdkException ex)
			{
				// SDK failures leave this class only as InteropException, built from the original
				// exception; each wrapped member below follows the same pattern.
				throw new InteropException(ex);
			}
		}

		public void SetRight(string value)
		{
			try
			{
				listRequest.SetListName(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetMiddle(string value)
		{
			try
			{
				listRequest.SetConnectionString(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetLeft()
		{
			string result = listRequest.GetOutgoingRequest();
			return result;
		}

		public string GetRight()
		{
			string result = listRequest.GetResponseXml();
			return result;
		}

		public void SetBegin(string value)
		{
			try
			{
				listRequest.ProcessResponse(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetEnd(string value)
		{
			try
			{
				listRequest.SetQbxmlVersion(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public int GetCount()
		{
			// There is no try here, so a failure while reading the response parts surfaces as is
			// rather than as InteropException.
			int result = listRequest. GetResponseParts().Count;
			return result;
		}

		public string GetItemName(int index)
		{
			// The index is not checked here, and an element that is not a ResultPart raises
			// InvalidCastException.
			string result = ((ResultPart)listRequest.GetResponseParts()[index]).GetValue();
			return result;
		}

		public int GetIndex()
		{
			int result = listRequest.GetChildCount();
			return result;
		}

		public void SetKey(string value)
		{
			try
			{
				listRequest.SetXPath(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string GetKey()
		{
			string result = listRequest.GetTextValue();
			return result;
		}

		public void Flush()
		{
			try
			{
				listRequest.AddRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetPair(string name, string value)
		{
			try
			{
				listRequest.AddPair(name, value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string TransformText(string value)
		{
			try
			{
				// Transform is called through the IConnectorConfig view of the request.
				return ((IConnectorConfig)listRequest).Transform(value);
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
				listRequest.QueryRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void SetFilter(string value)
		{
			try
			{
				listRequest.GetRequest(value);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string Query(string key)
		{
			try
			{
				return listRequest.GetValueByKey(key);
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public void Reset()
		{
			try
			{
				listRequest.ResetState();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		public string Lookup(string value)
		{
			try
			{
				return listRequest.LoadCertificateFile(value);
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
				listRequest.ModifyRequest();
			}
			catch (SdkException ex)
			{
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can handle a callback before or instead of the relay.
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
				// cancel is an array, so any element the listener sets is visible to whoever
				// raised the callback once this returns.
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
