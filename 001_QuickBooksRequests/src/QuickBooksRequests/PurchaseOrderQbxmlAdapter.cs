/*
 * Turns a request model into a purchase order request and turns the returned order back into
 * output rows. BuildInputSchema and OutputSchema list the input and output names the adapter
 * understands. Several input entries appear only when GetQbXmlMode() returns 1, the mode
 * LogRequest logs as an update; mode 0 is logged as an add. ApplyHeaderFields, ApplyShipToAddress,
 * ApplyLineItems and ApplyCustomFields each copy one part of the model onto the same SessionBridge
 * order. BuildRequest goes through BuildResponse, which writes header fields, line items and
 * linked transactions back into the model and commits rows. Several methods wrap any exception in
 * a QbxmlException.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Data.CData.QuickBooks;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms.Design;
namespace QuickBooksRequests {
	/// <summary>
	/// Derives from QbRequestWriter, whose static address and custom field spec builders are
	/// concatenated into both schemas below.
	/// </summary>
	internal class PurchaseOrderQbxmlAdapter:QbRequestWriter {
		
		/// <summary>
		/// Static and built once, so unlike the input schema it has no mode-dependent entries.
		/// Names ending in # repeat once per line item, matching the #-suffixed keys that
		/// WriteLineItems sets. The vendor and shipping address tags and the item custom field,
		/// linked transaction and custom field specs are spliced in from QbRequestWriter.
		/// </summary>
		public static string OutputSchema="<output name=referencenumber            desc='Purchase Order number.'/>"+"<output name=id                       desc='Transaction ID.'/>"+"<output name=date                     desc='Transaction date.'/>"+"<output name=duedate                  desc='Date when payment is due.'/>"+
		"<output name=shipmethod                  desc='Shipping method.'/>"+
		"<output name=shipmethodid                desc='Shipping method.'/>"+
		"<output name=shiptoentityname         desc='Reference to entity to whom shipment is to be made.'/>"+
		"<output name=shiptoentityid           desc='Reference to entity to whom shipment is to be made.'/>"+"<output name=includelinkedtxns        desc='If you set IncludeLinkedTxns to true, then the returned object will include a list of all the transactions linked to the queried object.' />"+
		"<output name=expecteddate             desc='Date when the shipment is expected.'/>"+
		"<output name=memo                     desc='Memo regarding this transaction.'/>"+
		"<output name=fob                      desc='Freight on board.'/>"+
		"<output name=istobeemailed            desc='Indicates whether the transaction is to be emailed.'/>"+
		"<output name=istaxincluded            desc='Indicates whether the dollar amounts in the line items include tax or not.'/>"+
		"<output name=salestaxcodename         desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
		"<output name=salestaxcodeid           desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
		"<output name=currencyname             desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/>"+
		"<output name=currencyid               desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/>"+"<output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/>"+
		"<output name=other1                   desc='Pre-defined QuickBooks Custom Field.'/>"+
		"<output name=other2                   desc='Pre-defined QuickBooks Custom Field.'/>"+
		"<output name=terms                    desc='Payment terms.'/>"+
		"<output name=termsid                  desc='Payment terms.'/>"+
		"<output name=totalamount              desc='Total amount for this Purchase Order.'/>"+
		"<output name=message                  desc='Message to the vendor.'/>"+
		"<output name=class                    desc='A reference to the class of transaction.'/>"+
		"<output name=classid                  desc='A reference to the class of transaction.'/>"+
		"<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed.'/>"+
		"<output name=isfullyreceived          desc='Indicates whether all of the items in the purchase order have been received.'/>"+
		"<output name=ismanuallyclosed         desc='Whether the purchase order is manually closed.' />"+
		"<output name=vendorname               desc='Vendor name this Purchase Order is issued to.'/>"+
		"<output name=vendorid                 desc='Id of the vendor this Purchase Order is issued to.'/>"+
		"<output name=vendormessage            desc='Message to appear to vendor.'/>"+QbRequestWriter.BuildAddressOutputTags("vendor", "PurchaseOrder", "vendor ")+QbRequestWriter.BuildAddressOutputTags("shipping", "PurchaseOrder", "shipping ")+
		"<output name=itemcount               desc='The count of line items.'/>"+
		"<output name=itemid#                 desc='Item ID.'/>"+
		"<output name=itemname#               desc='Item name.'/>"+
		"<output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/>"+
		"<output name=itemgroup#              desc='Item group name.'/>"+
		"<output name=itemgroupid#            desc='Item group id.'/>"+
		"<output name=itemdescription#        desc='Item description.'/>"+
		"<output name=itemquantity#           desc='Item quantity.'/>"+
		"<output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/>"+
		"<output name=itemclass#              desc='Reference to the class of the item.'/>"+
		"<output name=itemclassid#            desc='Reference to the class of the item.'/>"+
		"<output name=itemoverrideaccount#    desc='An account which will override the default account for the line item.'/>"+
		"<output name=itemoverrideaccountid#  desc='An account which will override the default account for the line item.'/>"+
		"<output name=itempartnumber#         desc='The part number used by the manufacturer of the item.'/>"+
		"<output name=itemreceivedquantity#   desc='The quantity that has been received against this purchase order.'/>"+
		"<output name=itemrate#               desc='Item rate.'/>"+
		"<output name=itemamount#             desc='Total amount for this item.'/>"+
		"<output name=itemservicedate#        desc='Item date of service.'/>"+
		"<output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
		"<output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
		"<output name=itemmanuallyclosed#     desc='Manually Closed.'/>"+
		"<output name=itemcustomer#           desc='The name of the customer who ordered the item.'/>"+
		"<output name=itemcustomerid#         desc='The id of the customer who ordered the item.'/>"+QbRequestWriter.ItemCustomFieldsOutputSpec+
		"<output name=txnnumber               desc='The transaction number.'/>"+
		"<output name=template                desc='Template used by this transaction.'/>"+
		"<output name=templateid              desc='Template used by this transaction.'/>"+
		"<output name=editsequence            desc='An identifier for this copy of the object, used for versioning.'/>"+
		"<output name=timecreated             desc='The time the Purchase Order was created.'/>"+
		"<output name=timemodified            desc='The time the Purchase Order was modified.'/>"+QbRequestWriter.LinkedTransactionOutputSpec+QbRequestWriter.CustomFieldOutputSpec;
		/// <summary>
		/// Built on every call rather than stored, because four entries depend on GetQbXmlMode():
		/// ismanuallyclosed, itemmanuallyclosed#, itemlineid# and item_behavior# are listed only in
		/// mode 1. That is the update mode, where ApplyLineItems requires an item_behavior value
		/// for every row. The method is virtual, so a subclass can change the advertised inputs.
		/// </summary>
		protected internal virtual string BuildInputSchema() {
			// Only terms and customFieldMode declare defaults in this schema, 'Net 30' and 'XML'
			// respectively; every other input has no default here.
			return "<input name=date                 desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
			"<input name=duedate                   desc='Date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
			"<input name=expecteddate              desc='Date when the shipment is expected (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
			"<input name=shipmethod                desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>"+
			"<input name=shipmethodid              desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>"+
			"<input name=shiptoentityname          desc='Reference to entity to whom shipment is to be made.'/>"+
			"<input name=shiptoentityid            desc='Reference to entity to whom shipment is to be made.'/>"+"<input name=includelinkedtxns         desc='If you set IncludeLinkedTxns to true, then the returned object will include a list of all the transactions linked to the queried object.' />"+
			"<input name=istobeprinted             desc='Boolean indicating whether or not the transaction is to be printed.' />"+
((GetQbXmlMode()==1)?"<input name=ismanuallyclosed            desc='Whether the purchase order is manually closed.' />":
                "")+
			"<input name=vendorname                desc='Vendor name this Purchase Order is to be issued to. Vendor must exist in QuickBooks (in Vendor list). Either vendorname or vendorid must be specified.'/>"+
			"<input name=vendorid                  desc='Vendor id this Purchase Order is to be issued to. Vendor must exist in QuickBooks (in Vendor list). Either vendorname or vendorid must be specified.'/>"+
			"<input name=vendormessage             desc='Message to appear to vendor.'/>"+QbRequestWriter.BuildAddressInputTags("vendor", "PurchaseOrder", "vendor ")+QbRequestWriter.BuildAddressInputTags("shipping", "PurchaseOrder", "shipping ")+
			"<input name=memo                      desc='Memo regarding this Purchase Order.'/>"+
			"<input name=fob                       desc='Freight on board.'/>"+
			"<input name=istobeemailed             desc='Indicates whether the transaction is to be emailed.'/>"+
			"<input name=istaxincluded             desc='Indicates whether the dollar amounts in the line items include tax or not.'/>"+
			"<input name=salestaxcodename          desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
			"<input name=salestaxcodeid            desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
			"<input name=currencyname              desc='Name of the currency code used for this purchaseorder. Requires QBXML Version 8.0 or higher.'/>"+
			"<input name=currencyid                desc='Id of the currency code used for this purchaseorder. Requires QBXML Version 8.0 or higher.'/>"+"<input name=exchangerate              desc='Indicates the exchange rate for the transaction.'/>"+
			"<input name=other1                    desc='Pre-defined QuickBooks Custom Field. Requires QBXML Version 6.0 or higher.'/>"+
			"<input name=other2                    desc='Pre-defined QuickBooks Custom Field. Requires QBXML Version 6.0 or higher.'/>"+
			"<input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).' default='Net 30'/>"+
			"<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).' />"+
			"<input name=message                   desc='Message to the vendor to appear in the Purchase Order.'/>"+
			"<input name=class                     desc='A reference to the class of transaction.'/>"+
			"<input name=classid                   desc='A reference to the class of transaction.'/>"+
			"<input name=template                  desc='Template used by this transaction.'/>"+
			"<input name=templateid                desc='Template used by this transaction.'/>"+
			"<input name=itemname#                 desc='The name of the item. The item must exist in QuickBooks (in Item list).'/>"+
			"<input name=itemid#                   desc='The id of the item. The item must exist in QuickBooks (in Item list).'/>"+
			"<input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of.'/>"+
			"<input name=itemgroupid#              desc='Item group id. Reference to a group of line items this item is part of.'/>"+
			"<input name=itemdescription#          desc='Item description.'/>"+
			"<input name=itemrate#                 desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
			"<input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
			"<input name=itemquantity#             desc='The quanity of items or item groups.'/>"+
			"<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>"+
			"<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>"+
((GetQbXmlMode()==1)?"<input name=itemmanuallyclosed#      desc='Manually Closed.' />":
                "")+
			"<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QuickBooks 2008 or higher.'/>"+
			"<input name=itemclass#                desc='Reference to the class of the item.'/>"+
			"<input name=itemclassid#              desc='Reference to the class of the item.'/>"+
			"<input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/>"+
			"<input name=itemoverrideaccountid#    desc='An account which will override the default account for the line item.'/>"+
			"<input name=itempartnumber#          desc='The part number used by the manufacturer of the item.'/>"+
			"<input name=itemservicedate#          desc='Item date of service (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
((GetQbXmlMode()==1)?"<input name=itemlineid#        desc='The line id of the item. This lineId used to update this item.' />":
                "")+
((GetQbXmlMode()==1)?"<input name=item_behavior#      desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":
                "")+
			"<input name=itemcustomer#             desc='The name of the customer who ordered the item. This customer must exist in QuickBooks.'/>"+
			"<input name=itemcustomerid#           desc='The id of the customer who ordered the item. This customer must exist in QuickBooks.'/>"+
			"<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";
		}
		protected internal string FormatShipToAddress(IDocumentModel model, string name, string address) {
			try {
				AddressBuilder builder=new AddressBuilder();
				builder.Parse(address);
				if(!builder.GetLine1().ToLower().Equals(name)) {
					if(builder.GetLine4().Equals(""))builder.SetLine4(builder.GetLine3());
					else
						builder.SetLine4(", "+builder.GetLine3());
					builder.SetLine3(builder.GetLine2());builder.SetLine2(builder.GetLine1());
					// Format() re-serializes the shifted lines, and that string becomes the base
					// address passed to ComposeAddress below.
					builder.SetLine1(name);address=builder.Format();
				}
				// The same builder is reused: it parses the composed shipping address again, so
				// the returned text comes out in the builder's own format.
				builder.Parse(ComposeAddress(model,"shipping",address));
				return builder.Format();
			} catch(Exception ex) {
				// Any exception from parsing, shifting or composing surfaces as a QbxmlException
				// wrapping the original.
				throw new QbxmlException(ex);
			}
		}
		/// <summary>
		/// Chooses the ship-to address and stores it with order.SetStyle. With no shiptoname key
		/// and an empty shiptoentityname, an add uses the company's own name and address, and any
		/// other action re-composes the order's current style with the shipping fields. A set
		/// shiptoentityname clears the style. A non-empty shiptoname is looked up with query types
		/// 12, 1, 2 and 101 in turn, and the first type that returns a result supplies the address.
		/// An empty shiptoname leaves the style unchanged.
		/// </summary>
		protected internal void ApplyShipToAddress(IDocumentModel model,SessionBridge order,string action) {
			QueryRequest query=new QueryRequest();
			// Every helper object created in this method, including this query, gets
			// EnforceMaxLength=False before it is used.
			query.ResolveEntry("EnforceMaxLength=False");
			string sessionKey=model.GetValue("");
			query.SetSessionKey(sessionKey);
			try {
				// Null and empty mean different things here. Null means the shiptoname key was not
				// supplied. An empty string skips the address step entirely, because the else-if
				// below requires a non-empty value.
				if(model.GetValue("shiptoname")==null) {
					if(StringUtil.IsEmpty(model.GetValue("shiptoentityname"))) {
						// The company lookup runs only for adds, so a new order without any
						// ship-to input gets the company's own name and address as its ship-to
						// block.
						if(action.Equals("add")) {
							CompanyInfoRequest company=new CompanyInfoRequest();
							if(!StringUtil.IsEmpty(model.GetValue("conn"))) {
								company.SetConnectionString(model.GetValue("conn"));
							}
							company.Config("AuthFlags=15");
							company.Config("EnforceMaxLength=False");
							company.Get();
							// The company name is put above the company address through
							// FormatShipToAddress, the same path employee matches take below.
							order.SetStyle(this.FormatShipToAddress(model,company.GetCompanyName(),company.GetAddress()));
						} else
							order.SetStyle(ComposeAddress(model,"shipping",order.GetStyle()));
					} else
						order.SetStyle("");
				} else if(!model.GetValue("shiptoname").Equals("")) {
					if(!StringUtil.IsEmpty(model.GetValue("conn"))) {
						query.SetLabel(model.GetValue("conn"));
					}
					query.SetSessionKey(sessionKey);
					ApplySslCertForQuery(model,query);
					// The same shiptoname is set as both entry value and entry title before the
					// first Execute. The later lookups reuse these entries and change mainly the
					// query type.
					query.AddEntryValue(model.GetValue("shiptoname"));
					query.AddEntryTitle(model.GetValue("shiptoname"));
					SessionProxy customer=new SessionProxy();
					customer.Query("EnforceMaxLength=False");
					// Lookup order matters. The first type with at least one match wins, and only
					// result 0 of that type is used. A name found in several lists therefore
					// resolves to the object named customer first, then vendor, then employee,
					// then other name.
					query.SetQueryType(12);
					query.Execute();
					if(query.GetResultCount()==0) {
						JournalRequest vendor=new JournalRequest();
						vendor.ReadFlagText("EnforceMaxLength=False");
						query.SetQueryType(1);
						query.Execute();
						if(query.GetResultCount()==0) {
							ProfileProxy employee=new ProfileProxy();
							employee.Query("EnforceMaxLength=False");
							if(!StringUtil.IsEmpty(model.GetValue("conn"))) {
								query.SetLabel(model.GetValue("conn"));
							}
							query.SetSessionKey(sessionKey);
							// IgnoreQBOEWarnings=True is added only before the third lookup, and
							// it stays set on the query for the fourth.
							query.ResolveEntry("IgnoreQBOEWarnings=True");
							query.SetQueryType(2);query.Execute();
							if(query.GetResultCount()==0) {
								query.SetQueryType(101);
								// The fourth lookup also sets a default key of OtherName on the
								// query before executing it.
								query.SetDefaultKey("OtherName");
								query.Execute();
								if(query.GetResultCount()==0) {
									// Reached only when all four lookups return zero results. The
									// catch below wraps this exception again in a QbxmlException.
									throw new QbxmlException("Ship to name must already exist in QuickBooks (under either Customer list, Vendor list, Employee list or Other list).");
								}
								QueueBridge otherName=new QueueBridge();
								otherName.TransformText("EnforceMaxLength=False");
								otherName.SetBegin(query.GetResultId(0));
								// Other-name matches read the OtherNameAddress value and pass it
								// through ComposeAddress with the shipping fields.
								order.SetStyle(ComposeAddress(model,"shipping",otherName.Query("OtherNameAddress")));
							} else {
								employee.SetPattern(query.GetResultId(0));
								// Employee matches go through FormatShipToAddress, with GetFilter
								// as the name and GetAccount as the address, so the name is put on
								// top as in the company case.
								order.SetStyle(this.FormatShipToAddress(model,employee.GetFilter(),employee.GetAccount()));
							}
						} else {
							vendor.SetFlagText22(query.GetResultId(0));
							// Vendor matches read ShipAddress from the vendor object as the base
							// address.
							order.SetStyle(ComposeAddress(model,"shipping",vendor.ReadFlagText("ShipAddress")));
						}
					} else {
						customer.SetZone(query.GetResultId(0));
						// Customer matches use customer.GetRoot() as the base address for
						// ComposeAddress.
						order.SetStyle(ComposeAddress(model,"shipping",customer.GetRoot()));
					}
				}
			} catch(Exception ex) {
				throw new QbxmlException(ex);
			}
		}
		/// <summary>
		/// Copies header inputs onto the order. Most fields are copied whenever their key is
		/// present (non-null), so an empty string is still passed on. The istobeprinted,
		/// ismanuallyclosed and currency blocks use StringUtil.IsEmpty instead and skip empty
		/// values too. WriteHeaderFields reads the same getters back when the response is written.
		/// </summary>
		protected internal void ApplyHeaderFields(IDocumentModel model,SessionBridge order) {
			try {
				if(model.GetValue("referencenumber")!=null)
					order.SetFormat(model.GetValue("referencenumber"));
				if(model.GetValue("vendorname")!=null) {
					order.SetTag(model.GetValue("vendorname"));
				}
				if(model.GetValue("vendorid")!=null) {
					order.SetHintText(model.GetValue("vendorid"));
				}
				if(model.GetValue("vendormessage")!=null) {
					order.SetAnchor(model.GetValue("vendormessage"));
				}
				if(model.GetValue("date")!=null)
					order.SetSearch(FormatIsoDate(model.GetValue("date")));
				if(model.GetValue("duedate")!=null)
					order.SetHost(FormatIsoDate(model.GetValue("duedate")));
				if(model.GetValue("expecteddate")!=null)
					order.SetUser(FormatIsoDate(model.GetValue("expecteddate")));
				if(model.GetValue("shipmethod")!=null)
					order.SetTheme(model.GetValue("shipmethod"));
				if(model.GetValue("shipmethodid")!=null)
					order.SetLayout(model.GetValue("shipmethodid"));
				if(model.GetValue("terms")!=null)
					order.SetSortOrder(model.GetValue("terms"));if(model.GetValue("termsid")!=null)
					order.SetFilter(model.GetValue("termsid"));
				if(model.GetValue("memo")!=null)
					order.SetDisplayName(model.GetValue("memo"));
				if(model.GetValue("fob")!=null)
					order.TransformText("FOB="+model.GetValue("fob"));
				if(model.GetValue("istobeemailed")!=null)
					order.TransformText("IsToBeEmailed="+model.GetValue("istobeemailed"));
				if(model.GetValue("istaxincluded")!=null)
					order.TransformText("IsTaxIncluded="+model.GetValue("istaxincluded"));
				if(model.GetValue("salestaxcodename")!=null)
					order.TransformText("SalesTaxCodeName="+model.GetValue("salestaxcodename"));
				if(model.GetValue("salestaxcodeid")!=null)
					order.TransformText("SalesTaxCodeId="+model.GetValue("salestaxcodeid"));
				if(model.GetValue("exchangerate")!=null)
					order.TransformText("ExchangeRate="+model.GetValue("exchangerate"));
				if(model.GetValue("message")!=null)
					order.SetAnchor(model.GetValue("message"));if(model.GetValue("template")!=null)
					order.TransformText("TemplateName="+model.GetValue("template"));
				if(model.GetValue("templateid")!=null)
					order.TransformText("TemplateId="+model.GetValue("templateid"));
				if(model.GetValue("class")!=null)
					order.TransformText("ClassName="+model.GetValue("class"));
				if(model.GetValue("classid")!=null)
					order.TransformText("ClassId="+model.GetValue("classid"));
				if(model.GetValue("shiptoentityname")!=null)
					order.SetMarkup(model.GetValue("shiptoentityname"));
				if(model.GetValue("shiptoentityid")!=null)
					order.SetScript(model.GetValue("shiptoentityid"));
				if(model.GetValue("other1")!=null)
					order.SetTooltip(model.GetValue("other1"));
				if(model.GetValue("other2")!=null)
					order.SetCaption(model.GetValue("other2"));
				if(!StringUtil.IsEmpty(model.GetValue("istobeprinted"))) {
					// BoolParser.Parse turns the text into the flag passed to SetAutoSave, which
					// WriteHeaderFields reads back through IsLocked as istobeprinted.
					order.SetAutoSave(BoolParser.Parse(model.GetValue("istobeprinted")));
				}
				if(!StringUtil.IsEmpty(model.GetValue(""))) {
					order.SetLogging(BoolParser.Parse(model.GetValue("")));
				}
				if(!StringUtil.IsEmpty(model.GetValue("ismanuallyclosed"))) {
					// Manually closed is a three-state value: 1 for true, 2 for false, and left
					// untouched when the input is empty. WriteHeaderFields maps 0 to NotSet, 1 to
					// True and 2 to False.
					if(BoolParser.Parse(model.GetValue("ismanuallyclosed")))
						order.SetCursor(1);
					else order.SetCursor(2);
				}
				if(!StringUtil.IsEmpty(model.GetValue("currencyname"))) {
					order.TransformText("CurrencyName="+model.GetValue("currencyname"));
				}
				if(!StringUtil.IsEmpty(model.GetValue("currencyid"))) {
					order.TransformText("CurrencyId="+model.GetValue("currencyid"));
				}
			} catch(Exception ex) {
				throw new QbxmlException(ex);
			}
		}
		/// <summary>
		/// Applies the item# rows to the order's line list. In mode 0 (add) the list is cleared and
		/// one new line is appended per row. There the row count is the largest value count among
		/// all property names matching item*. In mode 1 (update) the row count is the number of
		/// item_behavior values, and each row adds, updates or deletes a line located by
		/// itemlineid. Group records are applied after the loop, optional deleteabsentlines pruning
		/// follows, and ending with no lines throws.
		/// </summary>
		protected internal void ApplyLineItems(IDocumentModel model,SessionBridge order) {
			string[] existingLineIds=null;
			// In update mode, groupLines holds one record per existing group line. SyncLineItems
			// edits these records, and the pass after the row loop writes them back onto the
			// order.
			LineItemList groupLines=new LineItemList();
			int rowCount=0;
			// Before any change, mode 1 takes a snapshot of every existing line id for the
			// absent-line pass. It also wraps each line that has a group id (GetItemLocale) in a
			// LineItemRecord with mode 4, built from that line's label.
			if(GetQbXmlMode()==1) {
				existingLineIds=new string[order.GetItemCount()];
				for(int index=0; index<order.GetItemCount(); index++) {
					existingLineIds[index]=order.GetItemTitle(index);
					if(!StringUtil.IsEmpty(order.GetItemLocale(index))) {
						LineItemRecord groupLine=new LineItemRecord();
						groupLine.SetMode(4);groupLine.SetSummary(order.GetBody());
						groupLine.SetSummary(order.GetItemLabel(index));
						groupLines.Add(groupLine);
					}
				}rowCount=model.GetValueCount("item_behavior");
			} else if(GetQbXmlMode()==0) {
				// Example: itemname given three times and itemrate twice gives rowCount 3, because
				// each item* name's count is compared and the maximum is kept.
				IPropertyMap properties=model.GetProperties();string[] itemKeys=properties.FindNames("item*");
				rowCount=0;
				for(int index=0; index<itemKeys.Length; index++) {
					if(properties.GetCount(itemKeys[index])>rowCount) {
						rowCount=properties.GetCount(itemKeys[index]);
					}
				}
				// Add mode discards whatever lines the order already held, so the request contains
				// only the rows from the model.
				order.ClearItems();
			}
			FieldSet<string> lineIds=new FieldSet<string>();
			// Collects every line id that an update row or group record referred to, each followed
			// by a comma. The absent-line pass keeps only those original lines.
			string handledLineIds="";
			for(int index=0; index<rowCount; index++) {
				string itemName=model.GetValueAt("itemname",index);
				string itemId=model.GetValueAt("itemid",index);
				string lineId=model.GetValueAt("itemlineid",index);
				string group=model.GetValueAt("itemgroup",index);
				string groupId=model.GetValueAt("itemgroupid",index);
				string description=model.GetValueAt("itemdescription",index);
				string quantity=model.GetValueAt("itemquantity",index);
				string unitOfMeasure=model.GetValueAt("itemunitofmeasure",index);
				string itemClass=model.GetValueAt("itemclass",index);
				string itemClassId=model.GetValueAt("itemclassid",index);
				string overrideAccount=model.GetValueAt("itemoverrideaccount",index);
				string overrideAccountId=model.GetValueAt("itemoverrideaccountid",index);
				string partNumber=model.GetValueAt("itempartnumber",index);
				string rate=model.GetValueAt("itemrate",index);
				// A trailing % is stripped from the rate, so '10%' is stored as '10'.
				// WriteLineItems strips it the same way on output.
				if(!StringUtil.IsEmpty(rate)&&rate.EndsWith("%"))
					rate=rate.Substring(0, rate.Length-1);string amount=model.GetValueAt("itemamount",index);
				string serviceDate=model.GetValueAt("itemservicedate",index);
				string other1=model.GetValueAt("itemother1",index);
				string other2=model.GetValueAt("itemother2",index);
				string manuallyClosed=model.GetValueAt("itemmanuallyclosed",index);
				string customer=model.GetValueAt("itemcustomer",index);
				string customerId=model.GetValueAt("itemcustomerid",index);
				string behavior=model.GetValueAt("item_behavior",index);
				if(!lineIds.Contains(lineId)) {
					lineIds.Add(lineId);
				}
				// lineIndex starts as the row index, which is exactly where mode 0 appends that
				// row's line. Mode 1 replaces it with the appended or found line position.
				int lineIndex=index;
				if(GetQbXmlMode()==1) {
					// Every update-mode row must name its behavior. This check runs before any
					// other validation of the row.
					if(StringUtil.IsEmpty(behavior)) {
						throw new QbxmlException("The item_behavior must be specified for Update items.");
					}
					// Rows that carry a group, a group id or a line id are first offered to
					// SyncLineItems against the collected group records. When it returns true,
					// that row is consumed there and no order line is touched.
					if(!(StringUtil.IsEmpty(group)&&StringUtil.IsEmpty(groupId)&&StringUtil.IsEmpty(lineId))&&this.SyncLineItems(groupLines,4,model,index)) {
						continue;
					}
					// ADD is compared case-insensitively through ToUpper. The new line gets id
					// '-1', and its index is the count taken before AddItem, i.e. the appended
					// position. Example: with 3 lines present, lineIndex becomes 3.
					if(behavior.ToUpper().Equals("ADD")) {
						lineId="-1";
						lineIndex=order.GetItemCount();
						order.AddItem();
					} else {
						// UPDATE, DELETE and any other behavior text all need an itemlineid, which
						// is recorded in handledLineIds before the search. The loop takes the
						// first line whose title equals it. Leaving the loop with position equal
						// to the count means no line matched.
						if(!StringUtil.IsEmpty(lineId)) {
							handledLineIds=handledLineIds+lineId+",";
							int position=0;
							for(; position<order.GetItemCount(); position++) {
								if(lineId.Equals(order.GetItemTitle(position))) {
									lineIndex=position;break;
								}
							}
							if(position==order.GetItemCount()) {
								throw new QbxmlException("The line item of lineid "+lineId+" can not be found.");
							}
						} else {
							throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
						}
					}
					// Delete removes the located line and skips the remaining field copying. Later
					// positions shift down by one, but each later row searches by id again, so
					// that shift does not misplace them.
					if(behavior.ToUpper().Equals("DELETE")) {
						order.RemoveItem(lineIndex);
						continue;
					} else if(behavior.ToUpper().Equals("UPDATE")) {
						// For updates, a null (absent) group, group id, item name or item id is
						// filled from the current line. The group-versus-item choice below then
						// follows the existing line. An empty string is not replaced.
						if(group==null)group=order.GetItemGroup(lineIndex);
						if(groupId==null)groupId=order.GetItemLocale(lineIndex);
						if(itemName==null)itemName=order.GetItemValue(lineIndex);
						if(itemId==null)itemId=order.GetItemNote(lineIndex);
					}
					// The line's title becomes the line id: '-1' for added lines and the original
					// id for updated ones.
					order.SetItemTitle(lineIndex,lineId);
				} else if(GetQbXmlMode()==0) {
					order.AddItem();
				}
				// isGroup is true when either group field is non-empty. A group wins over item
				// name and id when both are given, and a row with neither is treated as an item.
				bool isGroup=false;
				if(!(StringUtil.IsEmpty(group)&&StringUtil.IsEmpty(groupId))) {
					isGroup=true;
				} else if(!(StringUtil.IsEmpty(itemName)&&StringUtil.IsEmpty(itemId))) {
					isGroup=false;
				}
				if(!StringUtil.IsEmpty(quantity)) {
					order.SetItemCode(lineIndex,quantity);
				}
				// Optional item fields are tested with HasRequestValue. Quantity, item name and
				// id, group, rate and amount use StringUtil.IsEmpty instead.
				if(this.HasRequestValue(unitOfMeasure)) {
					order.SetItemPath(lineIndex,unitOfMeasure);
				}
				// Apart from quantity and unit of measure, a group line receives only its group
				// name and id. Item-level fields given on a group row are not copied.
				if(isGroup) {
					if(!StringUtil.IsEmpty(group))
						order.SetItemGroup(lineIndex,group);
					if(!StringUtil.IsEmpty(groupId))
						order.SetItemLocale(lineIndex,groupId);
				} else {
					if(!StringUtil.IsEmpty(itemName))
						order.SetItemValue(lineIndex,itemName);
					if(!StringUtil.IsEmpty(itemId))
						order.SetItemNote(lineIndex,itemId);
					if(this.HasRequestValue(description))
						order.SetItemTag(lineIndex,description);
					if(this.HasRequestValue(itemClass))
						order.SetItemOwner(lineIndex,itemClass);
					if(this.HasRequestValue(itemClassId))
						order.SetItemRegion(lineIndex,itemClassId);
					if(this.HasRequestValue(overrideAccount))
						order.SetItemSummary(lineIndex,overrideAccount);
					if(this.HasRequestValue(overrideAccountId))
						order.SetItemComment(lineIndex,overrideAccountId);
					if(this.HasRequestValue(partNumber))
						order.SetItemVersion(lineIndex,partNumber);
					if(!StringUtil.IsEmpty(rate))
						order.SetItemKind(lineIndex,rate);
					if(!StringUtil.IsEmpty(amount))
						order.SetItemSource(lineIndex,amount);
					if(this.HasRequestValue(serviceDate))
						order.SetItemDetail(lineIndex,FormatIsoDate(serviceDate));
					if(this.HasRequestValue(other1))
						order.SetItemHint(lineIndex,other1);
					if(this.HasRequestValue(other2))
						order.SetItemAlias(lineIndex,other2);
					if(this.HasRequestValue(manuallyClosed)) {
						if(BoolParser.Parse(manuallyClosed))
							order.SetItemPriority(lineIndex,1);
						else
							order.SetItemPriority(lineIndex,2);
					}
					if(this.HasRequestValue(customer))
						order.SetItemTarget(lineIndex,customer);
					if(this.HasRequestValue(customerId))
						order.SetItemStatus(lineIndex,customerId);
				}
				// Updates without an itemamount recompute the amount as rate times quantity, using
				// the values now stored on the line. This happens only when both parse to
				// non-negative numbers; a negative from ParseAmountOrNegative skips it. Example:
				// rate '2.50' and quantity '4' give 10.0, which is formatted by FormatAmount.
				// Added lines are never recomputed here.
				if(GetQbXmlMode()==1&&behavior.ToUpper().Equals("UPDATE")&&StringUtil.IsEmpty(amount)) {
					double lineRate=0.0;
					double lineQuantity=0.0;
					lineRate=this.ParseAmountOrNegative(order.GetItemKind(lineIndex));
					lineQuantity=this.ParseAmountOrNegative(order.GetItemCode(lineIndex));
					if(lineRate>=0.0&&lineQuantity>=0.0) {
						order.SetItemSource(lineIndex,this.FormatAmount(lineRate*lineQuantity));
					}
				}
			}
			// After all rows, the collected group records are written back. A record whose note is
			// '-1' becomes a new appended line. Any other record replaces the label of the line
			// whose title equals its note and adds that id to handledLineIds.
			if(GetQbXmlMode()==1) {
				for(int index=0; index<groupLines.GetCount(); index++) {
					// itemCount is read before AddItem, so it is the index of the line about to be
					// appended.
					int itemCount=order.GetItemCount();
					LineItemRecord groupLine=(LineItemRecord)groupLines.GetAt(index);
					string groupLineId=groupLine.GetNote();
					if(groupLineId.Equals("-1")) {
						order.AddItem();
						order.SetItemLabel(itemCount,groupLine.GetSummary());
					} else {
						handledLineIds=handledLineIds+groupLineId+",";
						for(int position=0; position<itemCount; position++) {
							if(groupLineId.Equals(order.GetItemTitle(position))) {
								order.SetItemLabel(position,groupLine.GetSummary());
								break;
							}
						}
					}
				}
				// deleteabsentlines is matched by substring after lowercasing. Any value
				// containing 'purchaseorderlineitems' turns on pruning of original lines whose ids
				// were never handled.
				if(GetQbXmlMode()==1&&!StringUtil.IsEmpty(model.GetValue("deleteabsentlines"))) {
					string deleteAbsentLines=model.GetValue("deleteabsentlines").ToLower();
					if(deleteAbsentLines.Contains("purchaseorderlineitems")) {
						for(int index=0; index<existingLineIds.Length; index++) {
							string existingLineId=existingLineIds[index];
							// An original id is kept whenever it occurs anywhere in the
							// comma-joined handledLineIds text. Otherwise the first line with that
							// title is removed.
							if(handledLineIds.IndexOf(existingLineId)==-1)
								for(int position=0; position<order.GetItemCount(); position++) {
									if(existingLineId.Equals(order.GetItemTitle(position))) {
										order.RemoveItem(position);break;
									}
								}
						}
					}
				}
				// Checked only in update mode, after all deletions and pruning. An add request
				// with zero rows is not rejected here.
				if(order.GetItemCount()==0) {
					throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
				}
			}
		}
		/// <summary>
		/// Sends customfield_name and customfield_value pairs.
		/// IncludeRetElements=TxnID,EditSequence,DataExtRet is set on every call, whatever the
		/// field count. ApplyText(order.GetHeader()) runs once before the pairs when any name
		/// values exist, and again afterward when at least one pair was set. An empty name is
		/// skipped and a missing value becomes an empty string. AddPurchaseOrderCustomFields runs
		/// last in every case.
		/// </summary>
		protected internal void ApplyCustomFields(IDocumentModel model,SessionBridge order) {
			int fieldCount=model.GetValueCount("customfield_name");
			bool hasFields=false;
			order.TransformText("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if(fieldCount>0) {
				order.ApplyText(order.GetHeader());
			}
			for(int index=0; index<fieldCount; index++) {
				string name=model.GetValueAt("customfield_name",index);
				if(!StringUtil.IsEmpty(name)) {
					string value=model.GetValueAt("customfield_value",index);
					value=(value!=null)?value:"";
					order.SetPair(name,value);
					hasFields=true;
				}
			}
			if(hasFields) {
				order.ApplyText(order.GetHeader());
			}
			AddPurchaseOrderCustomFields(model,order);
		}
		/// <summary>
		/// Entry point with an empty field filter, which WriteHeaderFields treats as writing every
		/// header field.
		/// </summary>
		protected internal void BuildRequest(IDocumentModel model,SessionBridge order) {
			FieldSet<string> fields=new FieldSet<string>();
			this.BuildResponseWithFilter(model,order,fields);
		}
		protected internal void BuildResponseWithFilter(IDocumentModel model,SessionBridge order,FieldSet<string> fields) {
			BuildResponse(model,order,"",fields);
		}
		/// <summary>
		/// Logs the raw response, then picks a row layout from outputitem. 'lineitem' commits one
		/// row per line and per group member, and 'linkedtxn' one row per linked transaction, each
		/// repeating the header fields. Anything else writes the header, all lines and all links
		/// into a single row and commits it once. nextRow is stored under rows@next on every
		/// committed row.
		/// </summary>
		protected internal void BuildResponse(IDocumentModel model,SessionBridge order,string nextRow,FieldSet<string> fields) {
			try {
				LogResponse(model,order);
				string outputItem=model.GetValue("outputitem");
				if(!StringUtil.IsEmpty(outputItem)&&outputItem.Equals("lineitem")) {
					WriteLineItems(model,order,true,nextRow,fields);
				} else if(!StringUtil.IsEmpty(outputItem)&&outputItem.Equals("linkedtxn"))
					WriteLinkedTransactions(model,order,true,nextRow,fields);
				else {
					WriteHeaderFields(model,order,fields);
					WriteLineItems(model,order,false,nextRow,fields);
					WriteLinkedTransactions(model,order,false,nextRow,fields);
					model.SetOutput("rows@next",nextRow);
					model.CommitRow();
				}
			} catch(Exception ex) {
				throw new QbxmlException(ex);
			}
		}
		/// <summary>
		/// Copies header values from the order into the current output row. An empty filter writes
		/// everything; otherwise each block runs only when the filter contains its element name.
		/// message, includelinkedtxns, ismanuallyclosed, both address groups and the custom fields
		/// are written regardless of the filter. Dates and creation or modification times are
		/// written only when non-empty.
		/// </summary>
		private void WriteHeaderFields(IDocumentModel model,SessionBridge order,FieldSet<string> fields) {
			int fieldCount=fields.GetCount();
			if(fieldCount==0||(fields.Contains("TxnID")))
				model.SetOutput("id",order.GetHeader());
			if(fieldCount==0||(fields.Contains("RefNumber")))
				model.SetOutput("referencenumber",order.GetFormat());
			if(fieldCount==0||(fields.Contains("VendorRef"))) {
				model.SetOutput("vendorid",order.GetHintText());
				model.SetOutput("vendorname",order.GetTag());
			}
			if(fieldCount==0||(fields.Contains("VendorMsg"))) {
				model.SetOutput("vendormessage",order.GetAnchor());
			}
			if((fieldCount==0||fields.Contains("TxnDate"))&&!StringUtil.IsEmpty(order.GetSearch()))
				model.SetOutput("date",order.GetSearch());
			if((fieldCount==0||fields.Contains("DueDate"))&&!StringUtil.IsEmpty(order.GetHost()))
				model.SetOutput("duedate",order.GetHost());
			if((fieldCount==0||fields.Contains("ExpectedDate"))&&!StringUtil.IsEmpty(order.GetUser()))
				model.SetOutput("expecteddate",order.GetUser());
			if(fieldCount==0||(fields.Contains("ShipMethodRef"))) {
				model.SetOutput("shipmethodid",order.GetLayout());
				model.SetOutput("shipmethod",order.GetTheme());
			}
			if(fieldCount==0||(fields.Contains("ShipToEntityRef"))) {
				model.SetOutput("shiptoentityid",order.GetScript());
				model.SetOutput("shiptoentityname",order.GetMarkup());
			}
			if(fieldCount==0||(fields.Contains("TermsRef"))) {
				model.SetOutput("termsid",order.GetFilter());
				model.SetOutput("terms",order.GetSortOrder());
			}
			if(fieldCount==0||(fields.Contains("Memo"))) {
				model.SetOutput("memo",order.GetDisplayName());
			}
			if(fieldCount==0||(fields.Contains("ShipMethodRef"))) {
				model.SetOutput("shipmethodid",order.GetLayout());
				model.SetOutput("shipmethod",order.GetTheme());
			}
			model.SetOutput("message",order.GetAnchor());
			if(fieldCount==0||(fields.Contains("ClassRef"))) {
				model.SetOutput("classid",order.TransformText("ClassId"));
				model.SetOutput("class",order.TransformText("ClassName"));
			}
			if(fieldCount==0||(fields.Contains("PurchaseOrderLineRet")))
				model.SetOutput("itemcount",""+order.GetItemCount());
			if(fieldCount==0||(fields.Contains("TotalAmount")))
				model.SetOutput("totalamount",order.GetGroupBy());
			if(fieldCount==0||(fields.Contains("TemplateRef"))) {
				model.SetOutput("templateid",order.TransformText("TemplateId"));
				model.SetOutput("template",order.TransformText("TemplateName"));
			}
			if(fieldCount==0||(fields.Contains("IsToBePrinted")))
				model.SetOutput("istobeprinted",""+order.IsLocked());
			model.SetOutput("includelinkedtxns",""+order.IsConnected());
			if(fieldCount==0||(fields.Contains("IsFullyReceived")))
				model.SetOutput("isfullyreceived",""+order.IsEnabled());
			if(fieldCount==0||(fields.Contains("FOB"))) {
				model.SetOutput("fob",order.TransformText("FOB"));
			}
			if(fieldCount==0||(fields.Contains("IsToBeEmailed"))) {
				model.SetOutput("istobeemailed",order.TransformText("IsToBeEmailed"));
			}
			if(fieldCount==0||(fields.Contains("IsTaxIncluded"))) {
				model.SetOutput("istaxincluded",order.TransformText("IsTaxIncluded"));
			}
			if(fieldCount==0||(fields.Contains("SalesTaxCodeRef"))) {
				model.SetOutput("salestaxcodeid",order.TransformText("SalesTaxCodeId"));
				model.SetOutput("salestaxcodename",order.TransformText("SalesTaxCodeName"));
			}
			if(fieldCount==0||(fields.Contains("CurrencyRef"))) {
				model.SetOutput("currencyid",order.TransformText("CurrencyId"));
				model.SetOutput("currencyname",order.TransformText("CurrencyName"));
			}
			if(fieldCount==0||(fields.Contains("ExchangeRate")))
				model.SetOutput("exchangerate",order.TransformText("ExchangeRate"));
			if(fieldCount==0||(fields.Contains("Other1")))
				model.SetOutput("other1",order.GetTooltip());
			if(fieldCount==0||(fields.Contains("Other2")))
				model.SetOutput("other2",order.GetCaption());
			// Same three-state mapping ApplyHeaderFields uses: 0 is NotSet, 1 True and 2 False.
			// Any other number is written as its digits.
			int manuallyClosed=order.GetCursor();
			if(manuallyClosed==0) {
				model.SetOutput("ismanuallyclosed","NotSet");
			} else if(manuallyClosed==1) {
				model.SetOutput("ismanuallyclosed","True");
			} else if(manuallyClosed==2) {
				model.SetOutput("ismanuallyclosed","False");
			} else {
				model.SetOutput("ismanuallyclosed",""+manuallyClosed);
			}QueueBridge response=new QueueBridge();
			response.TransformText("EnforceMaxLength=False");
			// A separate QueueBridge is seeded with the raw response text from GetSuffix, so that
			// IsToBeEmailed can be read from it.
			response.SetBegin(order.GetSuffix());
			if(fieldCount==0||(fields.Contains("Memo")))
				model.SetOutput("istobeemailed",response.Query("IsToBeEmailed"));
			// The vendor address comes from GetQuery, and the shipping address from GetStyle, the
			// value ApplyShipToAddress sets on requests.
			this.ExtractAddressFields(model,"vendor",order.GetQuery());
			this.ExtractAddressFields(model,"shipping",order.GetStyle());
			if(fieldCount==0||(fields.Contains("Memo"))) {
				model.SetOutput("editsequence",order.TransformText("EditSequence"));
			}
			if(fieldCount==0||(fields.Contains("Memo"))) {
				model.SetOutput("txnnumber",order.TransformText("TransactionNumber"));
			}
			if((fieldCount==0||fields.Contains("TxnDate"))&&!StringUtil.IsEmpty(order.TransformText("TimeCreated")))
				model.SetOutput("timecreated",order.TransformText("TimeCreated"));
			if((fieldCount==0||fields.Contains("TxnDate"))&&!StringUtil.IsEmpty(order.TransformText("TimeModified")))
				model.SetOutput("timemodified",order.TransformText("TimeModified"));
			int itemCount=order.GetItemCount();
			if(fieldCount==0||(fields.Contains("Memo")))
				model.SetOutput("itemcount",""+itemCount);
			int transactionCount=order.GetPageCount();
			if(fieldCount==0||(fields.Contains("Memo")))
				model.SetOutput("transactioncount",""+transactionCount);
			// Custom fields are parsed from the full raw response text, the same GetSuffix value
			// that LogResponse writes.
			AddCustomFieldsFromXml(model,order.GetSuffix());
		}
		/// <summary>
		/// Writes each linked transaction's fields to the #-suffixed outputs, skipping the date
		/// when it is empty. With rowPerEntry, each transaction becomes its own committed row
		/// carrying the header fields. Otherwise the values stay in the current row for
		/// BuildResponse to commit.
		/// </summary>
		private void WriteLinkedTransactions(IDocumentModel model,SessionBridge order,bool rowPerEntry,string nextRow,FieldSet<string> fields) {
			for(int index=0; index<order.GetPageCount(); index++) {
				model.SetOutput("transactionid#",order.GetPageHeader(index));
				if(!StringUtil.IsEmpty(order.GetPageUrl(index)))
					model.SetOutput("transactiondate#",order.GetPageUrl(index));
				model.SetOutput("transactionlinktype#",order.GetPageBody(index));
				model.SetOutput("transactionreferencenumber#",order.GetPageFooter(index));
				model.SetOutput("transactiontype#",order.GetPageRemark(index));
				model.SetOutput("transactionamount#",order.GetPageTitle(index));
				if(rowPerEntry) {
					this.WriteHeaderFields(model,order,fields);
					model.SetOutput("rows@next",nextRow);
					model.CommitRow();
				}
			}
		}
		/// <summary>
		/// Writes each order line. A line with a non-empty group is expanded into a LineItemRecord
		/// with mode 4, built from that line's label text. The group's own output set is followed
		/// by one output set per member line. With rowPerEntry, every group row, member row and
		/// plain line is committed separately with the header fields repeated.
		/// </summary>
		private void WriteLineItems(IDocumentModel model,SessionBridge order,bool rowPerEntry,string nextRow,FieldSet<string> fields) {
			for(int index=0; index<order.GetItemCount(); index++) {
				model.SetOutput("itemid#",order.GetItemNote(index));
				model.SetOutput("itemlineid#",order.GetItemTitle(index));
				model.SetOutput("itemname#",order.GetItemValue(index));
				model.SetOutput("itemgroup#",order.GetItemGroup(index));
				model.SetOutput("itemgroupid#",order.GetItemLocale(index));
				model.SetOutput("itemquantity#",order.GetItemCode(index));
				string rate=order.GetItemKind(index);
				// A trailing % is stripped as in ApplyLineItems, so percent and plain rates print
				// alike.
				if(!StringUtil.IsEmpty(rate)&&rate.EndsWith("%"))
					rate=rate.Substring(0, rate.Length-1);
				model.SetOutput("itemrate#",rate);
				model.SetOutput("itemunitofmeasure#",order.GetItemPath(index));
				model.SetOutput("itemclass#",order.GetItemOwner(index));
				model.SetOutput("itemclassid#",order.GetItemRegion(index));
				model.SetOutput("itemoverrideaccount#",order.GetItemSummary(index));
				model.SetOutput("itemoverrideaccountid#",order.GetItemComment(index));
				model.SetOutput("itempartnumber#",order.GetItemVersion(index));
				model.SetOutput("itemreceivedquantity#",order.GetItemChecksum(index));
				model.SetOutput("itemdescription#",order.GetItemTag(index));
				model.SetOutput("itemservicedate#",order.GetItemDetail(index));
				model.SetOutput("itemcustomer#",order.GetItemTarget(index));
				model.SetOutput("itemcustomerid#",order.GetItemStatus(index));
				model.SetOutput("itemother1#",order.GetItemHint(index));
				model.SetOutput("itemother2#",order.GetItemAlias(index));
				int manuallyClosed=order.GetItemPriority(index);
				if(manuallyClosed==0) {
					model.SetOutput("itemmanuallyclosed#","NotSet");
				} else if(manuallyClosed==1) {
					model.SetOutput("itemmanuallyclosed#","True");
				} else if(manuallyClosed==2) {
					model.SetOutput("itemmanuallyclosed#","False");
				} else {
					model.SetOutput("itemmanuallyclosed#",""+manuallyClosed);
				}
				string group=order.GetItemGroup(index);
				if(!StringUtil.IsEmpty(group)) {
					LineItemRecord groupLine=new LineItemRecord();
					groupLine.SetMode(4);groupLine.SetSummary(order.GetBody());
					groupLine.SetSummary(order.GetItemLabel(index));
					// A group row's amount is the record's total. Its custom fields are extracted
					// from the label text using the customFieldMode input, which the input schema
					// documents as XML or JSON.
					model.SetOutput("itemamount#",groupLine.GetTotalAmount());
					model.SetOutput("itemcustomfields#",ExtractDataExtXml(model,order.GetItemLabel(index),true,model.GetValue("customFieldMode")));
					if(rowPerEntry) {
						WriteHeaderFields(model,order,fields);
						model.SetOutput("rows@next",nextRow);
						model.CommitRow();
					}
					for(int lineIndex=0; lineIndex<groupLine.GetLineCount(); lineIndex++) {
						model.SetOutput("itemamount#",groupLine.GetLineAmount(lineIndex));
						model.SetOutput("itemid#",groupLine.GetLineItemId(lineIndex));
						model.SetOutput("itemlineid#",groupLine.GetItemValue(lineIndex));
						model.SetOutput("itemname#",groupLine.GetLineItemName(lineIndex));
						model.SetOutput("itemgroup#",groupLine.GetGroupName());
						model.SetOutput("itemgroupid#",groupLine.GetGroupId());
						model.SetOutput("itemquantity#",groupLine.GetLineQuantity(lineIndex));
						string lineRate=groupLine.GetLineRate(lineIndex);
						if(!StringUtil.IsEmpty(lineRate)&&lineRate.EndsWith("%"))
							lineRate=lineRate.Substring(0, lineRate.Length-1);
						model.SetOutput("itemrate#",lineRate);
						model.SetOutput("itemunitofmeasure#",groupLine.GetLineUnitOfMeasure(lineIndex));
						model.SetOutput("itemclass#",groupLine.GetLineClass(lineIndex));
						model.SetOutput("itemclassid#",groupLine.GetLineClassId(lineIndex));
						model.SetOutput("itemoverrideaccount#",groupLine.GetItemColor(lineIndex));
						model.SetOutput("itemoverrideaccountid#",groupLine.GetLineOverrideAccountId(lineIndex));
						model.SetOutput("itempartnumber#","");
						model.SetOutput("itemreceivedquantity#","");
						model.SetOutput("itemdescription#",groupLine.GetLineDescription(lineIndex));
						model.SetOutput("itemservicedate#",groupLine.GetItemTooltip(lineIndex));
						model.SetOutput("itemcustomer#",groupLine.GetItemFormat(lineIndex));
						model.SetOutput("itemcustomerid#",groupLine.GetItemTag(lineIndex));
						model.SetOutput("itemother1#",groupLine.GetLineOther1(lineIndex));
						model.SetOutput("itemother2#",groupLine.GetLineOther2(lineIndex));
						// A member's manually closed state comes from GetItemWidth and uses the
						// same 0/1/2 mapping as the order lines.
						manuallyClosed=groupLine.GetItemWidth(lineIndex);
						if(manuallyClosed==0) {
							model.SetOutput("itemmanuallyclosed#","NotSet");
						} else if(manuallyClosed==1) {
							model.SetOutput("itemmanuallyclosed#","True");
						} else if(manuallyClosed==2) {
							model.SetOutput("itemmanuallyclosed#","False");
						} else {
							model.SetOutput("itemmanuallyclosed#",""+manuallyClosed);
						}
						model.SetOutput("itemcustomfields#",this.GetCustomFieldXml(model,groupLine.GetItemName(lineIndex)));
						if(rowPerEntry) {
							WriteHeaderFields(model,order,fields);
							model.SetOutput("rows@next",nextRow);
							model.CommitRow();
						}
					}
				} else {
					// Plain lines take their custom fields from the line label. Their amount comes
					// from GetItemSource, the value ApplyLineItems sets from itemamount or from
					// rate times quantity.
					model.SetOutput("itemcustomfields#",this.GetCustomFieldXml(model,order.GetItemLabel(index)));
					model.SetOutput("itemamount#",order.GetItemSource(index));
					if(rowPerEntry) {
						WriteHeaderFields(model,order,fields);
						model.SetOutput("rows@next",nextRow);
						model.CommitRow();
					}
				}
			}
		}
		/// <summary>
		/// Logs only when a logfile is given. The text written is the outgoing request from
		/// GetPrefix, under a heading that names the mode: Update for 1 and Add for 0. Any other
		/// mode logs just the class name and no request body.
		/// </summary>
		protected internal void LogRequest(IDocumentModel model,SessionBridge order) {
			string logFile=model.GetValue("logfile");
			if(!StringUtil.IsEmpty(logFile)) {
				string message="";
				if(GetQbXmlMode()==1) {
					message=message+"Update request:\r\n"+order.GetPrefix()+"\r\n";
				} else if(GetQbXmlMode()==0) {
					message=message+"Add request:\r\n"+order.GetPrefix()+"\r\n";
				} else {
					message=message+StringUtil.GetClassName(this)+" request sent\r\n";
				}Logger.GetLogger(logFile).Write(3,"\r\n"+message);
			}
		}
		/// <summary>
		/// Called first by BuildResponse, so the raw response is logged before any of it is parsed
		/// into output rows.
		/// </summary>
		protected internal void LogResponse(IDocumentModel model,SessionBridge order) {
			string logFile=model.GetValue("logfile");
			if(!StringUtil.IsEmpty(logFile)) {
				Logger.GetLogger(logFile).Write(3,"\r\nResponse:\r\n"+order.GetSuffix());
			}
		}
		
		}
}
