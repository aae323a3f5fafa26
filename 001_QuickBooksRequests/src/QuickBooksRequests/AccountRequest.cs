/*
 * Wraps a StatementCharge component behind numbered string accessors. Each getter reads one
 * component value and converts it with System.Convert. Each setter hands its string to one
 * component method and rethrows any SdkException as InteropException. The constructor keeps an
 * optional IArrayReader, builds the component with this wrapper as both callback arguments, and
 * primes it with empty strings and request mode 0. ApplySettings, CommitSettings and ResetSettings
 * call AddRequest, QueryRequest and ModifyRequest on that same component, so whatever the setters
 * stored earlier is the state those calls act on. Dispose releases the component and clears the
 * field.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Implements IConfigBase through the Setting members, and IWarningSink and IBlobWriter through
	/// the EventHandling region. In that region each callback is relayed to eventHandler only when
	/// a handler was supplied.
	/// </summary>
	class AccountRequest : IConfigBase, IWarningSink, IBlobWriter, IDisposable
	{		
		 //------------------
    	 //-- Constructors --
    	 //------------------
    	
    	public AccountRequest() : this(null)
    	{
    	}
    	
    	 // The managed component
   	private StatementCharge component = null;
   	
   	 /// <summary>
   	 /// Target of the relayed callbacks. It is null after the parameterless constructor, and then
   	 /// every EventHandling method returns without doing anything.
   	 /// </summary>
   	 private IArrayReader eventHandler = null;
   	 /// <summary>
   	 /// Creates the component and sends it a fixed series of empty values. All of these calls share
   	 /// one try block. An SdkException from any of them skips the calls after it and is discarded,
   	 /// so construction still completes and no exception reaches the caller.
   	 /// </summary>
   	 public  AccountRequest(IArrayReader EventHandler)
    	{
    		eventHandler = EventHandler;
   		try
    		{
			// Both arguments are this wrapper, which lets the component call back into the
			// EventHandling methods below.
			component = new StatementCharge(this, this);
   			component.LoadCertificateFile("");
			component.SetArAccountName("");
			component.SetArAccountId("");
			component.SetBilledDate("");
			component.SetClassName("");
			component.SetClassId("");
			component.SetCustomerName("");
			component.SetCustomerId("");
			component.BuildGetRequest("");
			component.SetDueDate("");
			component.SetItemName("");
			component.ParseDataExt("");
			component.SetConnectionString("");
			component.SetRequestMode(0);
			component.SetQuantity("");
			component.GetCustomField("");
			component.SetStatusText("");
			component.HasXPathResult(""); 
		}
		catch (SdkException)
		{
		}
    	}
		
   	/// <summary>
   	/// A second call does nothing because of the null check. After the first call the wrapper must
   	/// not be used, because every accessor dereferences component without checking it.
   	/// </summary>
   	public void Dispose()
	{
		if(component != null)
		{
			component.Dispose();
			component = null;
		}
	}
	
	public string GetSetting01()
	{
		// Getters have no try block, so an SdkException from the component reaches the caller as
		// it is, while the setters wrap it. Convert.ToString turns the component value into the
		// returned text.
		string to = System.Convert.ToString(component.GetAmount());
		return to;	
		
	}	
      
   	public void SetSetting02(string to)
	{
		try
		{
			// Every setter has this shape: one component call, with an SdkException rethrown as
			// InteropException and the original passed to its constructor.
			component.LoadCertificateFile(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting03()
	{
		string to = System.Convert.ToString(component.GetMessageFooter());
		return to;	
		
	}	
      
   	public void SetSetting04(string to)
	{
		try
		{
			component.SetArAccountName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting05()
	{
		string to = System.Convert.ToString(component.GetIncludeLineItems());
		return to;	
		
	}	
      
   	public void SetSetting01(string to)
	{
		try
		{
			component.SetArAccountId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting06()
	{
		string to = System.Convert.ToString(component.GetBalanceRemaining());
		return to;	
		
	}	
      
   	public string GetSetting07()
	{
		string to = System.Convert.ToString(component.GetMessageSetId());
		return to;	
		
	}	
      
   	public void SetSetting08(string to)
	{
		try
		{
			component.SetBilledDate(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting09()
	{
		string to = System.Convert.ToString(component.GetRootElementName());
		return to;	
		
	}	
      
   	public void SetSetting10(string to)
	{
		try
		{
			component.SetClassName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting11()
	{
		string to = System.Convert.ToString(component.GetIncludeLinkedTxns());
		return to;	
		
	}	
      
   	public void SetSetting12(string to)
	{
		try
		{
			component.SetClassId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting13()
	{
		string to = System.Convert.ToString(component.AddRequestOpenTag());
		return to;	
		
	}	
      
   	public void SetSetting14(string to)
	{
		try
		{
			component.SetCustomerName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting15()
	{
		string to = System.Convert.ToString(component.IsEnforceMaxLength());
		return to;	
		
	}	
      
   	public void SetSetting16(string to)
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
	
	public string GetSetting17()
	{
		string to = System.Convert.ToString(component.GetDescription());
		return to;	
		
	}	
      
   	public void SetSetting18(string to)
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
	
	public string GetSetting19()
	{
		string to = System.Convert.ToString(component.GetDueDate());
		return to;	
		
	}	
      
   	public void SetSetting20(string to)
	{
		try
		{
			component.SetDueDate(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public bool IsSettingSet()
	{
		// The only boolean getter in this class; Convert.ToBoolean of IsPaid's result gives the
		// returned flag.
		bool to = System.Convert.ToBoolean(component.IsPaid());
		return to;	
		
	}	
      
   	public string GetSetting21()
	{
		string to = System.Convert.ToString(component.GetItemName());
		return to;	
		
	}	
      
   	public void SetSetting22(string to)
	{
		try
		{
			component.SetItemName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting23()
	{
		string to = System.Convert.ToString(component.GetItemId());
		return to;	
		
	}	
      
   	public void SetSetting24(string to)
	{
		try
		{
			component.ParseDataExt(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public int GetSettingCount()
	{
		// Counts the collection GetLinkedTxn returns; with no linked entries the result is 0.
		int to = System.Convert.ToInt32(component.GetLinkedTxn().Count);
		return to;	
		
	}	
      
   	public void SetSetting25(string to)
	{
		try
		{
			component.SetConnectionString(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting26()
	{
		string to = System.Convert.ToString(component.GetOutgoingRequest());
		return to;	
		
	}	
      
   	public string GetSetting27()
	{
		string to = System.Convert.ToString(component.GetResponseXml());
		return to;	
		
	}	
      
   	public void SetSetting28(string to)
	{
		try
		{
			// Feeds the given text to the component's ProcessResponse.
			component.ProcessResponse(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void SetSetting29(string to)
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
	
	public string GetSetting30()
	{
		string to = System.Convert.ToString(component.GetQuantity());
		return to;	
		
	}	
      
   	public void SetSetting31(string to)
	{
		try
		{
			component.SetQuantity(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting32()
	{
		string to = System.Convert.ToString(component.GetRate());
		return to;	
		
	}	
      
   	public void SetSetting33(string to)
	{
		try
		{
			component.GetCustomField(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting34()
	{
		string to = System.Convert.ToString(component.GetTxnId());
		return to;	
		
	}	
      
   	public string GetSetting35()
	{
		string to = System.Convert.ToString(component.GetRefNumber());
		return to;	
		
	}	
      
   	public void SetSetting36(string to)
	{
		try
		{
			component.SetStatusText(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetSetting37()
	{
		string to = System.Convert.ToString(component.GetTransactionDate());
		return to;	
		
	}	
      
   	public void SetSetting38(string to)
	{
		try
		{
			component.HasXPathResult(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void ApplySettings()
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
      
    	public string ReadSettingText(string to)
    	{
		try {
    			// The cast to IConnectorConfig reaches ReadText. Only SdkException is translated,
    			// so any other failure, including a failed cast, propagates unchanged.
    			return ((IConnectorConfig)component).ReadText(to);
    	 	}
    	 	 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
    	}
    	
    	
	public void CommitSettings()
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


	public void SetSetting39(string to)
    	{
		try
		{
			// Passes the text to GetRequest; kt is a shorthand for this method.
			component.GetRequest(to);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}


	public void SetSettingPair(string to,string toos)
    	{
		try
		{
			// Forwards both strings, in the given order, to SetCustomField.
			component.SetCustomField(to,toos);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}
    	
	public void ResetSettings()
	{
		try
		{
			// Runs ModifyRequest against the current component state.
			component.ModifyRequest();
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
	}
	#region EventHandling
		/// <summary>
		/// Relays the component's status code and text to eventHandler; without a handler the
		/// report is dropped.
		/// </summary>
		public virtual void ReportError(int status,string status_desc)
		{
			if(eventHandler != null)
				eventHandler.ReportError(status, status_desc);
		}

		/// <summary>
		/// Hands the same byte array and flag array references to the handler, together with the
		/// connection, table or procedure name, and statement text.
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
		
		/// <summary>
		/// kB, Cl, a and kt each forward to one member above: ReadSettingText, GetSetting34,
		/// GetSetting26 and SetSetting39. Each keeps that member's exception behaviour.
		/// </summary>
		public string kB(string v) { return ReadSettingText(v); }
		public string Cl() { return GetSetting34(); }
		public string a() { return GetSetting26(); }
		public void kt(string v) { SetSetting39(v); }
	}
}
