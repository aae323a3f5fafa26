/*
 * Wraps a VendorCredit component and exposes its scalar values plus three indexed collections:
 * expense lines, item lines, and the collection returned by GetApAccountListId, whose elements are
 * read as LinkedTxn. Indexed accessors fetch the collection from the component on every call, cast
 * the element at the given position to its line type, and read or write one member. Lines are
 * added empty and filled afterwards through the indexed setters. Scalar setters wrap SdkException
 * in InteropException. ApplyEntryList, CommitEntryList and ResetEntryList call AddRequest,
 * QueryRequest and ModifyRequest on the same component, and component callbacks are relayed to an
 * optional IMessageReader.
 */
using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// Implements IEntryListBase. The Entry members cover expense lines, the ExtEntry members cover
	/// item lines, the Item members give read-only access to LinkedTxn elements, and the EntryList
	/// members cover scalar request values.
	/// </summary>
	class VendorCreditRequest : IEntryListBase, IWarningSink, IBlobWriter, IDisposable
	{		
		 //------------------
    	 //-- Constructors --
    	 //------------------
    	
    	public VendorCreditRequest() : this(null)
    	{
    	}
    	
    	 // The managed component
   	private VendorCredit component = null;
   	
   	 /// <summary>
   	 /// Receives relayed callbacks; it is null after the parameterless constructor, and every
   	 /// EventHandling method then returns without effect.
   	 /// </summary>
   	 private IMessageReader eventHandler = null;
   	 /// <summary>
   	 /// Builds the component and primes it with empty strings, false and request mode 0 in one try
   	 /// block. An SdkException from any call skips the rest and is discarded, so construction never
   	 /// fails with it.
   	 /// </summary>
   	 public  VendorCreditRequest(IMessageReader EventHandler)
    	{
    		eventHandler = EventHandler;
   		try
    		{
			component = new VendorCredit(this, this);
   			component.SetApAccountFullName("");
			component.SetApAccountListId("");
			// Convert.ToBoolean("False") yields false, so linked transactions start excluded.
			// IsEntryListFlagged reports this until SetEntryListFlag changes it.
			component.SetIncludeLinkedTxns(Convert.ToBoolean("False"));
			component.IsCurrentVersionNewer("");
			component.SetConnectionString("");
			component.SetRequestMode(0);
			component.SetRefNumber("");
			component.SetStatusText("");
			component.GetRequest("");
			component.SetVendorListId(""); 
		}
		catch (SdkException)
		{
		}
    	}
		
   	/// <summary>
   	/// Disposes the component once and nulls it; a repeated call does nothing. Afterwards no
   	/// accessor may be used, since each one reads component unchecked.
   	/// </summary>
   	public void Dispose()
	{
		if(component != null)
		{
			component.Dispose();
			component = null;
		}
	}
	
	public string GetEntryText01()
	{
		// Getters have no try block, so an SdkException raised while reading reaches the caller
		// unwrapped.
		string to = System.Convert.ToString(component.IsInternationalCountry());
		return to;	
		
	}	
      
   	public string GetEntryText02()
	{
		string to = System.Convert.ToString(component.GetConnectionMode());
		return to;	
		
	}	
      
   	public void SetEntryText01(string to)
	{
		try
		{
			component.SetApAccountFullName(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryText03()
	{
		// Reads GetApAccountListId through the VendorTransaction type of the component and
		// converts that result to text. GetItemCount and the Item getters call the same-named
		// method on the component directly and index into what it returns.
		string to = System.Convert.ToString(((VendorTransaction)component).GetApAccountListId());
		return to;	
		
	}	
      
   	public void SetEntryText02(string to)
	{
		try
		{
			component.SetApAccountListId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	/// <summary>
	/// Passes the index straight to the collection's RemoveAt. There is no try block, so whatever
	/// that collection throws for a bad index propagates unchanged.
	/// </summary>
	public void RemoveEntryAt(int to)
	{
			component.GetExpenseLines().RemoveAt(to);			
	}

	/// <summary>
	/// Empties the expense-line collection; afterwards GetEntryCount returns 0.
	/// </summary>
	public void ClearEntries()
	{
			component.GetExpenseLines().Clear();		
	}

	/// <summary>
	/// Appends a new, default ExpenseLine. For example, with 2 lines present the count becomes 3,
	/// and the new line is then addressed by the indexed Entry setters at position 2.
	/// </summary>
	public void AddEntry()
	{
		component.GetExpenseLines().Add(new ExpenseLine());				
	}

	/// <summary>
	/// Counts the expense lines on each call, because the collection is fetched fresh from the
	/// component every time.
	/// </summary>
	public int GetEntryCount()
	{
		int to = System.Convert.ToInt32(component.GetExpenseLines().Count);
		return to;	
	
	}	

	/// <summary>
	/// Every indexed Entry getter repeats this pattern. It fetches the expense-line collection,
	/// indexes it without a range check, casts the element to ExpenseLine (an element of another
	/// type throws InvalidCastException), and converts one member with Convert.ToString.
	/// </summary>
	public string GetEntryName(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).ClearFlag());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Indexed setters put the lookup and the member call in one try block. Only SdkException is
   	/// translated, so an index or cast failure escapes as it is.
   	/// </summary>
   	public void SetEntryName(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetAccountListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryValue(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetAccountFullName());
		return status;	
		
	}	
      
   	public void SetEntryValue(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetMinVersion(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryKind(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetValueOrBuild());
		return status;	
		
	}	
      
   	public void SetEntryKind(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetOverrideName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public int GetEntryNumber(int to)
	{
		// The one integer Entry getter; Convert.ToInt32 converts the line's GetRequiredLevel
		// result.
		int status = System.Convert.ToInt32(((ExpenseLine)component.GetExpenseLines()[to]).GetRequiredLevel());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Passes the int unchanged to the line's SetBillableStatus.
   	/// </summary>
   	public void SetEntryNumber(int to,int status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetBillableStatus(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryLabel(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).ParentHasEntry());
		return status;	
		
	}	
      
   	public void SetEntryLabel(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetClassListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryTitle(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetRequirement());
		return status;	
		
	}	
      
   	public void SetEntryTitle(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetClassFullName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryNote(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetCategoryLevel());
		return status;	
		
	}	
      
   	public void SetEntryNote(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetCustomerListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryTag(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetCustomerFullName());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes SetCustomerFullName, the member GetEntryTag reads, so this getter and setter pair
   	/// round-trip on the same line value.
   	/// </summary>
   	public void SetEntryTag(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetCustomerFullName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryAlias(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetLineText());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the line text that GetEntryAlias reads back; ff forwards to GetEntryAlias.
   	/// </summary>
   	public void SetEntryAlias(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetLineText(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryDetail(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetParent());
		return status;	
		
	}	
      
   	public void SetEntryDetail(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetMemo(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryExtra(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).GetTaxCodeListId());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the TaxCodeListId that GetEntryExtra reads from the same line.
   	/// </summary>
   	public void SetEntryExtra(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetTaxCodeListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryAux(int to)
	{
		string status = System.Convert.ToString(((ExpenseLine)component.GetExpenseLines()[to]).IsLocked());
		return status;	
		
	}	
      
   	public void SetEntryAux(int to,string status)
	{
		try
		{
			((ExpenseLine)component.GetExpenseLines()[to]).SetTaxCodeFullName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	/// <summary>
	/// Converts GetIncludeLinkedTxns to bool. The constructor primes it to false and
	/// SetEntryListFlag changes it.
	/// </summary>
	public bool IsEntryListFlagged()
	{
		bool to = System.Convert.ToBoolean(component.GetIncludeLinkedTxns());
		return to;	
		
	}	
      
   	public void SetEntryListFlag(bool to)
	{
		try
		{
			component.SetIncludeLinkedTxns(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	/// <summary>
	/// Removes the item line at the given index. As with expense lines, there is no range check and
	/// no exception wrapping.
	/// </summary>
	public void RemoveExtEntryAt(int to)
	{
			component.GetItemLines().RemoveAt(to);			
	}

	/// <summary>
	/// Empties the item-line collection; GetExtEntryCount and R then return 0.
	/// </summary>
	public void ClearExtEntries()
	{
			component.GetItemLines().Clear();		
	}

	/// <summary>
	/// Appends a new, default ItemLine3; N forwards here. With 0 lines the new one sits at index 0
	/// and GetExtEntryCount returns 1.
	/// </summary>
	public void AddExtEntry()
	{
		component.GetItemLines().Add(new ItemLine3());				
	}

	/// <summary>
	/// Counts item lines, fetching the collection fresh each call; R forwards here.
	/// </summary>
	public int GetExtEntryCount()
	{
		int to = System.Convert.ToInt32(component.GetItemLines().Count);
		return to;	
	
	}	

	/// <summary>
	/// Indexed ExtEntry getters cast the element to ItemLine3 before reading, so an element of
	/// another type throws InvalidCastException. This one returns ParentOrDefault as text, and fi
	/// forwards here.
	/// </summary>
	public string GetExtEntryName(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).ParentOrDefault());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Indexed ExtEntry setters share one try block for lookup and call. Only SdkException is
   	/// rethrown as InteropException.
   	/// </summary>
   	public void SetExtEntryName(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).FindChildValue(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryWrap(int to)
	{
		// Casts the element to ItemLine3 and then to ValueField, and calls GetValueOrBuild through
		// the ValueField type. GetExtEntryInfo calls the same-named member on ItemLine3 directly.
		string status = System.Convert.ToString(((ValueField)(ItemLine3)component.GetItemLines()[to]).GetValueOrBuild());
		return status;	
		
	}	
      
   	public void SetExtEntryWrap(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetCachedValue(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryValue(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetItemName());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the item name that GetExtEntryValue reads from the same line.
   	/// </summary>
   	public void SetExtEntryValue(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetItemName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryKind(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).IsReady());
		return status;	
		
	}	
      
   	public void SetExtEntryKind(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetExcludeMode(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryNumber(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).IsLocked());
		return status;	
		
	}	
      
   	public void SetExtEntryNumber(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetDescription(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryLabel(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetRequirement());
		return status;	
		
	}	
      
   	public void SetExtEntryLabel(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetQuantity(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryTitle(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).ParentHasEntry());
		return status;	
		
	}	
      
   	public void SetExtEntryTitle(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetUnitOfMeasure(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryNote(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetCost());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the cost that GetExtEntryNote reads back from the same line.
   	/// </summary>
   	public void SetExtEntryNote(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetCost(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryTag(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).IsFlagged());
		return status;	
		
	}	
      
   	public void SetExtEntryTag(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetAltVersion(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryAlias(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetCustomerName());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the customer name that GetExtEntryAlias reads from the same line.
   	/// </summary>
   	public void SetExtEntryAlias(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetCustomerName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryDetail(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetCustomerListId());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the customer list id that GetExtEntryDetail reads from the same line.
   	/// </summary>
   	public void SetExtEntryDetail(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetCustomerListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryExtra(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetFlags());
		return status;	
		
	}	
      
   	public void SetExtEntryExtra(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetClassName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryAux(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetClassListId());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Writes the class list id that GetExtEntryAux reads from the same line.
   	/// </summary>
   	public void SetExtEntryAux(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetClassListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryMeta(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).ParentHasQuery());
		return status;	
		
	}	
      
   	public void SetExtEntryMeta(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetSalesTaxCodeName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryInfo(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetValueOrBuild());
		return status;	
		
	}	
      
   	public void SetExtEntryInfo(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetSalesTaxCodeListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public int GetExtEntryRank(int to)
	{
		// The one integer ExtEntry getter; Convert.ToInt32 converts GetBillableStatusValue.
		int status = System.Convert.ToInt32(((ItemLine3)component.GetItemLines()[to]).GetBillableStatusValue());
		return status;	
		
	}	
      
   	/// <summary>
   	/// Passes the int unchanged to the line's SetBillableStatus.
   	/// </summary>
   	public void SetExtEntryRank(int to,int status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetBillableStatus(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryHint(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).ParentHasUpdate());
		return status;	
		
	}	
      
   	public void SetExtEntryHint(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetOverrideItemAccountName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryRef(int to)
	{
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetParent());
		return status;	
		
	}	
      
   	public void SetExtEntryRef(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetOverrideName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryPath(int to)
	{
		// Reads the item group list id that SetExtEntryPath writes; fz forwards here.
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetItemGroupListId());
		return status;	
		
	}	
      
   	public void SetExtEntryPath(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetItemGroupListId(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetExtEntryUrl(int to)
	{
		// Returns GetFieldName as text; kJ forwards here.
		string status = System.Convert.ToString(((ItemLine3)component.GetItemLines()[to]).GetFieldName());
		return status;	
		
	}	
      
   	public void SetExtEntryUrl(int to,string status)
	{
		try
		{
			((ItemLine3)component.GetItemLines()[to]).SetItemGroupName(status);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	/// <summary>
	/// Counts the elements of the collection GetApAccountListId returns; z forwards here. The
	/// wrapper has no add, remove or setter for these elements.
	/// </summary>
	public int GetItemCount()
	{
		int to = System.Convert.ToInt32(component.GetApAccountListId().Count);
		return to;	
	
	}	

	/// <summary>
	/// Item getters index that collection without a range check, cast the element to LinkedTxn and
	/// convert one member to text.
	/// </summary>
	public string GetItemName(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).GetAmount());
		return to_uv0;	
		
	}	
      
   	public string GetItemValue(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).IsReady());
		return to_uv0;	
		
	}	
      
   	public string GetItemKind(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).IsFlagged());
		return to_uv0;	
		
	}	
      
   	public string GetItemNumber(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).ParentOrDefault());
		return to_uv0;	
		
	}	
      
   	public string GetItemLabel(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).GetRequirement());
		return to_uv0;	
		
	}	
      
   	public string GetItemTitle(int to)
	{
		string to_uv0 = System.Convert.ToString(((LinkedTxn)component.GetApAccountListId()[to]).GetFlags());
		return to_uv0;	
		
	}	
      
   	public string GetEntryListText01()
	{
		string to = System.Convert.ToString(component.IsDebugTrace());
		return to;	
		
	}	
      
   	public void SetEntryListText01(string to)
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
	
	public string GetEntryListText02()
	{
		// Reads the connection string that SetEntryListText02 writes.
		string to = System.Convert.ToString(component.GetConnectionString());
		return to;	
		
	}	
      
   	public void SetEntryListText02(string to)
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
	
	public string GetEntryListText03()
	{
		string to = System.Convert.ToString(component.GetOutgoingRequest());
		return to;	
		
	}	
      
   	public string GetEntryListText04()
	{
		string to = System.Convert.ToString(component.GetResponseXml());
		return to;	
		
	}	
      
   	public void SetEntryListText03(string to)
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
	
	public string GetEntryListText05()
	{
		// Returns the qbXML version as text; AD forwards here, and SetEntryListText04 sets the
		// value.
		string to = System.Convert.ToString(component.GetQbxmlVersion());
		return to;	
		
	}	
      
   	public void SetEntryListText04(string to)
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
	
	public string GetEntryListText06()
	{
		// Returns AddRequestOpenTag as text; AF forwards here.
		string to = System.Convert.ToString(component.AddRequestOpenTag());
		return to;	
		
	}	
      
   	public string GetEntryListText07()
	{
		string to = System.Convert.ToString(component.ModRequestCloseTag());
		return to;	
		
	}	
      
   	public void SetEntryListText05(string to)
	{
		try
		{
			component.SetRefNumber(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public string GetEntryListText08()
	{
		string to = System.Convert.ToString(component.GetRequestMessage());
		return to;	
		
	}	
      
   	public void SetEntryListText06(string to)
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
	
	public string GetEntryListText09()
	{
		string to = System.Convert.ToString(component.GetMessageSetId());
		return to;	
		
	}	
      
   	public void SetEntryListText07(string to)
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
	
	public string GetEntryListText10()
	{
		string to = System.Convert.ToString(component.IsQbpos());
		return to;	
		
	}	
      
   	public void SetEntryListText08(string to)
	{
		try
		{
			component.SetVendorListId(to);
		}
		catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}
	
	public void ApplyEntryList()
	{
		try
		{
			// Takes no arguments and works from the values the setters and line accessors have
			// already stored on the component, so those must run first.
			component.AddRequest();   		 
		}
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
	}	
      
    	public string ReadEntryListText(string to)
    	{
		try {
    			// Reaches ReadText through the IConnectorConfig cast. Only SdkException is
    			// translated, so a failed cast propagates unchanged. nP forwards here.
    			return ((IConnectorConfig)component).ReadText(to);
    	 	}
    	 	 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}
    	}
    	
    	
	public void CommitEntryList()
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
	/// Calls GetRequest through the QbRequestBase type, whereas SetEntryListText07 calls it on the
	/// component directly; ny forwards here.
	/// </summary>
	public void SetEntryListText09(string to)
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

	public void SetEntryListPair(string to,string toog)
    	{
		try
		{
			// Forwards both strings, in order, to SetCustomField.
			component.SetCustomField(to,toog);   
		 }
		 catch (SdkException   ex)
		{
			throw new InteropException(ex) ; 
		}		 
    	}
    	
	public void ResetEntryList()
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
	/// These short members each call a single member above and add no logic or exception handling
	/// of their own.
	/// </summary>
	public string nP(string to) { return ReadEntryListText(to); }
	public void ny(string to) { SetEntryListText09(to); }
	public string AF() { return GetEntryListText06(); }
	public string AD() { return GetEntryListText05(); }
	public int R() { return GetExtEntryCount(); }
	public int x() { return GetEntryCount(); }
	public int z() { return GetItemCount(); }
	public void N() { AddExtEntry(); }
	public string fi(int to) { return GetExtEntryName(to); }
	public string fz(int to) { return GetExtEntryPath(to); }
	public string kJ(int to) { return GetExtEntryUrl(to); }
	public string ff(int to) { return GetEntryAlias(to); }
	#region EventHandling
		/// <summary>
		/// Relays error status and text to eventHandler; without a handler the report is dropped.
		/// </summary>
		public virtual void ReportError(int Status,string StatusDesc)
		{
			if(eventHandler != null)
				eventHandler.ReportError(Status, StatusDesc);
		}

		/// <summary>
		/// Passes the same byte array and flag array references on to the handler with the
		/// connection, name and statement text.
		/// </summary>
		public virtual void WriteBlobFile(byte[] Bytes,string connectionString,string tableOrProcedureName,string Stmt,bool[] boolInfo)
		{
			if(eventHandler != null)
				eventHandler.WriteBlobFile(Bytes,connectionString,tableOrProcedureName,Stmt,boolInfo);
		}

		public virtual void SetFileName(string StatusDesc)
		{
			if(eventHandler != null)
				eventHandler.SetFileName(StatusDesc);
		}

		public virtual void OnWarning(string xml)
		{
			if(eventHandler != null)
				eventHandler.OnWarning(xml);
		}

		public virtual void OnProgress(int Status, string StatusDesc)
		{
			if(eventHandler != null)
				eventHandler.OnProgress(Status, StatusDesc);
		}

	#endregion
		
	}
}
