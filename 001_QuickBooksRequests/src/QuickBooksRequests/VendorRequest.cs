/*
 * Wraps a TimeTrackingEntry component behind numbered Counter and CounterText accessors. Getters
 * convert one component value with System.Convert, and setters pass a string or int to one
 * component method and rethrow any SdkException as InteropException. The constructor keeps an
 * optional IArrayWriter, builds the component with this wrapper as both callback arguments, and
 * primes billable status 0, empty strings and request mode 0. ApplyCounters, CommitCounters and
 * ResetCounters call AddRequest, QueryRequest and ModifyRequest on that same component. Component
 * callbacks are relayed to the handler when one is set.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Implements ICounterBase through the Counter members, and IWarningSink and IBlobWriter
	/// through the EventHandling region.
	/// </summary>
	class VendorRequest : ICounterBase, IWarningSink, IBlobWriter, IDisposable
	{		
		 //------------------
    	 //-- Constructors --
    	 //------------------
    	
    	public VendorRequest() : this(null)
    	{
    	}
    	
    	 // The managed component
   	private TimeTrackingEntry component = null;
   	
   	 /// <summary>
   	 /// Receives relayed callbacks; it stays null after the parameterless constructor, which makes
   	 /// every EventHandling method a no-op.
   	 /// </summary>
   	 private IArrayWriter eventHandler = null;
   	 /// <summary>
   	 /// Primes the component in one try block. An SdkException from any call skips the remaining
   	 /// calls and is discarded, so construction never fails with it.
   	 /// </summary>
   	 public  VendorRequest(IArrayWriter EventHandler)
    	{
    		eventHandler = EventHandler;
   		try
    		{
			component = new TimeTrackingEntry(this, this);
   			// Billable status starts at 0, the only integer value primed apart from request mode.
   			// SetCounter01 and J change it afterwards.
   			component.SetBillableStatus(0);
			component.IsCurrentVersionNewer(@"");
			component.SetCustomerId(@"");
			component.BuildGetRequest(@"");
			component.GetRequest(@"");
			component.SetEmployeeId(@"");
			component.SetNotes(@"");
			component.SetPayrollWageItemName(@"");
			component.SetPayrollWageItemId(@"");
			component.SetConnectionString(@"");
			component.SetRequestMode(0);
			component.SetServiceItemName(@"");
			component.ImportAcctSync(@"");
			component.SetTransactionDate(@""); 
		}
		catch (SdkException)
		{
		}
    	}
		
   	/// <summary>
   	/// Disposes the component once and nulls it; a second call does nothing. No accessor may be
   	/// used afterwards, because each dereferences component unchecked.
   	/// </summary>
   	public void Dispose()
	{
		if(component != null)
		{
			component.Dispose();
			component = null;
		}
	}
	
	public int GetCounter01()
	{
		// The only integer getter; Convert.ToInt32 converts RejectWebExport's result. Like every
		// getter, it lets an SdkException escape unwrapped.
		int to = System.Convert.ToInt32(component.RejectWebExport());
		return to;	
		
	}	
      
   	/// <summary>
   	/// Passes the int unchanged to SetBillableStatus; J forwards here.
   	/// </summary>
   	public void SetCounter01(int to)
	{
		try
		{
			component.SetBillableStatus(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText01()
	{
		string to = System.Convert.ToString(component.GetQbxmlVersion());
		return to;	
		
	}	
      
   	public void SetCounterText01(string to)
	{
		try
		{
			component.IsCurrentVersionNewer(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText02()
	{
		string to = System.Convert.ToString(component.IsDebugTrace());
		return to;	
		
	}	
      
   	public void SetCounterText02(string to)
	{
		try
		{
			component.SetCustomerId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText03()
	{
		string to = System.Convert.ToString(component.GetRequestMessage());
		return to;	
		
	}	
      
   	public void SetCounterText03(string to)
	{
		try
		{
			component.BuildGetRequest(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText04()
	{
		string to = System.Convert.ToString(component.GetEmployeeName());
		return to;	
		
	}	
      
   	public void SetCounterText04(string to)
	{
		try
		{
			component.GetRequest(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText05()
	{
		string to = System.Convert.ToString(component.GetEmployeeId());
		return to;	
		
	}	
      
   	public void SetCounterText05(string to)
	{
		try
		{
			component.SetEmployeeId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText06()
	{
		string to = System.Convert.ToString(component.AddRequestOpenTag());
		return to;	
		
	}	
      
   	public void SetCounterText06(string to)
	{
		try
		{
			component.SetNotes(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText07()
	{
		string to = System.Convert.ToString(component.GetPayrollWageItemName());
		return to;	
		
	}	
      
   	public void SetCounterText07(string to)
	{
		try
		{
			component.SetPayrollWageItemName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText08()
	{
		string to = System.Convert.ToString(component.IsQbpos());
		return to;	
		
	}	
      
   	public void SetCounterText08(string to)
	{
		try
		{
			component.SetPayrollWageItemId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void ResetCounterText(string to)
	{
		try
		{
			// Passes the string to SetConnectionString; GetCounterText13 reads it back through
			// GetConnectionString.
			component.SetConnectionString(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText09()
	{
		string to = System.Convert.ToString(component.GetOutgoingRequest());
		return to;	
		
	}	
      
   	public string GetCounterText10()
	{
		string to = System.Convert.ToString(component.GetResponseXml());
		return to;	
		
	}	
      
   	public void SetCounterText09(string to)
	{
		try
		{
			// Hands a response string to the component's ProcessResponse.
			component.ProcessResponse(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void SetCounterText10(string to)
	{
		try
		{
			component.SetQbxmlVersion(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText11()
	{
		// Returns GetRootElementName as text; N forwards here.
		string to = System.Convert.ToString(component.GetRootElementName());
		return to;	
		
	}	
      
   	public string GetCounterText12()
	{
		string to = System.Convert.ToString(component.GetServiceItemName());
		return to;	
		
	}	
      
   	public void SetCounterText11(string to)
	{
		try
		{
			component.SetServiceItemName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText13()
	{
		string to = System.Convert.ToString(component.GetConnectionString());
		return to;	
		
	}	
      
   	public void SetCounterText12(string to)
	{
		try
		{
			component.ImportAcctSync(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetCounterText14()
	{
		string to = System.Convert.ToString(component.GetMessageFooter());
		return to;	
		
	}	
      
   	public void SetCounterText13(string to)
	{
		try
		{
			component.SetTransactionDate(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void ApplyCounters()
	{
		try
		{
			// Takes no arguments and works from the values the setters have already stored on the
			// component, so those setters must run first.
			component.AddRequest();   		 
		}
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}	
      
    	public string ReadCounterText(string to)
    	{
		try {
    			// Reaches ReadText through the IConnectorConfig cast. Only SdkException is
    			// translated, so a failed cast escapes unchanged. bb forwards here.
    			return ((IConnectorConfig)component).ReadText(to);
    	 	}
    	 	 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
    	}
    	
    	
	public void CommitCounters()
	{
		try
		{
			// Runs QueryRequest against the current component state.
			component.QueryRequest();
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
	}


	/// <summary>
	/// Calls GetRequest through the QbRequestBase type, whereas SetCounterText04 calls it on the
	/// component directly; bJ forwards here.
	/// </summary>
	public void SetCounterText14(string to)
    	{
		try
		{
			((QbRequestBase)component).GetRequest(to);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}

	public void SetCounterPair(string to,string tooo)
    	{
		try
		{
			// Forwards both strings, in order, to SetCustomField.
			component.SetCustomField(to,tooo);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}
    	
	public void ResetCounters()
	{
		try
		{
			component.ModifyRequest();
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
	}
	/// <summary>
	/// bb, bJ, J, N and S each call one member above and add no logic or exception handling of
	/// their own.
	/// </summary>
	public string bb(string to) { return ReadCounterText(to); }
	public void bJ(string to) { SetCounterText14(to); }
	public void J(int to) { SetCounter01(to); }
	public string N() { return GetCounterText11(); }
	public string S() { return GetCounterText09(); }
	#region EventHandling
		/// <summary>
		/// Relays error status and text to eventHandler; without a handler the call is dropped.
		/// </summary>
		public virtual void ReportError(int status,string status_desc)
		{
			if(eventHandler != null)
				eventHandler.ReportError(status, status_desc);
		}

		/// <summary>
		/// Passes the same array references on to the handler along with the connection, name and
		/// statement text.
		/// </summary>
		public virtual void WriteBlobFile(byte[] bytes,string connection_string,string table_or_stored_procedure_name,string sql_statement,bool[] bool_info)
		{
			if(eventHandler != null)
				eventHandler.WriteBlobFile(bytes,connection_string,table_or_stored_procedure_name,sql_statement,bool_info);
		}

		public virtual void SetFileName(string status_desc)
		{
			if(eventHandler != null)
				eventHandler.SetFileName(status_desc);
		}

		public virtual void OnWarning(string xml)
		{
			if(eventHandler != null)
				eventHandler.OnWarning(xml);
		}

		public virtual void OnProgress(int status, string status_desc)
		{
			if(eventHandler != null)
				eventHandler.OnProgress(status, status_desc);
		}

	#endregion
		
	}
}
