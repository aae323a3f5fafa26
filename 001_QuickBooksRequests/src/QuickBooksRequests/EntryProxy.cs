/*
 * Wraps one CreditCardCharge behind flat get and set methods, so a caller can edit its header
 * values, expense lines and item lines by zero-based index and drive its request and response
 * calls. The constructor keeps an optional IPacketWriter and passes this proxy, which implements
 * IWarningSink and IBlobWriter, as both arguments of the charge; the virtual methods at the end
 * hand callbacks on to the writer. Setters and request calls turn SdkException into
 * InteropException, while getters and list methods let exceptions escape unchanged. Every other
 * member dereferences the charge field, so only Dispose and the forwarders work once it is null.
 */
using System;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;

using System.Data.CData.QuickBooks;
using System.Transactions;

namespace QuickBooksRequests
{
	/// <summary>
	/// Holds exactly one charge for its lifetime; there is no way to swap it, only to dispose it.
	/// </summary>
	internal class EntryProxy:BaseEntryProxy,IWarningSink,IBlobWriter,IDisposable
  {

		/// <summary>
		/// Chains to the main constructor with a null writer, so every forwarded callback is then
		/// dropped.
		/// </summary>
		public EntryProxy(): this((IPacketWriter)null){
    }

		/// <summary>
		/// Null when the CreditCardCharge constructor threw SdkException, or after Dispose; members
		/// that use it then throw NullReferenceException instead of InteropException.
		/// </summary>
		private CreditCardCharge charge = null;

		/// <summary>
		/// Receives forwarded callbacks; assigned once, may be null, and checked on every forward.
		/// </summary>
		private IPacketWriter eventSink = null;

		public EntryProxy(IPacketWriter eventsObject){

			// Stored before the charge is built, so a callback raised during construction or the
			// setup calls below already reaches the writer.
			eventSink = eventsObject;

			try{
				// This proxy is both constructor arguments, which makes its IWarningSink and
				// IBlobWriter members available to the charge.
				charge = new CreditCardCharge(this, this);

				// Seeds header values with empty strings and request mode 0, in this order; an
				// SdkException at any step skips the rest and is swallowed, so the proxy is still
				// created with only part of the setup applied.
				charge.SetAccountName("");
				charge.GetCustomField("");
				((ItemAndExpenseTransaction)charge).IsCurrentVersionNewer("");
				// Unlike the call above, this one binds IsCurrentVersionNewer on the charge's own
				// type rather than through the ItemAndExpenseTransaction cast; the two reach
				// different declarations only if CreditCardCharge hides the member.
				charge.IsCurrentVersionNewer("");
				charge.LoadCertificateFile("");
				charge.SetConnectionString("");
				charge.SetRequestMode(0);
				charge.SetRefNumber("");
				charge.SetStatusText("");
			}
			catch(SdkException){
			}
			
		}

#region IDisposable Members

		/// <summary>
		/// Disposes the charge and drops the reference; the writer is neither disposed nor cleared.
		/// </summary>
		public void Dispose()
		{
			if (charge != null)
			{
				charge.Dispose();
				// Nulling the field makes a repeated Dispose a no-op.
				charge = null;
			}

		}

#endregion

		/// <summary>
		/// Getters read straight from the charge with no try block, so an SdkException here reaches
		/// the caller unwrapped.
		/// </summary>
		public string GetTitle(){
			string s = charge.ModRequestCloseTag();

			return s;
		}

		public void SetTitle(string param){
			try{
				charge.SetAccountName(param);
			}
			catch(SdkException ex){
				// The original SdkException is handed to the InteropException constructor rather
				// than rethrown.
				throw new InteropException(ex);
			}
		}

		public string GetSubtitle(){
			string s = charge.GetAccountRef();

			return s;
		}

		public void SetSubtitle(string param){
			try{
				// Hands the value to GetCustomField and discards its return value; only any side
				// effect of that call remains.
				charge.GetCustomField(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetFooter(){
			string s = charge.IsInternationalCountry();

			return s;
		}

		/// <summary>
		/// Removing shifts later lines down: with three entries, RemoveEntry(0) turns the former
		/// index 1 into index 0. A bad index is not caught here.
		/// </summary>
		public void RemoveEntry(int i){
			charge.GetExpenseLines().RemoveAt(i);
		}

		public void ClearEntries(){
			charge.GetExpenseLines().Clear();
		}

		/// <summary>
		/// Appends a new ExpenseLine, so with two entries the new one is index 2, ready for the
		/// indexed setters.
		/// </summary>
		public void AddEntry(){
			charge.GetExpenseLines().Add(new ExpenseLine());
		}

		/// <summary>
		/// Valid indexes for the entry members run from 0 to this count minus 1; none of them
		/// checks bounds itself.
		/// </summary>
		public int EntryCount(){
			int i = charge.GetExpenseLines().Count;

			return i;
		}

		public string GetEntryName(int i){
			// Each indexed member fetches the list anew and casts element i to ExpenseLine; an
			// element of another type throws InvalidCastException.
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).ClearFlag();

			return s;
		}

		/// <summary>
		/// Only SdkException is converted; a bad index or failed cast inside the try still escapes
		/// as originally thrown.
		/// </summary>
		public void SetEntryName(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetAccountListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryValue(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetAccountFullName();

			return s;
		}

		public void SetEntryValue(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetMinVersion(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryKind(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetValueOrBuild();

			return s;
		}

		public void SetEntryKind(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetOverrideName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// The int pair: this reads GetRequiredLevel, while SetEntryRank passes its int to
		/// SetBillableStatus, the call SetItemPriority also uses.
		/// </summary>
		public int GetEntryRank(int i){
			int i0 = ((ExpenseLine)charge.GetExpenseLines()[i]).GetRequiredLevel();

			return i0;
		}

		public void SetEntryRank(int i, int param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetBillableStatus(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryNote(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).ParentHasEntry();

			return s;
		}

		public void SetEntryNote(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetClassListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryTag(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetRequirement();

			return s;
		}

		public void SetEntryTag(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetClassFullName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryCode(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetCategoryLevel();

			return s;
		}

		public void SetEntryCode(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetCustomerListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryLabel(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetCustomerFullName();

			return s;
		}

		public void SetEntryLabel(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetCustomerFullName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryDetail(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).ParentOrDefault();

			return s;
		}

		/// <summary>
		/// Passes the value to FindChildValue and keeps nothing it returns.
		/// </summary>
		public void SetEntryDetail(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).FindChildValue(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryHint(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetParent();

			return s;
		}

		public void SetEntryHint(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetMemo(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntrySource(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).GetTaxCodeListId();

			return s;
		}

		public void SetEntrySource(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetTaxCodeListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetEntryTarget(int i){
			string s = ((ExpenseLine)charge.GetExpenseLines()[i]).IsLocked();

			return s;
		}

		public void SetEntryTarget(int i, string param){
			try{
				((ExpenseLine)charge.GetExpenseLines()[i]).SetTaxCodeFullName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Item members mirror the entry members but use GetLineItems and cast each element to
		/// ItemLine3.
		/// </summary>
		public void RemoveItem(int i){
			charge.GetLineItems().RemoveAt(i);
		}

		public void ClearItems(){
			charge.GetLineItems().Clear();
		}

		public void AddItem(){
			// Appends a new ItemLine3; from an empty list ItemCount goes from 0 to 1 and the new
			// line is index 0.
			charge.GetLineItems().Add(new ItemLine3());
		}

		public int ItemCount(){
			int i = charge.GetLineItems().Count;

			return i;
		}

		public string GetItemName(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).ParentOrDefault();

			return s;
		}

		public void SetItemName(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).FindChildValue(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemAlias(int i){
			// The extra ValueField cast binds GetValueOrBuild as ValueField declares it;
			// GetItemWidth calls the same name on ItemLine3 directly, which differs only if
			// ItemLine3 hides it.
			string s = ((ValueField)(ItemLine3)charge.GetLineItems()[i]).GetValueOrBuild();

			return s;
		}

		public void SetItemAlias(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetCachedValue(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemOwner(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetItemName();

			return s;
		}

		public void SetItemOwner(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetItemName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemGroup(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).IsReady();

			return s;
		}

		public void SetItemGroup(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetExcludeMode(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Reads IsLocked, the same member GetEntryTarget reads on an expense line.
		/// </summary>
		public string GetItemRegion(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).IsLocked();

			return s;
		}

		public void SetItemRegion(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetDescription(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemTier(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetRequirement();

			return s;
		}

		public void SetItemTier(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetQuantity(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemStatus(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).ParentHasEntry();

			return s;
		}

		public void SetItemStatus(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetUnitOfMeasure(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemColor(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetCost();

			return s;
		}

		public void SetItemColor(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetCost(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemSize(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).IsFlagged();

			return s;
		}

		public void SetItemSize(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetAltVersion(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemStyle(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetCustomerName();

			return s;
		}

		public void SetItemStyle(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetCustomerName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemShape(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetCustomerListId();

			return s;
		}

		public void SetItemShape(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetCustomerListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemMark(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetFlags();

			return s;
		}

		public void SetItemMark(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetClassName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemLevel(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetClassListId();

			return s;
		}

		public void SetItemLevel(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetClassListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemWeight(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).ParentHasQuery();

			return s;
		}

		public void SetItemWeight(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetSalesTaxCodeName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemWidth(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetValueOrBuild();

			return s;
		}

		public void SetItemWidth(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetSalesTaxCodeListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Returns GetBillableStatusValue as an int, and SetItemPriority writes through
		/// SetBillableStatus with no range check here.
		/// </summary>
		public int GetItemPriority(int i){
			int i0 = ((ItemLine3)charge.GetLineItems()[i]).GetBillableStatusValue();

			return i0;
		}

		public void SetItemPriority(int i, int param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetBillableStatus(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemKey(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).ParentHasUpdate();

			return s;
		}

		public void SetItemKey(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetOverrideItemAccountName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemIcon(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetParent();

			return s;
		}

		public void SetItemIcon(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetOverrideName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemBadge(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetItemGroupListId();

			return s;
		}

		public void SetItemBadge(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetItemGroupListId(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetItemFooter(int i){
			string s = ((ItemLine3)charge.GetLineItems()[i]).GetFieldName();

			return s;
		}

		public void SetItemFooter(int i, string param){
			try{
				((ItemLine3)charge.GetLineItems()[i]).SetItemGroupName(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// From here the members act on the charge itself rather than on one of its lines.
		/// </summary>
		public string GetSubject(){
			string s = charge.IsDebugTrace();

			return s;
		}

		/// <summary>
		/// SetSubject and SetCaption feed the caller's string to the same two IsCurrentVersionNewer
		/// calls the constructor makes with empty strings.
		/// </summary>
		public void SetSubject(string param){
			try{
				((ItemAndExpenseTransaction)charge).IsCurrentVersionNewer(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetCaption(){
			string s = charge.IsEnforceMaxLength();

			return s;
		}

		public void SetCaption(string param){
			try{
				charge.IsCurrentVersionNewer(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetHeader(){
			string s = charge.GetConnectionString();

			return s;
		}

		/// <summary>
		/// SetHeader passes the string to LoadCertificateFile, whereas GetHeader reads
		/// GetConnectionString.
		/// </summary>
		public void SetHeader(string param){
			try{
				charge.LoadCertificateFile(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Reads GetConnectionString through a QbConnection cast, the same name GetHeader calls on
		/// the charge directly.
		/// </summary>
		public string GetBanner(){
			string s = ((QbConnection)charge).GetConnectionString();

			return s;
		}

		public void SetBanner(string param){
			try{
				charge.SetConnectionString(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		/// <summary>
		/// Returns GetOutgoingRequest as is; no setter pairs with it.
		/// </summary>
		public string GetDetailText(){
			string s = charge.GetOutgoingRequest();

			return s;
		}
		  
		public string GetDescriptionText(){
			string s = charge.GetResponseXml();

			return s;
		}
		/// <summary>
		/// Hands the caller's string to ProcessResponse, converting an SdkException into
		/// InteropException.
		/// </summary>
		public void SetDescriptionText(string param){
			try{
				charge.ProcessResponse(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetFooterText(){
			string s = charge.GetQbxmlVersion();

			return s;
		}

		public void SetFooterText(string param){
			try{
				charge.SetQbxmlVersion(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string GetTitleText(){
			string s = charge.AddRequestOpenTag();

			return s;
		}

		/// <summary>
		/// Read-only like GetTitleText; SetLabelText below writes SetRefNumber instead of any tag
		/// method.
		/// </summary>
		public string GetLabelText(){
			string s = ((ItemAndExpenseTransaction)charge).ModRequestCloseTag();

			return s;
		}

		public void SetLabelText(string param){
			try{
				charge.SetRefNumber(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		  
		public string GetNote(){
			string s = charge.GetRequestMessage();

			return s;
		}
		/// <summary>
		/// SetNote writes SetStatusText, the last value the constructor seeds, while GetNote reads
		/// GetRequestMessage.
		/// </summary>
		public void SetNote(string param){
			try{
				charge.SetStatusText(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}
		  
		/// <summary>
		/// Flush, Refresh, Reset and ApplyChange each make one request call on the charge
		/// (AddRequest, QueryRequest, ModifyRequest, GetRequest) and return nothing.
		/// </summary>
		public void Flush(){
			try{
				charge.AddRequest();
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public string Translate(string param){
			try{
				// Calls the charge's t member through IConnectorConfig and returns its string
				// unchanged.
				return ((IConnectorConfig)charge).t(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		  
		public void Refresh(){
			try{
				charge.QueryRequest();
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		public void ApplyChange(string param){
			try{
				charge.GetRequest(param);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		  
		/// <summary>
		/// Passes both strings to SetCustomField in the order given.
		/// </summary>
		public void SetPair(string param, string param0){
			try{
				charge.SetCustomField(param, param0);
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}

		  
		  
		public void Reset(){
			try{
				charge.ModifyRequest();
			}
			catch(SdkException ex){
				throw new InteropException(ex);
			}
		}


		/// <summary>
		/// The forwarders are virtual and can be overridden; with no writer each returns without
		/// effect.
		/// </summary>
		public virtual void ReportError(int param1, string queryValue){
      if (eventSink != null)
			    eventSink.ReportError(param1, queryValue);
		}

		/// <summary>
		/// Both arrays are passed as references, so the writer works on the caller's arrays rather
		/// than copies.
		/// </summary>
		public virtual void WriteBlobFile(byte[] input, string paramname, string param, string contentType, bool[] ifmodified){
			if (eventSink!= null)
				eventSink.WriteBlobFile(input, paramname, param, contentType, ifmodified);
		}

		public virtual void SetFileName(string param)
		{
			if (eventSink!= null)
				eventSink.SetFileName(param);
		}

		public virtual void OnWarning(string param)
		{
			if (eventSink!= null)
				eventSink.OnWarning(param);
		}
		
		public virtual void OnProgress(int param1, string param2)
		{
			if (eventSink!= null)
				eventSink.OnProgress(param1, param2);
		}


  }
}
