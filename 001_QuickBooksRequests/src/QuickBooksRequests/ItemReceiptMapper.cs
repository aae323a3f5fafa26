/*
 * Builds QuickBooks ItemReceipt add and update requests from an input document and turns the
 * responses back into output rows. GetQbXmlMode() picks the path: 0 is treated as add and 1 as
 * update, as LogRequest shows. ApplyHeaderFields copies the header values onto a ServerProxy
 * request and then runs ItemAdd and ExpenseAdd. In add mode those two methods clear the request's
 * item children or expense entries and rebuild them. In update mode they change the existing lines
 * in place, matched by line id and driven by a per-line behavior column. WriteResponse logs the
 * response and writes either a single summary row or one row per item line, expense line or linked
 * transaction.
 */
using System;
namespace QuickBooksRequests{
	/// <summary>Base class for Create ItemReceipt and Update ItemReceipt.</summary>
	internal class ItemReceiptMapper : QbRequestWriter {
		
		/// <summary>
		/// Returns the header input descriptors as one concatenated string; in add mode (0) date is
		/// flagged required and linktotxnid is listed, while in update mode neither extra appears.
		/// Virtual, so a derived request type can replace the list.
		/// </summary>
		protected internal virtual string GetHeaderInputs() {
			TextBuilder qmsb = new TextBuilder();
			qmsb.Append("<input name=vendorname             desc='Reference to the vendor for this transaction.'/>");
			qmsb.Append("<input name=vendorid               desc='Reference to the vendor for this transaction.'/>");
			// The req=true attribute is emitted only when GetQbXmlMode() is 0; in any other mode
			// the date descriptor carries no req attribute at all.
			qmsb.Append("<input name=date                   desc='Date of transaction.'  "+(GetQbXmlMode()==0?"req=true":"")+"/>");
			qmsb.Append("<input name=referencenumber        desc='Reference number for the transaction.'/>");
			qmsb.Append("<input name=accountspayable        desc='Reference to the Accounts Payable account.'/>");
			qmsb.Append("<input name=accountspayableid      desc='Reference to the Accounts Payable account.'/>");
			qmsb.Append("<input name=includelinkedtxns      desc='Indicates whether to include linked transactions in the response.' />");
			qmsb.Append("<input name=memo                   desc='Memo of transaction.'/>");
			qmsb.Append("<input name=exchangerate           desc='Indicates the exchange rate for the transaction.'/>");
			qmsb.Append("<input name=istaxincluded           desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>");
			qmsb.Append("<input name=customFieldMode        desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>");
			// Offered only in add mode, yet ApplyHeaderFields reads linktotxnid in every mode
			// whenever a value is present.
			qmsb.Append(GetQbXmlMode()==0? "<input name=linktotxnid  desc='An id for the purchase order that is being linked to this item receipt.' />" : "");
			String result =qmsb.ToString(); return result;
		}

		
		/// <summary>
		/// Per-line item inputs; names ending in # are repeated columns, which ItemAdd reads by
		/// position with GetValueAt using the name without the #. Only update mode (1) adds
		/// itemlineid and item_behavior, the two columns ItemAdd needs to find and change an
		/// existing line.
		/// </summary>
		protected internal virtual string GetItemLineInputs() {
			string result = "<input name=itemname#     \t\t\t\t    desc='The name of the kind of item.' />" + 
                            "<input name=itemid#     \t\t\t\t            desc='The id of the kind of item.' />" + 
                            "<input name=itemgroup#     \t\t\t\t        desc='The name of the group of line items.' />" + 
                            "<input name=itemgroupid#     \t\t\t\t      desc='The id of the group of line items.' />" + 
                            "<input name=itemdescription#     \t\t\t\t  desc='A description of the item.' />" + 
                            "<input name=itemquantity#     \t\t\t\t      desc='The quantity of items or item group.' />" + 
                            "<input name=itemtaxcode#     \t\t\t    \t  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + 
                            "<input name=itemtaxcodeid#     \t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + 
                            "<input name=itemamount#     \t\t\t\t        desc='The total amount of this item.' />" + 
                            "<input name=itemunitofmeasure#     \t\t\t\tdesc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" + 
                            "<input name=itemoverrideaccount#     \t\t\tdesc='An account which will override the default account for the line item.' />" + 
                            "<input name=itemoverrideaccountid#     \t\tdesc='An account which will override the default account for the line item.' />" + 
                            "<input name=itemcost#     \t\t\t\t          desc='Unit cost for an item.' />" + 
                            "<input name=itemcustomer#     \t\t\t\t      desc='The name of the customer who ordered the item. ' />" + 
                            "<input name=itemcustomerid#     \t\t\t\t    desc='The unique id of the customer who ordered the item. ' />" + 
                            "<input name=itemclass#     \t\t\t\t        desc='The class of item.' />" + 
                            "<input name=itemclassid#     \t\t\t\t      desc='Unique id for the class of item.' />" +
			                      "<input name=itemlinktotxnid#               desc='A link to an existing PurchaseOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" +
                            "<input name=itemlinktotxnlineid#           desc='A link to an existing PurchaseOrder transaction line item. QBXMLVersion must be set to 6.0 or higher.'/>" +
			                      (GetQbXmlMode() == 1? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />":"")+
                            (GetQbXmlMode() == 1? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":"")+
                            "<input name=itembillablestatus#     \t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";

            // The conditional pieces above add an empty string when not in update mode, so add
            // mode gets the same list without the two update-only columns.
            return result;
		}
		
		/*** return columns of expense line item ****/
		protected internal virtual string GetExpenseLineInputs() {
			// Per-line expense inputs; expensebehavior appears only in update mode, while
			// expenselineid is listed in every mode even though ExpenseAdd uses it only when
			// updating or deleting.
			string result = "<input name=expenseaccount#            desc='The account that this expense line is being charged to.'/>" + 
                            "<input name=expenseaccountid#               desc='The account that this expense line is being charged to.'/>" + 
                            "<input name=expensememo#                    desc='A memo for this expense line.'/>" + 
                            "<input name=expenseamount#     \t           desc='The total amount of this expense line.' />" + 
                            "<input name=expensebillablestatus#     \t\t desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" + 
                            "<input name=expensecustomer#     \t\t\t\t   desc='The customer associated with this expense line.' />" + 
                            "<input name=expensecustomerid#     \t\t\t\t desc='The unique id of the customer associated with this expense line.' />" + 
                            "<input name=expenseclass#     \t\t\t\t       desc='The class name of this expense. ' />" + 
                            "<input name=expenseclassid#     \t\t\t\t     desc='The class name of this expense. ' />" + 
                            "<input name=expensetaxcode#     \t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + 
                            "<input name=expensetaxcodeid#     \t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />"+ 
                            (GetQbXmlMode() == 1? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":"")+
                            "<input name=expenselineid#                  desc='The line id of this item. The lineId can be used to update this item.'/> ";
            return result;
		}
		
		/*** return ouput columns ****/
		public static readonly string HeaderOutputSchema = "<output name=id           \t\t              desc='The refId of the record.'/>" + 
                                          "<output name=referencenumber             desc='Reference number for the transaction.'/>" + 
                                          "<output name=vendorname                  desc='Vendor for this transaction'/>" + 
                                          "<output name=vendorid                    desc='Vendor for this transaction'/>" + 
                                          "<output name=date                        desc='Date of transaction.'/>" + 
                                          "<output name=accountspayable             desc='Reference to the Accounts Payable account.'/>" + 
                                          "<output name=accountspayableid           desc='Reference to the Accounts Payable account.'/>" + 
                                          "<output name=amount                      desc='Amount of the transaction.'/>" + 
                                          "<output name=includelinkedtxns           desc='Indicates whether to include linked transactions in the response.'/>" + 
                                          "<output name=memo                        desc='Memo for the transaction.'/>" + 
                                          "<output name=exchangerate                desc='Indicates the exchange rate for the transaction.'/>" + 
                                          "<output name=txnnumber                   desc='The transaction number.'/>" + 
                                          "<output name=timecreated                 desc='The time the transaction was created.'/>" + 
                                          "<output name=timemodified                desc='The time the transaction was modified.'/>" + 
                                          "<output name=editsequence                desc='An identifier for this copy of the object.'/>" + 
                                          "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + 
                                          QbRequestWriter.CustomFieldOutputSpec;

		/*** return ouput columns of item lines ****/
		public static readonly string ItemOutputSchema = "<output name=itemcount                        desc='The count of line items.'/>" + 
                                          "<output name=itemname#                      desc='The item name.'/>" + 
                                          "<output name=itemid#                        desc='The item id.'/>" + 
                                          "<output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/>" + 
                                          "<output name=itemgroupid#                   desc='Item group id. Reference to a group of line items this item is part of.'/>" + 
                                          "<output name=itemdescription#               desc='A description of the item.'/>" + 
                                          "<output name=itemquantity#                  desc='The quantity of items or item group.'/>" + 
                                          "<output name=itemtaxcode#                   desc='Sales tax information for this item.'/>" + 
                                          "<output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/>" + 
                                          "<output name=itemamount#                    desc='Total amount for this item.'/>" + 
                                          "<output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/>" + 
                                          "<output name=itemlotnumber#                 desc='Lot number of the Item.'/>" + 
                                          "<output name=itemoverrideaccount#           desc='An account which will override the default account for the line item.' />" + 
                                          "<output name=itemoverrideaccountid#         desc='An account which will override the default account for the line item.' />" + 
                                          "<output name=itemcost#                      desc='Unit cost for item.'/>" + 
                                          "<output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/>" + 
                                          "<output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/>" + 
                                          "<output name=itemclass#                     desc='The class name of this item.'/>" + 
                                          "<output name=itemclassid#                   desc='The class id of this item.'/>" +
                                          "<output name=itemlinktotxnid#               desc='A link to an existing PurchaseOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" +
                                          "<output name=itemlinktotxnlineid#           desc='A link to an existing PurchaseOrder transaction line item. QBXMLVersion must be set to 6.0 or higher.'/>" +
                                          "<output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/>" + 
                                          "<output name=itembillablestatus#            desc='Billing status of this item.'/>" +
                                          QbRequestWriter.ItemCustomFieldsOutputSpec;
		
		/*** return ouput columns of expense lines ****/		
		public static readonly string ExpenseOutputSchema = "<output name=expenseitemcount                 desc='The number of expense items'/>" +
                                          "<output name=expensememo#                   desc='A memo for this expense line.'/> " +
                                          "<output name=expenseaccount#                desc='The account that this expense line is being charged to.'/> " +
                                          "<output name=expenseaccountid#              desc='The account that this expense line is being charged to.'/> " +
                                          "<output name=expenseamount#                 desc='The total amount of this expense line.'/> " +
                                          "<output name=expensebillablestatus#         desc='The billing status of this expense line.'/> " +
                                          "<output name=expensecustomer#               desc='The customer associated with this expense line.'/> " +
                                          "<output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/> " +
                                          "<output name=expenseclass#                  desc='The class name of this expense.'/> " +
                                          "<output name=expenseclassid#                desc='The class name of this expense.'/> " +
                                          "<output name=expensetaxcode#                desc='Sales tax information for this item.'/> " +
                                          "<output name=expensetaxcodeid#              desc='Sales tax information for this item.'/> " +
                                          "<output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> " +
                                          QbRequestWriter.ExpenseCustomFieldOutputSpec;
		
		/*** return ouput columns of linked txn ****/
		public static readonly string LinkedTxnOutputSchema = "<output name=transactionid#                   desc='ID of a linked transaction.'/>" + 
		                          "<output name=transactiontype#                 desc='Type of a linked transaction.'/>" +
		                          "<output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/>" +
		                          "<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" +
		                          "<output name=transactionamount#               desc='Amount of a linked transaction.'/>" +
		                          "<output name=transactiondate#                 desc='Date of a linked transaction.'/>";

		/// <summary>
		/// Copies each header value that passes HasRequestValue onto its request setter, leaving
		/// absent values untouched so an update keeps what the request already holds. Item lines
		/// and expense lines are applied only after the header, and the final check runs only after
		/// both line passes have changed the request.
		/// </summary>
		protected internal void ApplyHeaderFields(IDocumentModel ClassParams,ServerProxy request) {
		   string referencenumber=ClassParams.GetValue("referencenumber"); if (HasRequestValue(referencenumber)) {
					request.SetDefaultStatus(referencenumber);
				
		   }
		   string vendorname=ClassParams.GetValue("vendorname"); if (HasRequestValue(vendorname)) {
					request.SetDefaultGroup(vendorname);
				
		   }		   
		   string vendorid=ClassParams.GetValue("vendorid"); if (HasRequestValue(vendorid)) {
					request.SetDefaultCategory(vendorid);
				
		   }		   
		   string date=ClassParams.GetValue("date"); if (HasRequestValue(date)) {
					// The date is normalised through FormatIsoDate before it is stored, so the
					// caller's date format is converted first.
					request.SetDefaultKind(FormatIsoDate(date));
				
		   }			
		   
		   string accountspayable=ClassParams.GetValue("accountspayable"); if (HasRequestValue(accountspayable)) {
					request.SetMode(accountspayable);
				
		   }			
		   
		   string accountspayableid=ClassParams.GetValue("accountspayableid"); if (HasRequestValue(accountspayableid)) {
					request.SetPath(accountspayableid);
				
		   }			

		   string memo=ClassParams.GetValue("memo"); if (HasRequestValue(memo)) {
					request.SetDefaultTitle(memo);
				
		   }		   
		   
		   string enabledValue=ClassParams.GetValue(""); if (HasRequestValue(enabledValue)) {
					request.SetEnabled(BoolParser.Parse(enabledValue));
				
		   }
			string exchangerate=ClassParams.GetValue("exchangerate"); if (HasRequestValue(exchangerate)) {
					// Exchange rate has no dedicated setter here; it goes through Translate as a
					// "Name=value" configuration string.
					request.Translate("ExchangeRate=" + exchangerate);
				
		   }
		   
			string linktotxnid=ClassParams.GetValue("linktotxnid"); if (HasRequestValue(linktotxnid)) {
					request.SetDefaultName(linktotxnid);
				
		   }
		   
		   string istaxincluded=ClassParams.GetValue("istaxincluded"); if (HasRequestValue(istaxincluded)) {
					// The text value is converted with StringUtil.ToQBBoolean, with false as its
					// second argument, before being passed as an IsTaxIncluded setting.
					request.Translate("IsTaxIncluded=" + StringUtil.ToQBBoolean(istaxincluded,false));
				
		   }
		   
			// ItemAdd runs before ExpenseAdd; each changes its own collection on the request
			// (children for items, entries for expenses).
			ItemAdd(ClassParams,request);
			ExpenseAdd(ClassParams,request);
			
			// In update mode a transaction must keep at least one line of either kind. Example:
			// one existing item line and no expense lines, input item_behavior DELETE, so both
			// counts end at 0 and this exception is thrown.
			if (GetQbXmlMode()==1 && request.GetEntryCount()==0 && request.GetChildCount()==0) throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
		}

		/** This looks at the supplied sql string and extracts out any item line columns.  Then it constructs item lines
		 * and adds them to the request.
		 */
		void ItemAdd(IDocumentModel block,ServerProxy request) {
			// Holds the item line ids present before any change. It is filled only in update mode
			// and stays null otherwise, which is harmless because the deleteabsentlines pass that
			// reads it also runs only in update mode.
			string[] lineids=null;
			// Group lines already on the request, parsed into LineItemRecord objects, so
			// SyncLineItems can apply edits inside them and the loop after the main pass can write
			// their XML back.
			LineItemList groups=new LineItemList();
			// Number of input line positions to process; how it is derived depends on the mode
			// below.
			int cnt=0;
			//If this is an Update call, get all the lineids currently in the object we want to update
			if (GetQbXmlMode()==1) {
				// Snapshot taken before any add or remove so that deleteabsentlines later compares
				// against the lines that existed originally, not the ones left after this pass.
				lineids=new string[request.GetChildCount()];
				for (int i=0;i<request.GetChildCount();i++) {
					lineids[i]=request.GetChildKey(i);
					// A non-empty child comment, which is where the itemgroupid value is stored,
					// marks a group line; its XML is parsed into a record with index 0 and the
					// request's default signature as header.
					if(!StringUtil.IsEmpty(request.GetChildComment(i))){
						LineItemRecord groupLine=new LineItemRecord();
						groupLine.SetIndex(0);
						groupLine.SetHeader(request.GetDefaultSignature());
						groupLine.LoadXml(request.GetChildValue(i));
						groups.Add(groupLine);
					}
				}
				// In update mode the line count equals the number of item_behavior values, so
				// every update line must carry a behavior or it is never visited.
				cnt = block.GetCount("item_behavior");
			} else if (GetQbXmlMode()==0) {
				// In add mode the count is the largest value count over all item* columns.
				// Example: itemname with 3 values and itemquantity with 2 gives cnt 3.
				IPropertyMap mdc = block.GetPropertyMap();
				string[] colName = mdc.ListKEY("item*");
				for(int i=0;i<colName.Length;i++){
					if (mdc.CountKEY(colName[i]) > cnt){
						cnt = mdc.CountKEY(colName[i]);
					}
				}
				// Add mode discards any existing item children, so the request ends up holding
				// only the lines supplied in the input.
				request.ClearChildren();
			}
			//build a string of the lineids that we have sent in.
			string tmp="";
			// One pass per input position; index i addresses the same line across every per-line
			// column.
			for (int i=0;i<cnt;i++) {
				string lineid =block.GetValueAt("itemlineid",i);
				string itemname =block.GetValueAt("itemname",i);
				string itemid =block.GetValueAt("itemid",i);
				String description =block.GetValueAt("itemdescription",i);
				String quantity =block.GetValueAt("itemquantity",i);
				String unitofmeasure =block.GetValueAt("itemunitofmeasure",i);
				String cost =block.GetValueAt("itemcost",i);
				String amount =block.GetValueAt("itemamount",i);
				String customer =block.GetValueAt("itemcustomer",i);
				String customerid =block.GetValueAt("itemcustomerid",i);
				String classref =block.GetValueAt("itemclass",i);
				String classrefid =block.GetValueAt("itemclassid",i);
				String linktotxnid =block.GetValueAt("itemlinktotxnid",i);
				String linktotxnlineid =block.GetValueAt("itemlinktotxnlineid",i);
				String taxcode =block.GetValueAt("itemtaxcode",i);
				String taxcodeid =block.GetValueAt("itemtaxcodeid",i);
				String billablestatus =block.GetValueAt("itembillablestatus",i);
				String overrideaccount =block.GetValueAt("itemoverrideaccount",i);
				String overrideaccountid =block.GetValueAt("itemoverrideaccountid",i);
				String group =block.GetValueAt("itemgroup",i);
				String groupid =block.GetValueAt("itemgroupid",i);
				string curBehavior = block.GetValueAt("item_behavior",i);
				
				// Target child index. In add mode it stays i, because children were cleared and
				// each pass appends exactly one child, so the new child's index is always i.
				int ind=i;
				if(GetQbXmlMode()==1){
					// Update input without a behavior for this position is rejected before
					// anything on the request changes for this line.
					if(StringUtil.IsEmpty(curBehavior)){
						throw new QbxmlException("The item_behavior must be specified for Update items.");
					}
					// When the line names a group or a line id, SyncLineItems is tried first
					// against the parsed group records; if it returns true the line is finished
					// and the rest of this pass is skipped.
					if(!(StringUtil.IsEmpty(group) && StringUtil.IsEmpty(groupid) && StringUtil.IsEmpty(lineid))){
						if(SyncLineItems(groups,0,block,i)) continue;
					}
					// ADD gives the line the id "-1" and appends a fresh child; any itemlineid in
					// the input is ignored for ADD.
					if(curBehavior.ToUpper().Equals("ADD")){
						lineid = "-1";
						// Captured before AddChild, so it equals the index the new child gets.
						// Example: 3 existing children give ind 3.
						ind = request.GetChildCount();
						request.AddChild();
						//Add Line Item
					}else{
						if(!StringUtil.IsEmpty(lineid)){
							// Ids referenced by UPDATE or DELETE are collected into a
							// comma-terminated list that deleteabsentlines checks later, so
							// referenced lines are not removed as absent.
							tmp = tmp + lineid + ",";
							int z=0;
							// Linear search by child key; if the loop runs to the end without a
							// match, z equals the child count, which the next check treats as not
							// found.
							for(z=0;z<request.GetChildCount();z++){
								if (lineid.Equals(request.GetChildKey(z))){
									ind=z;
									break;
								}
							}
							if(z==request.GetChildCount()){
								throw new QbxmlException("The line item of lineid "+lineid+" can not be found.");
							}
						}else{
							throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
						}
					}
					//delete existing line item
					if(curBehavior.ToUpper().Equals("DELETE")){
						// DELETE removes the matched child and skips all field setting. Later
						// lookups search by key again, so shifted indices after the removal do not
						// matter.
						request.RemoveChild(ind);
						continue;
					}
					//keep the existing references of an updated line item
					if(curBehavior.ToUpper().Equals("UPDATE")){
						// For UPDATE, reference fields left null in the input are filled from the
						// existing child. This keeps the group-or-item decision below unchanged
						// when the caller sends only other fields. Empty strings are not replaced,
						// only null.
						if(group==null) group=request.GetChildExtra(ind);
						if(groupid==null) groupid=request.GetChildComment(ind);
						if(itemname==null) itemname=request.GetChildAlias(ind);
						if(itemid==null) itemid=request.GetChildLabel(ind);
					}
					// Writes the line id back onto the child; for ADD this stores "-1".
					request.SetChildKey(ind,lineid);
				}else if(GetQbXmlMode()==0){
					// Add mode appends one child per input position; see the index note above.
					request.AddChild();
				}
				
				// Picks the line kind in a fixed order: a group name or id wins over an item
				// reference, and a link is chosen only when neither a group nor an item is given.
				bool isGroup=false;
				bool isLink=false;
				if(!(StringUtil.IsEmpty(group) && StringUtil.IsEmpty(groupid))){
					isGroup=true;
				}else if(!(StringUtil.IsEmpty(itemname) && StringUtil.IsEmpty(itemid))){
					isGroup=false;
				}else if(!(StringUtil.IsEmpty(linktotxnid) && StringUtil.IsEmpty(linktotxnlineid))){
					isLink=true;
				}
				
				//now set the values on the request 
				if(!StringUtil.IsEmpty(quantity)) request.SetChildOwner(ind,quantity);
				// Quantity and unit of measure are set before the kind branch, so they apply to
				// group, link and item lines alike.
				if(HasRequestValue(unitofmeasure)) request.SetChildTitle(ind,unitofmeasure);
				// Link lines are handled only in add mode; in update mode a link-only line falls
				// through to the plain item branch.
				if(isLink && GetQbXmlMode()==0){
					// Exactly one of the two link ids present makes the flags differ and fails.
					// Example: itemlinktotxnid given but itemlinktotxnlineid empty raises this
					// error; both present or both absent pass.
					if(HasRequestValue(linktotxnid) != HasRequestValue(linktotxnlineid)){
						throw new FileReadException("QuickBooks Error","Both the ItemLinkToTxnId and ItemLinkToTxnLineId must be specified to link a line item to a Purchase Order");
					}
					// Link ids go through indexed configuration strings that use the child index,
					// for example ItemLineLinkToTxnId[2]=... for the third child.
					request.Translate("ItemLineLinkToTxnId["+ind+"]="+linktotxnid);
					request.Translate("ItemLineLinkToTxnLineId["+ind+"]="+linktotxnlineid);
					if(!StringUtil.IsEmpty(amount)) request.SetChildCode(ind,amount);
				}else if(isGroup){
					// Group lines carry only the group name and id; the item-level fields in the
					// input are ignored for them.
					if(!StringUtil.IsEmpty(group)) request.SetChildExtra(ind,group);
					if(!StringUtil.IsEmpty(groupid)) request.SetChildComment(ind,groupid);
				}else{
					// Plain item line: each value is copied only when present, so in update mode
					// any field not supplied keeps its existing value.
					if(!StringUtil.IsEmpty(itemname)) request.SetChildAlias(ind,itemname);
					if(!StringUtil.IsEmpty(itemid)) request.SetChildLabel(ind,itemid);
					if(HasRequestValue(description)) request.SetChildNote(ind,description);
					if(!StringUtil.IsEmpty(cost)) request.SetChildFlag(ind,cost);
					if(!StringUtil.IsEmpty(amount)) request.SetChildCode(ind,amount);
					if(HasRequestValue(customer)) request.SetChildHint(ind,customer);
					if(HasRequestValue(customerid)) request.SetChildGroup(ind,customerid);
					if(HasRequestValue(classref)) request.SetChildRegion(ind,classref);
					if(HasRequestValue(classrefid)) request.SetChildStatus(ind,classrefid);
					if(HasRequestValue(taxcode)) request.SetChildKind(ind,taxcode);
					if(HasRequestValue(taxcodeid)) request.SetChildCategory(ind,taxcodeid);
					// The billable status text is converted by
					// BillableStatusConverter.ParseBillableStatus before it is stored.
					if(!StringUtil.IsEmpty(billablestatus)) request.SetChildPriority(ind,BillableStatusConverter.ParseBillableStatus(billablestatus));
					if(HasRequestValue(overrideaccount)) request.SetChildDetail(ind,overrideaccount);
					if(HasRequestValue(overrideaccountid)) request.SetChildRemark(ind,overrideaccountid);
				}
				
				//recalculate the amount of an updated line item without a supplied amount
				if(GetQbXmlMode()==1 && curBehavior.ToUpper().Equals("UPDATE") && StringUtil.IsEmpty(amount)){
					// An UPDATE without an amount gets amount = cost × quantity from the child's
					// current values, which already include any new cost or quantity set above. It
					// is recomputed only when both parse as non-negative. Example: cost 2.5 and
					// quantity 4 store FormatAmount(10).
					double unitCost=ParseAmountOrNegative(request.GetChildFlag(ind));
					double qty=ParseAmountOrNegative(request.GetChildOwner(ind));
					if(unitCost >= 0d && qty >= 0d){
						request.SetChildCode(ind,FormatAmount(unitCost*qty));
					}
				}
			}
			// After the main pass in update mode, each parsed group record is written back as
			// child XML.
			if (GetQbXmlMode()==1) {
				for (int i=0;i<groups.Size();i++) {
					int count=request.GetChildCount();
					LineItemRecord groupLine=(LineItemRecord)groups.Get(i);
					string groupLineId=groupLine.GetGroupLineId();
					// A group record whose line id is "-1" is appended as a new child at the
					// current end, so count is read before AddChild.
					if(groupLineId.Equals("-1")){
						request.AddChild();
						request.SetChildValue(count,groupLine.GetGroupXml());
					}else{
						// An existing group's id is added to the referenced list so
						// deleteabsentlines keeps it; its XML replaces that of the child with the
						// same key.
						tmp = tmp + groupLineId + ",";
						for(int z=0;z<count;z++){
							if (groupLineId.Equals(request.GetChildKey(z))){
								request.SetChildValue(z,groupLine.GetGroupXml());
								break;
							}
						}
					}
				}
				// Opt-in removal: only when deleteabsentlines contains "itemreceiptlineitems"
				// (case-insensitive) are the original lines that no input referenced removed.
				string deleteabsentlines=block.GetValue("deleteabsentlines"); if (!StringUtil.IsEmpty(deleteabsentlines)) {
					String lowerCase = block.GetValue("deleteabsentlines").ToLower();
					if(lowerCase.Contains("itemreceiptlineitems")){
						for (int i=0;i<lineids.Length;i++) {
							string lineId=lineids[i];
							// Membership is tested with a substring search against the
							// comma-terminated list built above.
							if (tmp.IndexOf(lineId)==-1) {
								int z=0;
								for(z=0;z<request.GetChildCount();z++){
									if (lineId.Equals(request.GetChildKey(z))){
										request.RemoveChild(z);
										break;
									}
								}
							}
						}
					}
				}
				
				// If input lines were processed but no item children remain,
				// ClearItemLinesFlag=True is set. The check in ApplyHeaderFields still throws if
				// no expense lines remain either.
				if(cnt > 0 && request.GetChildCount() == 0){
					request.Translate("ClearItemLinesFlag=True");
				}
				
			}		

		}
		
		/** This looks at the supplied sql string and extracts out any expense line item columns.  Then it constructs expense line items
		 * and adds them to the request.
		 */
		void ExpenseAdd(IDocumentModel block,ServerProxy request) {
			// Expense counterpart of the item pass, working on request entries; there is no group
			// or link handling and no UPDATE fallback for missing fields.
			string[] lineids=null;
			int cnt=0;
			//If this is an Update call, get all the lineids currently in the object we want to update
			if (GetQbXmlMode()==1) {
				// Snapshot of the existing expense line ids, taken from entry titles, before any
				// entry is added or removed.
				lineids=new string[request.GetEntryCount()];
				for (int i=0;i<request.GetEntryCount();i++) {
					lineids[i]=request.GetEntryTitle(i);
				}
				// In update mode the line count equals the number of expensebehavior values.
				cnt = block.GetCount("expensebehavior");
			} else if (GetQbXmlMode()==0) {
				// In add mode the count is the largest value count among all expense* columns, as
				// for item lines.
				IPropertyMap mdc = block.GetPropertyMap();
				string[] colName = mdc.ListKEY("expense*");
				for(int i=0;i<colName.Length;i++){
					if (mdc.CountKEY(colName[i]) > cnt){
						cnt = mdc.CountKEY(colName[i]);
					}
				}
				// Add mode discards existing expense entries before rebuilding them.
				request.ClearEntries();
			}
			//build a string of the lineids that we have sent in.
			string tmp="";
			for (int i=0;i<cnt;i++) {
				string account =block.GetValueAt("expenseaccount",i);
				string accountid =block.GetValueAt("expenseaccountid",i);
				String memo =block.GetValueAt("expensememo",i);
				String amount =block.GetValueAt("expenseamount",i);
				String billablestatus =block.GetValueAt("expensebillablestatus",i);
				String customer =block.GetValueAt("expensecustomer",i);
				String customerid =block.GetValueAt("expensecustomerid",i);
				String classref =block.GetValueAt("expenseclass",i);
				String classrefid =block.GetValueAt("expenseclassid",i);
				String taxcode =block.GetValueAt("expensetaxcode",i);
				String taxcodeid =block.GetValueAt("expensetaxcodeid",i);
				string lineid =block.GetValueAt("expenselineid",i);
				string curBehavior = block.GetValueAt("expensebehavior",i);
				
				// In add mode ind stays i, since entries were cleared and each pass appends
				// exactly one.
				int ind=i;
				if(GetQbXmlMode()==1){
					// A missing behavior rejects update input before this line changes the
					// request.
					if(StringUtil.IsEmpty(curBehavior)){
						throw new QbxmlException("The expensebehavior must be specified for Update items.");
					}
					// ADD gives the line id "-1" and appends an entry; ind is read first so it
					// points at the new entry.
					if(curBehavior.ToUpper().Equals("ADD")){
						lineid = "-1";
						ind = request.GetEntryCount();
						request.AddEntry();
						//Add Line Item
					}else{
						if(!StringUtil.IsEmpty(lineid)){
							// Referenced ids are collected for deleteabsentlines, comma-terminated
							// like the item list.
							tmp = tmp + lineid + ",";
							int z=0;
							for(z=0;z<request.GetEntryCount();z++){
								if (lineid.Equals(request.GetEntryTitle(z))){
									ind=z;
									break;
								}
							}
							// z reaching the entry count means no entry title matched the given
							// line id.
							if(z==request.GetEntryCount()){
								throw new QbxmlException("The expense item of lineid "+lineid+" can not be found.");
							}
						}else{
							throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
						}
					}
					//delete existing line item
					if(curBehavior.ToUpper().Equals("DELETE")){
						// DELETE removes the entry and sets no fields.
						request.RemoveEntry(ind);
						continue;
					}
					// The entry title holds the line id; ADD stores "-1" here.
					request.SetEntryTitle(ind,lineid);
				}else if(GetQbXmlMode()==0){
					request.AddEntry();
				}				
				
				
				//now set the values on the request 
				if(!StringUtil.IsEmpty(account)) request.SetEntryValue(ind,account);
				// Each expense field is copied only when present, so an update keeps existing
				// values for the fields left out.
				if(!StringUtil.IsEmpty(accountid)) request.SetEntryKey(ind,accountid);
				if(HasRequestValue(memo)) request.SetEntryFlag(ind,memo);
				if(!StringUtil.IsEmpty(amount)) request.SetEntryAlias(ind,amount);
				// Billable status text is converted the same way as for item lines.
				if(!StringUtil.IsEmpty(billablestatus)) request.SetEntryIndex(ind,BillableStatusConverter.ParseBillableStatus(billablestatus));
				if(HasRequestValue(customer)) request.SetEntryTag(ind,customer);
				if(HasRequestValue(customerid)) request.SetEntryNote(ind,customerid);
				if(HasRequestValue(classref)) request.SetEntryOwner(ind,classref);
				if(HasRequestValue(classrefid)) request.SetEntryLabel(ind,classrefid);
				if(HasRequestValue(taxcode)) request.SetEntryHint(ind,taxcode);
				if(HasRequestValue(taxcodeid)) request.SetEntryCode(ind,taxcodeid);

			}
			// Expense lines are removed as absent only when deleteabsentlines contains
			// "itemreceiptexpenseitems", matched case-insensitively.
			if (GetQbXmlMode()==1) {
				string deleteabsentlines=block.GetValue("deleteabsentlines"); if (!StringUtil.IsEmpty(deleteabsentlines)) {
					String lowerCase = block.GetValue("deleteabsentlines").ToLower();
					if(lowerCase.Contains("itemreceiptexpenseitems")){
						for (int i=0;i<lineids.Length;i++) {
							string lineId=lineids[i];
							if (tmp.IndexOf(lineId)==-1) {
								int z=0;
								for(z=0;z<request.GetEntryCount();z++){
									if (lineId.Equals(request.GetEntryTitle(z))){
										request.RemoveEntry(z);
										break;
									}
								}
							}
						}
					}
				}
				
				// If expense input was processed and no entries remain, ClearExpenseLinesFlag=True
				// is set.
				if(cnt > 0 && request.GetEntryCount() == 0){
					request.Translate("ClearExpenseLinesFlag=True");
				}
				
			}		

		}

		/** This looks at the supplied sql string and extracts out any customfield_values out of it and adds them to the request*/
		protected internal void ApplyCustomFields(IDocumentModel block,ServerProxy opWV) {
			// The number of customfield_name values bounds the loop; positions whose name is empty
			// are skipped.
			int maxCount=block.GetCount("customfield_name");
			bool hasValue=false;
			
			// The returned elements are always limited to TxnID, EditSequence and DataExtRet, even
			// when no custom fields are supplied.
			opWV.Translate("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if(maxCount > 0){
				// Apply is called with the default flag once before merging when any names exist,
				// and again after merging only if at least one pair was merged.
				opWV.Apply(opWV.GetDefaultFlag());
			}
			for (int i=0;i<maxCount;i++) {
				string dep=block.GetValueAt("customfield_name",i);
				if(!StringUtil.IsEmpty(dep)){
					string cfiv = block.GetValueAt("customfield_value",i);
					// A named field with no value is merged as an empty string rather than
					// skipped.
					cfiv = cfiv!=null?cfiv:"";
					
					opWV.Merge(dep,cfiv);
					hasValue = true;
				}
			}
			
			if(hasValue){
				opWV.Apply(opWV.GetDefaultFlag());
			}
			// Item-receipt-specific custom fields are added last, after the generic name/value
			// pairs.
			AddItemReceiptCustomFields(block,opWV);
		}

		/// <summary> Convert the output of the action to a string. </summary>
		protected internal void ProcessResponse(IDocumentModel block,ServerProxy response) {
			// An empty field set means no filtering: ConvertResponseToBaseOutput writes every
			// header column when the set's count is 0.
			ProcessResponseFiltered(block,response,new FieldSet<string>());
		}
		
		/*** Convert the output of the action to a string ****/
		protected internal void ProcessResponseFiltered(IDocumentModel block,ServerProxy response, FieldSet<string> colHashtable) {
			// Uses an empty row prefix for every rows@next marker written.
			WriteResponse(block,response,"",colHashtable);
		}

		/*** Convert the output of the action to a string ****/
		protected internal void WriteResponse(IDocumentModel block,ServerProxy response, String prefix, FieldSet<string> debugHash) {
			// The response is logged before any output is written.
			LogResponse(block, response);
		
			// An outputitem of lineitem, expenseitem or linkedtxn switches to one row per line,
			// each repeating the header columns, and returns early; otherwise the four converters
			// all run and a single row is committed.
			string output=block.GetValue("outputitem");
			if(!StringUtil.IsEmpty(output) && output.Equals("lineitem")){
				ConvertResponseToItemLineOutput(block, response,true,prefix,debugHash);
				return;
			}
			if(!StringUtil.IsEmpty(output) && output.Equals("expenseitem")){
				ConvertResponseToExpenseLineOutput(block, response,true,prefix,debugHash);
				return;
			}
			if(!StringUtil.IsEmpty(output) && output.Equals("linkedtxn")){
				ConvertResponseToLinkedTxnOutput(block, response,true,prefix,debugHash);
				return;
			}
			// Header columns are written first, then linked transactions, expense lines and item
			// lines, with doNext false so none of them commits rows.
			ConvertResponseToBaseOutput(block,response,debugHash);
			ConvertResponseToLinkedTxnOutput(block, response,false,prefix,debugHash);
			ConvertResponseToExpenseLineOutput(block, response,false,prefix,debugHash);
			ConvertResponseToItemLineOutput(block, response,false,prefix,debugHash);
			// Sets rows@next to the prefix and calls NextRow to commit the accumulated values as
			// one row.
			block.SetValue("rows@next",prefix);
			block.NextRow();
		
		}
		
		/*** Convert response to base output ***/
		void ConvertResponseToBaseOutput(IDocumentModel block,ServerProxy response, FieldSet<string> colHashtable) {
			// A filter count of 0 selects every column; otherwise a column is written only when
			// its QuickBooks element name is in the set.
			int colHashtableCount = colHashtable.GetCount();
			if(colHashtableCount == 0 || colHashtable.Contains("VendorRef")){
				block.SetValue("vendorid",response.GetDefaultCategory());
				block.SetValue("vendorname",response.GetDefaultGroup());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("APAccountRef")){
				block.SetValue("accountspayableid",response.GetPath());
				block.SetValue("accountspayable",response.GetMode());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("TxnID")){
				block.SetValue("id",response.GetDefaultFlag());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("RefNumber")){
				block.SetValue("referencenumber",response.GetDefaultStatus());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("EditSequence")){
				block.SetValue("editsequence",response.Translate("EditSequence"));
			}
			if(colHashtableCount == 0 || colHashtable.Contains("IsTaxIncluded")){
				block.SetValue("istaxincluded",response.Translate("IsTaxIncluded"));
			}
			if(colHashtableCount == 0 || colHashtable.Contains("TxnNumber")){
				block.SetValue("txnnumber",response.Translate("TransactionNumber"));
			}
			if(colHashtableCount == 0 || colHashtable.Contains("TotalAmount")){
				block.SetValue("amount",response.GetName());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("Memo")){
				block.SetValue("memo",response.GetDefaultTitle());
			}
			if(colHashtableCount == 0 || colHashtable.Contains("ExchangeRate")){
				block.SetValue("exchangerate",response.Translate("ExchangeRate"));
			}
			
			// includelinkedtxns is written on every call regardless of the filter, as the text
			// form of response.IsEnabled().
			block.SetValue("includelinkedtxns",response.IsEnabled()+"");

			// Date, created time and modified time are written only when non-empty, so an empty
			// response value does not replace what the row already holds.
			if((colHashtableCount == 0 || colHashtable.Contains("TxnDate")) && !StringUtil.IsEmpty(response.GetDefaultKind())){
				block.SetValue("date",response.GetDefaultKind());
			}
			if((colHashtableCount == 0 || colHashtable.Contains("TimeCreated")) && !StringUtil.IsEmpty(response.Translate("TimeCreated"))){
				block.SetValue("timecreated",response.Translate("TimeCreated"));
			}
			if((colHashtableCount == 0 || colHashtable.Contains("TimeModified")) && !StringUtil.IsEmpty(response.Translate("TimeModified"))){
				block.SetValue("timemodified",response.Translate("TimeModified"));
			}
			if(colHashtableCount == 0 || colHashtable.Contains("LinkedTxn")){
				// Writes the linked transaction count, the same record count the
				// linked-transaction converter loops over.
				int linkCnt = response.GetRecordCount();
				block.SetValue("transactioncount",linkCnt+"");
			}
			
			// Custom fields are read from the same response text that LogResponse writes to the
			// log.
			AddCustomFieldsFromXml(block,response.GetDefaultHost());
		}
		
		/*** Convert linked txn ***/
		void ConvertResponseToLinkedTxnOutput(IDocumentModel block,ServerProxy response, bool doNext, String prefix, FieldSet<string> colHashtable) {
			// One pass per linked record; the date is written only when present. With doNext each
			// record becomes its own row, with the header columns written again first.
			for (int i=0;i<response.GetRecordCount();i++) {
				block.SetValue("transactionid#",response.GetRecordLabel(i));
				if(!StringUtil.IsEmpty(response.GetRecordPath(i))){
					block.SetValue("transactiondate#",response.GetRecordPath(i));
				}
				block.SetValue("transactionlinktype#",response.GetRecordMode(i));
				block.SetValue("transactionreferencenumber#",response.GetRecordOwner(i));
				block.SetValue("transactiontype#",response.GetRecordTitle(i));
				block.SetValue("transactionamount#",response.GetRecordName(i));
				if (doNext){
					ConvertResponseToBaseOutput(block,response,colHashtable);
					block.SetValue("rows@next",prefix);
					block.NextRow();
				}
			}
		}
		/*** Convert expense lines ***/
		void ConvertResponseToExpenseLineOutput(IDocumentModel block,ServerProxy response, bool doNext, String prefix, FieldSet<string> colHashtable) {
			// The expense line count is always written, even when it is 0 and the loop does not
			// run.
			int expenseCount = response.GetEntryCount();
			block.SetValue("expenseitemcount",expenseCount+"");
			for (int i=0;i<expenseCount;i++) {
				
				block.SetValue("expensememo#",response.GetEntryFlag(i));
				block.SetValue("expenseaccount#",response.GetEntryValue(i));
				block.SetValue("expenseaccountid#",response.GetEntryKey(i));
				block.SetValue("expenseamount#",response.GetEntryAlias(i));
				block.SetValue("expensebillablestatus#",BillableStatusConverter.FormatBillableStatus(response.GetEntryIndex(i)));
				block.SetValue("expensecustomer#",response.GetEntryTag(i));
				block.SetValue("expensecustomerid#",response.GetEntryNote(i));
				block.SetValue("expenseclass#",response.GetEntryOwner(i));
				block.SetValue("expenseclassid#",response.GetEntryLabel(i));
				block.SetValue("expensetaxcode#",response.GetEntryHint(i));
				block.SetValue("expensetaxcodeid#",response.GetEntryCode(i));
				block.SetValue("expenselineid#",response.GetEntryTitle(i));
				
				// Each expense line's custom fields come from its indexed ExpenseLineAggregate[i]
				// value.
				block.SetValue("expensecustomfield#",GetCustomFieldXml(block,response.Translate("ExpenseLineAggregate["+i+"]")));
				if (doNext){
					ConvertResponseToBaseOutput(block,response,colHashtable);
					block.SetValue("rows@next",prefix);
					block.NextRow();
				}
			}
		}
		
		/*** convert output of item callback ***/
		void ConvertResponseToItemLineOutput(IDocumentModel block,ServerProxy response, bool doNext, String prefix, FieldSet<string> colHashtable) {
			// The item line count is always written before the per-line values.
			int count = response.GetChildCount();
			block.SetValue("itemcount",count+"");
			for(int i=0;i<count;i++){
				block.SetValue("itemname#",response.GetChildAlias(i));
				block.SetValue("itemid#",response.GetChildLabel(i));
				block.SetValue("itemlineid#",response.GetChildKey(i));
				block.SetValue("itemgroup#",response.GetChildExtra(i));
				block.SetValue("itemgroupid#",response.GetChildComment(i));
				block.SetValue("itemdescription#",response.GetChildNote(i));
				block.SetValue("itemquantity#",response.GetChildOwner(i));
				block.SetValue("itemtaxcode#",response.GetChildKind(i));
				block.SetValue("itemtaxcodeid#",response.GetChildCategory(i));
				block.SetValue("itemunitofmeasure#",response.GetChildTitle(i));
				block.SetValue("itemlotnumber#",response.Translate("ItemLineLotNumber["+i+"]"));
				block.SetValue("itemoverrideaccount#",response.GetChildDetail(i));
				block.SetValue("itemoverrideaccountid#",response.GetChildRemark(i));
				block.SetValue("itemcost#",response.GetChildFlag(i));
				block.SetValue("itemcustomer#",response.GetChildHint(i));
				block.SetValue("itemcustomerid#",response.GetChildGroup(i));
				block.SetValue("itemclass#",response.GetChildRegion(i));
				block.SetValue("itemclassid#",response.GetChildStatus(i));
				block.SetValue("itemlinktotxnid#",response.Translate("ItemLineLinkToTxnId["+i+"]"));
				block.SetValue("itemlinktotxnlineid#",response.Translate("ItemLineLinkToTxnLineId["+i+"]"));
				block.SetValue("itembillablestatus#",BillableStatusConverter.FormatBillableStatus(response.GetChildPriority(i)));
				// A non-empty group name marks a group line. Its XML is parsed, a first row holds
				// the group total, and then each member line gets its own row.
				string tmpItemID= response.GetChildExtra(i);
				if(!StringUtil.IsEmpty(tmpItemID)){
					//This is a group
					LineItemRecord grpLineHandler = new LineItemRecord();
					grpLineHandler.SetIndex(0);
					grpLineHandler.SetHeader(response.GetDefaultSignature());
					grpLineHandler.LoadXml(response.GetChildValue(i));
					// The group row's amount is the parsed group total, not the child's own amount
					// value.
					block.SetValue("itemamount#",grpLineHandler.GetTotalAmount());				
					if (doNext){
						ConvertResponseToBaseOutput(block,response,colHashtable);
						block.SetValue("rows@next",prefix);
						block.NextRow();
					}
					// Member rows overwrite the item columns one by one. The group name and id
					// come from the parsed record, so every member row carries its group.
					for (int j=0;j<grpLineHandler.GetLineCount();j++) {
						//grouped line
						block.SetValue("itemamount#",grpLineHandler.GetItemLabel(j));
						block.SetValue("itemname#",grpLineHandler.GetItemName(j));
						block.SetValue("itemid#",grpLineHandler.GetItemId(j));
						block.SetValue("itemlineid#",grpLineHandler.GetLineId(j));
						block.SetValue("itemgroup#",grpLineHandler.GetGroupName());
						block.SetValue("itemgroupid#",grpLineHandler.GetGroupId());
						block.SetValue("itemdescription#",grpLineHandler.GetItemHint(j));
						block.SetValue("itemquantity#",grpLineHandler.GetItemMarker(j));
						block.SetValue("itemtaxcode#",grpLineHandler.GetItemGroup(j));
						block.SetValue("itemtaxcodeid#",grpLineHandler.GetItemAlias(j));
						block.SetValue("itemunitofmeasure#",grpLineHandler.GetItemRank(j));
						block.SetValue("itemoverrideaccount#",grpLineHandler.GetItemColor(j));
						block.SetValue("itemoverrideaccountid#",grpLineHandler.GetItemStatus(j));
						block.SetValue("itemcost#",grpLineHandler.GetItemCaption(j));
						block.SetValue("itemcustomer#",grpLineHandler.GetItemFormat(j));
						block.SetValue("itemcustomerid#",grpLineHandler.GetItemTag(j));
						block.SetValue("itemclass#",grpLineHandler.GetItemUnit(j));
						block.SetValue("itemclassid#",grpLineHandler.GetItemKind(j));
						block.SetValue("itembillablestatus#",BillableStatusConverter.FormatBillableStatus(grpLineHandler.GetItemSize(j)));
						block.SetValue("itemcustomfields#",GetCustomFieldXml(block,grpLineHandler.GetLineXml(j)));
						if (doNext){
							ConvertResponseToBaseOutput(block,response,colHashtable);
							block.SetValue("rows@next",prefix);
							block.NextRow();
						}
					}
				}else{
					//this is not a group line
					block.SetValue("itemcustomfields#",GetCustomFieldXml(block,response.GetChildValue(i)));
					block.SetValue("itemamount#",response.GetChildCode(i));
					if (doNext){
						ConvertResponseToBaseOutput(block,response,colHashtable);
						block.SetValue("rows@next",prefix);
						block.NextRow();
					}
				}
				
			}
			
		}
		
		/*** Add request to log file ****/
		protected internal void LogRequest(IDocumentModel block,ServerProxy response) {
			// Logging happens only when the input gives a logfile value; the label is Update for
			// mode 1, Add for mode 0 and the class name for any other mode.
			String logFile = block.GetValue("logfile");
			if(!StringUtil.IsEmpty(logFile)){
				String logMessage = "";
				if(GetQbXmlMode() == 1){
					logMessage = logMessage + "Update request:\r\n" + response.GetDefaultUrl() + "\r\n";
				}else if(GetQbXmlMode() == 0){
					logMessage = logMessage + "Add request:\r\n" + response.GetDefaultUrl() + "\r\n";
				}else{
					logMessage = logMessage + StringUtil.GetClassName(this) + " request sent\r\n";
				}
				// Written at level 3 with a leading line break, to the logger obtained for that
				// file name.
				Logger.GetLogger(logFile).Log(3,"\r\n"+logMessage);
			}
		}
		
		/*** Add response to log file ***/
		protected internal void LogResponse(IDocumentModel block,ServerProxy response) {
			String logFile = block.GetValue("logfile");
			if(!StringUtil.IsEmpty(logFile)){
				// Logs the raw response text, the same text from which ConvertResponseToBaseOutput
				// reads custom fields.
				Logger.GetLogger(logFile).Log(3,"\r\nResponse:\r\n"+response.GetDefaultHost());
			}
		}
		
		/// <summary> Constructs a new ItemReceiptMapper </summary>
		public ItemReceiptMapper(){}
	}
}
