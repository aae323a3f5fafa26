/*
 * Wraps a Vendor component behind numbered FlagText and Flag accessors. Getters convert one
 * component value with System.Convert, and setters pass a string or bool to one component method
 * and rethrow any SdkException as InteropException. The constructor keeps an optional
 * IMessageWriter, builds the component with this wrapper as both callback arguments, and primes it
 * with empty strings, a credit limit of "0", false, true and request mode 0. ApplyFlags,
 * CommitFlags and ResetFlags then call AddRequest, QueryRequest and ModifyRequest on that same
 * component. The EventHandling region relays component callbacks to the handler when one is set.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Implements IFlagBase through the FlagText and Flag members. Getter and setter numbers form
	/// separate sequences, so GetFlagTextN and SetFlagTextN with the same N do not necessarily
	/// reach the same component value.
	/// </summary>
	class JournalRequest : IFlagBase, IWarningSink, IBlobWriter, IDisposable
	{		
		 //------------------
    	 //-- Constructors --
    	 //------------------
    	
    	public JournalRequest() : this(null)
    	{
    	}
    	
    	 // The managed component
   	private Vendor component = null;
   	
   	 /// <summary>
   	 /// Receives relayed callbacks; it stays null when the parameterless constructor is used, and
   	 /// the EventHandling methods then do nothing.
   	 /// </summary>
   	 private IMessageWriter eventHandler = null;
   	 /// <summary>
   	 /// Builds the component and primes it in a fixed order inside one try block. An SdkException
   	 /// from any call skips the calls after it and is discarded, so the constructor never throws
   	 /// it.
   	 /// </summary>
   	 public  JournalRequest(IMessageWriter EventHandler)
    	{
    		eventHandler = EventHandler;
   		try
    		{
			component = new Vendor(this, this);
   			component.SetAccountNumber(@"");
			component.SetXPath(@"");
			component.IsVersionAtLeast(@"");
			component.LoadCertificateFile(@"");
			component.GetRequest(@"");
			component.IsCurrentVersionNewer(@"");
			// The credit limit is primed with the string "0". It is the only non-empty string the
			// constructor sends.
			component.SetCreditLimit(@"0");
			// Convert.ToBoolean parses "False" case-insensitively to false, so SetEligibleFor1099
			// receives false. The EnsureConnectionStringLoaded call below receives true from
			// "True" the same way.
			component.SetEligibleFor1099(Convert.ToBoolean("False"));
			component.SetEmail(@"");
			component.SetFax(@"");
			component.EnsureConnectionStringLoaded(Convert.ToBoolean("True"));
			component.FindFieldIndex(@"");
			component.SetNotes(@"");
			component.SetPhone(@"");
			component.SetConnectionString(@"");
			component.SetRequestMode(0);
			component.SetTaxIdentity(@"");
			component.SetTermsName(@"");
			component.SetTermsId(@"");
			component.SetVendorName(@"");
			component.SetVendorTypeName(@"");
			component.SetVendorTypeId(@""); 
		}
		catch (SdkException)
		{
		}
    	}
		
   	/// <summary>
   	/// Disposes the component once and nulls it, so a repeated call does nothing. No accessor may
   	/// be used afterwards, because each one reads component unchecked.
   	/// </summary>
   	public void Dispose()
	{
		if(component != null)
		{
			component.Dispose();
			component = null;
		}
	}
	
	/// <summary>
	/// Getters have no try block, so an SdkException raised while reading escapes unwrapped; only
	/// the setters translate it.
	/// </summary>
	public string GetFlagText01()
	{
		string to = System.Convert.ToString(component.GetAccountNumber());
		return to;	
		
	}	
      
   	public void SetFlagText01(string to)
	{
		try
		{
			component.SetAccountNumber(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText02()
	{
		// Returns the ParseConnectionString result as text; D forwards here.
		string to = System.Convert.ToString(component.ParseConnectionString());
		return to;	
		
	}	
      
   	public void SetFlagText02(string to)
	{
		try
		{
			component.SetXPath(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText03()
	{
		string to = System.Convert.ToString(component.BuildAcctSyncExport());
		return to;	
		
	}	
      
   	public void SetFlagText03(string to)
	{
		try
		{
			component.IsVersionAtLeast(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText04()
	{
		string to = System.Convert.ToString(component.IsDebugTrace());
		return to;	
		
	}	
      
   	public void SetFlagText04(string to)
	{
		try
		{
			component.LoadCertificateFile(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText05()
	{
		string to = System.Convert.ToString(component.GetBalance());
		return to;	
		
	}	
      
   	public string GetFlagText06()
	{
		string to = System.Convert.ToString(component.GetMessageSetId());
		return to;	
		
	}	
      
   	public void SetFlagText05(string to)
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
	
	public string GetFlagText07()
	{
		string to = System.Convert.ToString(component.IsInternationalCountry());
		return to;	
		
	}	
      
   	public void SetFlagText06(string to)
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
	
	public string GetFlagText08()
	{
		string to = System.Convert.ToString(component.GetCreditLimit());
		return to;	
		
	}	
      
   	public void SetFlagText07(string to)
	{
		try
		{
			component.SetCreditLimit(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	/// <summary>
	/// Convert.ToBoolean of IsEligibleFor1099 gives the flag; SetFlag01 writes the matching setter.
	/// </summary>
	public bool IsFlagSet01()
	{
		bool to = System.Convert.ToBoolean(component.IsEligibleFor1099());
		return to;	
		
	}	
      
   	/// <summary>
   	/// Takes a bool, so the value reaches SetEligibleFor1099 without any string conversion.
   	/// </summary>
   	public void SetFlag01(bool to)
	{
		try
		{
			component.SetEligibleFor1099(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText09()
	{
		string to = System.Convert.ToString(component.GetEmail());
		return to;	
		
	}	
      
   	public void SetFlagText08(string to)
	{
		try
		{
			component.SetEmail(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText10()
	{
		string to = System.Convert.ToString(component.GetFax());
		return to;	
		
	}	
      
   	public void SetFlagText09(string to)
	{
		try
		{
			component.SetFax(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public bool IsFlagSet02()
	{
		bool to = System.Convert.ToBoolean(component.IsQbpos());
		return to;	
		
	}	
      
   	/// <summary>
   	/// Passes the bool straight to EnsureConnectionStringLoaded; the constructor's default for this
   	/// call is true.
   	/// </summary>
   	public void SetFlag02(bool to)
	{
		try
		{
			component.EnsureConnectionStringLoaded(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText11()
	{
		string to = System.Convert.ToString(component.GetNameOnCheck());
		return to;	
		
	}	
      
   	public void SetFlagText10(string to)
	{
		try
		{
			component.FindFieldIndex(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText12()
	{
		string to = System.Convert.ToString(component.GetNotes());
		return to;	
		
	}	
      
   	public void SetFlagText11(string to)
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
	
	public string GetFlagText13()
	{
		string to = System.Convert.ToString(component.GetPhone());
		return to;	
		
	}	
      
   	public void SetFlagText12(string to)
	{
		try
		{
			component.SetPhone(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void SetFlagText13(string to)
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
	
	public string GetFlagText14()
	{
		string to = System.Convert.ToString(component.GetOutgoingRequest());
		return to;	
		
	}	
      
   	public string GetFlagText15()
	{
		string to = System.Convert.ToString(component.GetResponseXml());
		return to;	
		
	}	
      
   	public void SetFlagText14(string to)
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
	
	public void SetFlagText15(string to)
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
	
	public string GetFlagText16()
	{
		// Returns GetListId as text; kW forwards here.
		string to = System.Convert.ToString(component.GetListId());
		return to;	
		
	}	
      
   	public string GetFlagText17()
	{
		string to = System.Convert.ToString(component.GetTaxIdentity());
		return to;	
		
	}	
      
   	public void SetFlagText16(string to)
	{
		try
		{
			component.SetTaxIdentity(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText18()
	{
		string to = System.Convert.ToString(component.GetTermsName());
		return to;	
		
	}	
      
   	public void SetFlagText17(string to)
	{
		try
		{
			component.SetTermsName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText19()
	{
		string to = System.Convert.ToString(component.GetTermsId());
		return to;	
		
	}	
      
   	public void SetFlagText18(string to)
	{
		try
		{
			component.SetTermsId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText20()
	{
		string to = System.Convert.ToString(component.GetConnectionMode());
		return to;	
		
	}	
      
   	public void SetFlagText19(string to)
	{
		try
		{
			component.SetVendorName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText21()
	{
		string to = System.Convert.ToString(component.GetVendorTypeName());
		return to;	
		
	}	
      
   	public void SetFlagText20(string to)
	{
		try
		{
			component.SetVendorTypeName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetFlagText22()
	{
		string to = System.Convert.ToString(component.GetVendorTypeId());
		return to;	
		
	}	
      
   	public void SetFlagText21(string to)
	{
		try
		{
			component.SetVendorTypeId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void ApplyFlags()
	{
		try
		{
			// Takes no arguments and works from whatever the setters have stored on the component,
			// so those setters must run before it.
			component.AddRequest();   		 
		}
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}	
      
    	public string ReadFlagText(string to)
    	{
		try {
    			// Reaches ReadText through the IConnectorConfig cast. Only SdkException is
    			// translated; any other exception, including a failed cast, passes through as it
    			// is. Dk forwards here.
    			return ((IConnectorConfig)component).ReadText(to);
    	 	}
    	 	 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
    	}
    	
    	
	public void CommitFlags()
	{
		try
		{
			component.QueryRequest();
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
	}


	/// <summary>
	/// Calls GetRequest through the QbRequestBase type of the component, whereas SetFlagText05
	/// calls it on the component directly. DD forwards here.
	/// </summary>
	public void SetFlagText22(string to)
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

	/// <summary>
	/// Calls IsCurrentVersionNewer through the ListQueryBase type, whereas SetFlagText06 calls it
	/// directly. Dg forwards here. Only SdkException is caught, so an InvalidCastException from the
	/// cast would escape unwrapped.
	/// </summary>
	public void SetFlagText23(string to)
    	{
		try
		{
			((ListQueryBase)component).IsCurrentVersionNewer(to);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}

	/// <summary>
	/// Forwards both strings, in order, to SetCustomField.
	/// </summary>
	public void SetFlagPair(string to,string toos)
    	{
		try
		{
			component.SetCustomField(to,toos);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}
    	
	public void ResetFlags()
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
	/// <summary>
	/// Dk, DD, Dg, D, kW and ky each call one member above and add no logic or exception handling
	/// of their own.
	/// </summary>
	public string Dk(string to) { return ReadFlagText(to); }
	public void DD(string to) { SetFlagText22(to); }
	public void Dg(string to) { SetFlagText23(to); }
	public string D() { return GetFlagText02(); }
	public string kW() { return GetFlagText16(); }
	public string ky() { return GetFlagText14(); }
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
