/*
 * Builds QuickBooks credit memo requests from the values held in an IDocumentModel and writes the
 * response back into that model. GetInputFields and GetLineItemInputFields describe the accepted
 * inputs, and the static constructor fills OutputFields with the outputs. For a request,
 * BuildRequestHeader copies the header values into a CreditMemoRequest first. BuildLineItems then
 * adds, edits or removes line items, and BuildCustomFields sets custom fields. GetQbXmlMode
 * selects the path: 1 edits an existing memo by line id and item_behavior, and 0 adds a memo with
 * a fresh set of lines. WriteResponse and its helpers write header fields, line items and linked
 * transactions back as rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Resources;

namespace QuickBooksRequests
{
	//
	//These are the funtions to process CreditMemo
	//
	internal class CreditMemoQbxml:QbRequestWriter
	{
		//Get the parameters for CreditMemo Add/Update requests
		protected internal virtual string GetLineItemInputFields()
		{
			string parameters;
			// The descriptor is built on every call, because the itemlineid# and item_behavior#
			// inputs appear only when GetQbXmlMode returns 1. In mode 0 those two tags are left
			// out and the rest of the text is the same. Names ending in # are the per-line inputs
			// that BuildLineItems reads by index.
			parameters =
				"<input name=date                 desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format). Required when adding a transaction (Credit Memo, Invoice, etc.) using QuickBooks Online.'/>"+
				"<input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>"+
				"<input name=shipdate                  desc='Shipping date (in in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
				QbRequestWriter.BuildAddressInputTags("billing", "CreditMemo", "billing ")+
				QbRequestWriter.BuildAddressInputTags("shipping", "CreditMemo", "shipping ")+
				"<input name=memo                      desc='Memo regarding this transaction.'/>"+
				"<input name=fob                       desc='Freight on board.'/>"+
				"<input name=template                  desc='The name of an existing template to apply to the transaction.'/>"+
				"<input name=templateid                desc='The ID of an existing template to apply to the transaction.'/>"+
				"<input name=customersalestax          desc='Reference to sales tax information for the customer.'/>"+
				"<input name=customersalestaxid        desc='Reference to sales tax information for the customer.'/>"+
				"<input name=class                     desc='A reference to the class of transaction.'/>"+
				"<input name=classid                   desc='A reference to the class of transaction.'/>"+
				"<input name=exchangerate              desc='Indicates the exchange rate for the transaction.'/>"+
				"<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>"+
				"<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>"+
				"<input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>"+
				"<input name=messageid                 desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>"+
				"<input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>"+
				"<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>"+
				"<input name=itemname#                 desc='Item name. Item must exist in QuickBooks (in Item list). For item group, leave empty.'/>"+
				"<input name=itemid#                   desc='Item id. Item must exist in QuickBooks (in Item list). For item group, leave empty.'/>"+
				"<input name=itemgroup#                desc='Item group name. Reference to a group of line items.'/>"+
				"<input name=itemgroupid#              desc='Item group id. Reference to a group of line items.'/>"+
				"<input name=itemdescription#          desc='A description of the item.'/>"+
				"<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity.'/>"+
				"<input name=itemratepercent#          desc='A markup or discount percentage.'/>"+
				"<input name=itemclass#                desc='Reference to the class of the item.'/>"+
				"<input name=itemclassid#              desc='Reference to the class of the item.'/>"+
				"<input name=itemservicedate#          desc='For Items that represent a service, ServiceDate refers to the date of service.'/>"+
				"<input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/>"+
				"<input name=itemrate#                 desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
				"<input name=itemamount#               desc='This property represents the total amount of a transaction line. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
				"<input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>"+
				"<input name=itemserialnumber#         desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>"+
				"<input name=itemlotnumber#            desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>"+
				"<input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>"+
				"<input name=itemtaxcodeid#            desc='Item tax code id.'/>"+
				"<input name=itempricelevel#           desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
				"<input name=itempricelevelid#         desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
				"<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				"<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				(((this.GetQbXmlMode() == 1)) ? "<input name=itemlineid#      desc='Identification number of the transaction line, used for Updates.' />" : "")+
				(((this.GetQbXmlMode() == 1)) ? "<input name=item_behavior#    desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "")+
				"<input name=itemquantity#             desc='The quantity of the Item or ItemGroup specified in this line.'/>";
			return parameters;
		}

		//Get the input parameters for CreditMemo Add/Update requests
		protected internal virtual string GetInputFields()
		{
			string output;
			// The header inputs come first and the line item inputs from GetLineItemInputFields
			// are appended to them, so the mode-dependent line tags carry through. Because that
			// method is virtual, an override of it also changes this list.
			output =
				"<input name=ponumber             desc='The purchase order number.'/>"+
				"<input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>"+
				"<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>"+
				"<input name=accountsreceivable        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<input name=accountsreceivableid      desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
				"<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.'/>"+
				"<input name=istobeprinted             desc='Indicates whether or not the transaction is to be printed.'/>"+
				"<input name=istobeemailed             desc='Indicates whether or not the transaction is to be emailed.'/>"+
				"<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>"+
				"<input name=duedate                   desc='Date when credit is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"+
				"<input name=ispending                 desc='Boolean indicating the transaction status (whether this transaction has been completed or it is still pending).'/>"+
				"<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>"+
				this.GetLineItemInputFields();
			return output;
		}

		//Set values for CreditMemo Add/Update requests
		protected internal void BuildRequestHeader(IDocumentModel usManager, CreditMemoRequest qbManager)
		{
			// name and id start empty, so the customer lookup below runs only when at least one of
			// customername and customerid was given.
			string name = "";
			string id = "";
			if (!StringUtil.IsEmpty(usManager.GetValue("customername")))
			{
				name = usManager.GetValue("customername");
				qbManager.SetCustomerName(name);
			}
			if (!StringUtil.IsEmpty(usManager.GetValue("customerid")))
			{
				id = usManager.GetValue("customerid");
				qbManager.SetCustomerId(id);
			}
			// When a customer is named, a SessionProxy call supplies starting billing and shipping
			// addresses before the caller's own address fields are applied.
			if (!StringUtil.IsEmpty(name)||!StringUtil.IsEmpty(id))
			{
				SessionProxy customerManager = new SessionProxy();
				string company;
				string conn;
				company = usManager.GetValue("");
				// The lookup proxy is set up with these format and query options before any lookup
				// call is made on it.
				customerManager.SetFormat(company);
				customerManager.Query("IgnoreQBOEWarnings=True");
				customerManager.Query("EnforceMaxLength=False");
				conn = usManager.GetValue("conn");
				// The conn value is passed on only when it is non-empty, so an empty value leaves
				// the proxy's own region setting in place.
				if (!StringUtil.IsEmpty(conn))
				{
					customerManager.SetRegion(conn);
				}
				// Certificate settings go onto the lookup proxy before the Execute or Open call so
				// that the lookup uses them.
				this.ApplySslCertForList(usManager, customerManager);
				// When both a name and an id are given, the name wins: Execute(name) runs and
				// Open(id) is skipped.
				if(!StringUtil.IsEmpty(name))
				{
					customerManager.Execute(name);
				}
				else
				{
					customerManager.Open(id);
				}
				// Whatever the lookup returns is stored as the memo's current billing and shipping
				// addresses. The next two ComposeAddress calls then receive it as their starting
				// value.
				qbManager.SetBillingAddress(customerManager.GetPath());
				qbManager.SetShippingAddress(customerManager.GetRoot());
			}
			// ComposeAddress is given the address already on the request, so it can combine the
			// caller's billing or shipping fields with it. This must run after the lookup, or the
			// lookup result would replace the caller's fields.
			qbManager.SetBillingAddress(this.ComposeAddress(usManager, "billing", qbManager.GetBillingAddress()));
			qbManager.SetShippingAddress(this.ComposeAddress(usManager, "shipping", qbManager.GetShippingAddress()));
			// Most fields below are tested with != null, not IsEmpty, so an empty string given by
			// the caller is still passed to the request.
			if (usManager.GetValue("accountsreceivable") != null)
			{
				qbManager.SetArAccountId(usManager.GetValue("accountsreceivable"));
			}
			if (usManager.GetValue("accountsreceivableid") != null)
			{
				qbManager.SetArAccountName(usManager.GetValue("accountsreceivableid"));
			}
			// Boolean flags are checked with IsEmpty instead, so an empty value leaves the flag
			// unset. This avoids parsing an empty string with BoolParser.
			if (!StringUtil.IsEmpty(usManager.GetValue("istobeprinted")))
			{
				qbManager.SetIsToBePrinted(BoolParser.Parse(usManager.GetValue("istobeprinted")));
			}
			if (!StringUtil.IsEmpty(usManager.GetValue("istobeemailed")))
			{
				// Some properties have no typed setter and are passed as "Name=value" strings
				// through Config. StringUtil.ToBoolText turns the raw input into the text written
				// after the equals sign.
				qbManager.Config("IsToBeEmailed=" + StringUtil.ToBoolText(usManager.GetValue("istobeemailed"), false));
			}
			if (!StringUtil.IsEmpty(usManager.GetValue("")))
			{
				qbManager.SetIncludeLinkedTxns(BoolParser.Parse(usManager.GetValue("")));
			}
			if (usManager.GetValue("istaxincluded") != null)
			{
				qbManager.Config("IsTaxIncluded=" + StringUtil.ToBoolText(usManager.GetValue("istaxincluded"), false));
			}
			if (usManager.GetValue("taxitem") != null)
			{
				qbManager.SetTaxItemName(usManager.GetValue("taxitem"));
			}
			if (usManager.GetValue("taxitemid") != null)
			{
				qbManager.SetTaxItemId(usManager.GetValue("taxitemid"));
			}
			if (usManager.GetValue("referencenumber") != null)
			{
				qbManager.SetRefNumber(usManager.GetValue("referencenumber"));
			}
			if (!StringUtil.IsEmpty(usManager.GetValue("ispending")))
			{
				qbManager.SetIsPending(BoolParser.Parse(usManager.GetValue("ispending")));
			}
			// Each date goes through FormatIsoDate before it reaches the request. This lets the
			// input take any of the formats listed in GetLineItemInputFields, such as MM/dd/yyyy
			// or yyyy-MM-dd.
			if (usManager.GetValue("date") != null)
			{
				qbManager.SetTransactionDate(this.FormatIsoDate(usManager.GetValue("date")));
			}
			if (usManager.GetValue("shipdate") != null)
			{
				qbManager.SetShipDate(this.FormatIsoDate(usManager.GetValue("shipdate")));
			}
			if (usManager.GetValue("duedate") != null)
			{
				qbManager.SetDueDate(this.FormatIsoDate(usManager.GetValue("duedate")));
			}

			// shipmethodid is read here even though only shipmethod is listed among the inputs.
			// When both are given, both setters run.
			if (usManager.GetValue("shipmethod") != null)
			{
				qbManager.SetShipMethodName(usManager.GetValue("shipmethod"));
			}
			if (usManager.GetValue("shipmethodid") != null)
			{
				qbManager.SetShipMethodId(usManager.GetValue("shipmethodid"));
			}
			if (usManager.GetValue("terms") != null)
			{
				qbManager.SetTermsName(usManager.GetValue("terms"));
			}
			if (usManager.GetValue("termsid") != null)
			{
				qbManager.SetTermsId(usManager.GetValue("termsid"));
			}
			if (usManager.GetValue("memo") != null)
			{
				qbManager.SetMemo(usManager.GetValue("memo"));
			}
			// Template, sales tax, class, exchange rate and FOB are all set as Config strings. The
			// same keys are read back by the same Config names in WriteHeaderFields.
			if (usManager.GetValue("template") != null)
			{
				qbManager.Config("TemplateName=" + usManager.GetValue("template"));
			}
			if (usManager.GetValue("templateid") != null)
			{
				qbManager.Config("TemplateId=" + usManager.GetValue("templateid"));
			}
			if (usManager.GetValue("customersalestax") != null)
			{
				qbManager.Config("CustomerSalesTaxName=" + usManager.GetValue("customersalestax"));
			}
			if (usManager.GetValue("customersalestaxid") != null)
			{
				qbManager.Config("CustomerSalesTaxId=" + usManager.GetValue("customersalestaxid"));
			}
			if (usManager.GetValue("class") != null)
			{
				qbManager.Config("ClassName=" + usManager.GetValue("class"));
			}
			if (usManager.GetValue("classid") != null)
			{
				qbManager.Config("ClassId=" + usManager.GetValue("classid"));
			}
			if (usManager.GetValue("exchangerate") != null)
			{
				qbManager.Config("ExchangeRate=" + usManager.GetValue("exchangerate"));
			}
			if (usManager.GetValue("fob") != null)
			{
				qbManager.Config("FOB=" + usManager.GetValue("fob"));
			}
			if (usManager.GetValue("ponumber") != null)
			{
				qbManager.SetPoNumber(usManager.GetValue("ponumber"));
			}
			if (usManager.GetValue("message") != null)
			{
				qbManager.SetCustomerMessage(usManager.GetValue("message"));
			}
			if (usManager.GetValue("messageid") != null)
			{
				qbManager.SetCustomerMessageId(usManager.GetValue("messageid"));
			}
			if (usManager.GetValue("salesrep") != null)
			{
				qbManager.SetSalesRepName(usManager.GetValue("salesrep"));
			}
			if (usManager.GetValue("salesrepid") != null)
			{
				qbManager.SetSalesRepId(usManager.GetValue("salesrepid"));
			}
		}

		//Set the line item values for CreditMemo Add/Update Requests
		protected internal void BuildLineItems(IDocumentModel usManager, CreditMemoRequest qbManager)
		{
			// The method turns the indexed item inputs into line items on qbManager. In mode 1 it
			// edits the lines already on the memo; in mode 0 it rebuilds the lines from scratch.
			// lines holds the original line ids for the delete-absent pass at the end.
			// itemsUpdateAdd collects group line records that are finished after the main loop.
			string[] lines = null;
			LineItemList itemsUpdateAdd = new LineItemList();
			int itemCount = 0;
			if (this.GetQbXmlMode() == 1)
			{
				// Before any line is changed, the ids of the existing lines are saved. The
				// delete-absent pass later compares them against the lines the caller touched, and
				// removals made in the meantime do not change this saved list.
				lines = new string[qbManager.GetLineItemCount()];
				for (int i=0;i<qbManager.GetLineItemCount();i++)
				{
					lines[i] = qbManager.GetLineId(i);
					// Each existing line with a group id is parsed into a LineItemRecord from its
					// XML, using the request's QBXML version as header, and held for the pass
					// after the loop.
					if(!StringUtil.IsEmpty(qbManager.GetItemGroupId(i)))
					{
						LineItemRecord itemgroup = new LineItemRecord();
						itemgroup.SetIndex(1);
						itemgroup.SetHeader(qbManager.GetQbxmlVersion());
						itemgroup.LoadXml(qbManager.GetLineItemXml(i));
						itemsUpdateAdd.Add(itemgroup);
					}

				}
				// In update mode the number of input rows is the number of item_behavior values.
				// Other item fields beyond that count are never read.
				itemCount = usManager.GetCount("item_behavior");
			}
			else if (this.GetQbXmlMode() == 0)
			{
				// In add mode the row count is the largest index count among all properties whose
				// names start with "item". For example, if itemname has 3 values and itemquantity
				// has 2, three rows are processed.
				IPropertyMap checker = usManager.GetPropertyMap();
				string[] temp = checker.FindNames("item*");
				itemCount = 0;
				for (int i = 0; i < temp.Length; i++)
				{
					if (checker.GetIndexCount(temp[i]) > itemCount)
					{
						itemCount = checker.GetIndexCount(temp[i]);
					}
				}
				// Existing lines are cleared so that the lines on the request are exactly the rows
				// added in the loop below.
				qbManager.ClearItemLines();

			}

			FieldSet<string> alreadyUpdate = new FieldSet<string>();
			// updated collects the line ids that were updated or matched, each followed by a
			// comma, for example "12-345,12-346,". The delete-absent pass searches this text.
			string updated = "";
			// For each row, j is the index of the line item the row writes into. It is chosen
			// before any field is set.
			for (int i = 0; i < itemCount; i++)
			{
				string lineId=usManager.GetIndexedValue("itemlineid",i);
				string item=usManager.GetIndexedValue("itemname",i);
				string itemId=usManager.GetIndexedValue("itemid",i);
				string group=usManager.GetIndexedValue("itemgroup",i);
				string groupId=usManager.GetIndexedValue("itemgroupid",i);
				string description=usManager.GetIndexedValue("itemdescription",i);
				string measure=usManager.GetIndexedValue("itemunitofmeasure",i);
				string percent=usManager.GetIndexedValue("itemratepercent",i);
				string itemclass=usManager.GetIndexedValue("itemclass",i);
				string itemclassid=usManager.GetIndexedValue("itemclassid",i);
				string service=usManager.GetIndexedValue("itemservicedate",i);
				string account=usManager.GetIndexedValue("itemoverrideaccount",i);
				string accountId=usManager.GetIndexedValue("itemoverrideaccountid",i);
				string rate=usManager.GetIndexedValue("itemrate",i);
				// A trailing percent sign is removed from the rate, so "15%" is passed on as "15".
				if(!StringUtil.IsEmpty(rate)&&rate.EndsWith("%"))
				{
					rate=rate.Substring(0, rate.Length - 1);
				}
				string amount=usManager.GetIndexedValue("itemamount",i);
				string taxcode=usManager.GetIndexedValue("itemtaxcode",i);
				string taxcodeid=usManager.GetIndexedValue("itemtaxcodeid",i);
				string pricelevel=usManager.GetIndexedValue("itempricelevel",i);
				string pricelevelid=usManager.GetIndexedValue("itempricelevelid",i);
				string other1=usManager.GetIndexedValue("itemother1",i);
				string other2=usManager.GetIndexedValue("itemother2",i);
				string quantity=usManager.GetIndexedValue("itemquantity",i);
				string sitetid=usManager.GetIndexedValue("iteminventorysiteid",i);
				string siteName=usManager.GetIndexedValue("iteminventorysitename",i);
				string serial=usManager.GetIndexedValue("itemserialnumber",i);
				string lot=usManager.GetIndexedValue("itemlotnumber",i);
				string behavior = usManager.GetIndexedValue("item_behavior",i);
				if (!alreadyUpdate.Contains(lineId))
				{
					alreadyUpdate.Add(lineId);
				}
				// j starts as the row index, which is correct in add mode, where row i creates
				// line i. Update mode replaces it below with the index of the new or matched line.
				int j = i;
				if (this.GetQbXmlMode() == 1)
				{
					// In update mode every row must say whether it adds, deletes or updates a
					// line. A missing behavior stops the whole request with an exception.
					if (StringUtil.IsEmpty(behavior))
					{
						throw new QbxmlException("The item_behavior must be specified for Update items.");
					}
					// When any of group, group id or line id is present, SyncLineItems is
					// consulted with the held group records. If it returns true, this row is fully
					// handled there and no line field is set here.
					if (!(StringUtil.IsEmpty(group) && (StringUtil.IsEmpty(groupId)) && (StringUtil.IsEmpty(lineId))))
					{
						if (this.SyncLineItems(itemsUpdateAdd, 1, usManager, i))
						{
							continue;
						}
					}
					// ADD adds a new line at the end and marks its line id as "-1". For example,
					// with 4 existing lines, j becomes 4 and the line count becomes 5.
					if (behavior.ToUpper().Equals("ADD"))
					{
						lineId="-1";
						j=qbManager.GetLineItemCount();
						qbManager.AddLineItem();
					}
					else if (!StringUtil.IsEmpty(lineId))
					{
						// A non-ADD row needs a line id. The id is recorded in updated, and the
						// loop below finds the matching line index.
						updated =  updated + lineId+",";
						int h;
						for (h = 0; h < qbManager.GetLineItemCount(); h++)
						{
							if (lineId.Equals(qbManager.GetLineId(h)))
							{
								j = h;
								break;
							}
						}
						// h reaches the line count only when the search found no match without
						// breaking, so an unknown line id raises an exception instead of editing
						// the wrong line.
						if (h == qbManager.GetLineItemCount())
						{
							throw new QbxmlException("The line item of lineid " + lineId + " can not be found.");
						}
					}
					else
					{
						throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
					}
					// DELETE removes the matched line and skips every field setter below. Lines
					// after it move down one index, and later rows find their lines again by id,
					// not by position.
					if (behavior.ToUpper().Equals("DELETE"))
					{
						qbManager.RemoveItemLine(j);
						continue;
					}
					// For UPDATE, any item or group reference the row leaves null is filled from
					// the existing line. The branch chosen below then still has a reference to
					// write. An empty string is not null, so it does not trigger this fill.
					if (behavior.ToUpper().Equals("UPDATE"))
					{
						if (group == null)
						{
							group = qbManager.GetItemGroupName(j);
						}
						if (groupId == null)
						{
							groupId = qbManager.GetItemGroupId(j);
						}
						if (item == null)
						{
							item = qbManager.GetItemName(j);
						}
						if (itemId == null)
						{
							itemId = qbManager.GetItemId(j);
						}
					}
					// The line id is written onto the target line: "-1" for an added line, or the
					// matched id for an update. A behavior other than ADD, UPDATE or DELETE that
					// has a line id also reaches this point and edits the matched line.
					qbManager.SetItemLineId(j, lineId);
				}
				else if (this.GetQbXmlMode() == 0)
				{
					// In add mode each row appends a new line, so after ClearItemLines, row i
					// always writes to index i.
					qbManager.AddLineItem();
				}
				
				// isItem is true when a group name or group id is present, and this selects the
				// group branch. It stays false otherwise, including when no item reference is
				// given at all.
				bool isItem = false;

				if (!StringUtil.IsEmpty(group) || (!StringUtil.IsEmpty(groupId)))
				{
					isItem = true;
				}
				else if(!StringUtil.IsEmpty(item) || (!StringUtil.IsEmpty(itemId)))
				{
					isItem = false;
				}

				// Quantity and unit of measure are written for both group lines and item lines.
				if (!StringUtil.IsEmpty(quantity))
				{
					qbManager.SetItemQuantity(j, quantity);
				}

				// HasRequestValue decides which optional fields are written, while required
				// references use IsEmpty. The two checks may differ for some inputs.
				if (this.HasRequestValue(measure))
				{
					qbManager.SetItemUnitOfMeasure(j, measure);
				}

				// A group line receives only its group references. Descriptions, rates, amounts
				// and other per-item fields are written only on the item branch.
				if (isItem)
				{
					if (!StringUtil.IsEmpty(group))
					{
						qbManager.SetItemGroupName(j, group);
					}
					if (!StringUtil.IsEmpty(groupId))
					{
						qbManager.SetItemGroupId(j, groupId);
					}
				}
				else
				{
					if (!StringUtil.IsEmpty(item))
					{
						qbManager.SetItemName(j, item);
					}
					if (!StringUtil.IsEmpty(itemId))
					{
						qbManager.SetItemId(j, itemId);
					}

					if (this.HasRequestValue(description))
					{
						qbManager.SetItemDescription(j, description);
					}

					if (this.HasRequestValue(itemclass))
					{
						qbManager.SetItemClassName(j, itemclass);
					}
					if (this.HasRequestValue(itemclassid))
					{
						qbManager.SetItemClassId(j, itemclassid);
					}
					if (this.HasRequestValue(service))
					{
						qbManager.SetItemServiceDate(j, FormatIsoDate(service));
					}
					if (this.HasRequestValue(account))
					{
						qbManager.SetItemOverrideAccountName(j, account);
					}
					if (this.HasRequestValue(accountId))
					{
						qbManager.SetItemOverrideAccountId(j, accountId);
					}
					// An explicit amount is written only when no rate percent is given, so when
					// both are supplied the percentage is applied and the amount is not set.
					if (!StringUtil.IsEmpty(amount) && StringUtil.IsEmpty(percent))
					{
						qbManager.SetItemAmount(j, amount);
					}
					if (this.HasRequestValue(taxcode))
					{
						qbManager.SetItemTaxCodeName(j, taxcode);
					}
					if (this.HasRequestValue(taxcodeid))
					{
						qbManager.SetItemTaxCodeId(j, taxcodeid);
					}
					if (this.HasRequestValue(other1))
					{
						qbManager.SetItemOther1(j, other1);
					}
					if (this.HasRequestValue(other2))
					{
						qbManager.SetItemOther2(j, other2);
					}
					// Inventory site, serial number and lot number have no typed setters and are
					// written as indexed Config keys. For example, j = 2 gives
					// "LineItems[2].InventorySiteId=...". WriteLineItems reads the same keys back.
					if (this.HasRequestValue(sitetid))
					{
						qbManager.Config("LineItems[" + j + "].InventorySiteId=" + sitetid);
					}
					if (this.HasRequestValue(siteName))
					{
						qbManager.Config("LineItems[" + j + "].InventorySiteName=" + siteName);
					}
					if (this.HasRequestValue(serial))
					{
						qbManager.Config("LineItems[" + j + "].SerialNumber=" + serial);
					}
					if (this.HasRequestValue(lot))
					{
						qbManager.Config("LineItems[" + j + "].LotNumber=" + lot);
					}

					// Only one pricing input is applied, in this order: rate, then rate percent,
					// then price level name, then price level id. For example, a row with both
					// rate and price level sets only the rate.
					if (!StringUtil.IsEmpty(rate))
					{
						qbManager.SetItemRate(j, rate);

					}
					else if (!StringUtil.IsEmpty(percent))
					{
						qbManager.SetItemRatePercent(j, percent);

					}
					else if (!StringUtil.IsEmpty(pricelevel))
					{
						qbManager.SetItemPriceLevelName(j, pricelevel);
					}
					else if (!StringUtil.IsEmpty(pricelevelid))
					{
						qbManager.SetItemPriceLevelId(j, pricelevelid);
					}
				}

				// For an UPDATE row with no amount or percent, the amount is recalculated from the
				// line's current rate and quantity. For example, rate 2.50 and quantity 4 give
				// FormatAmount(10.0). A negative result from ParseAmountOrNegative for either
				// value skips the recalculation.
				if (this.GetQbXmlMode() == 1 && behavior.ToUpper().Equals("UPDATE"))
				{
					if (StringUtil.IsEmpty(amount) && (StringUtil.IsEmpty(percent)))
					{
						double line_rate = 0;
						double line_qty = 0;
						line_rate = this.ParseAmountOrNegative(qbManager.GetItemRate(j));
						line_qty = this.ParseAmountOrNegative(qbManager.GetItemQuantity(j));
						if (line_rate >= 0 && line_qty >= 0)
						{
							qbManager.SetItemAmount(j, this.FormatAmount(line_rate * line_qty));
						}
					}
				}
			}

			// After all rows are handled, the held group records are written back. A record whose
			// group line id is "-1" gets a new line at the end, and any other record sets the item
			// id on the line with the matching id. Each matched id is also added to updated.
			if (this.GetQbXmlMode() == 1)
			{
				for (int i = 0; i < itemsUpdateAdd.GetSize(); i++)
				{
					int j = qbManager.GetLineItemCount();
					LineItemRecord temp = (LineItemRecord)itemsUpdateAdd.GetAt(i);
					string fougID = temp.GetGroupLineId();
					if (fougID.Equals("-1"))
					{
						qbManager.AddLineItem();
						qbManager.SetItemId(j, temp.GetSummary());
					}
					else
					{
						updated = updated + fougID + ",";
						// The search covers only the lines that existed before this record,
						// because j was read from the line count at the start of the iteration.
						for (int h = 0; h < j; h++)
						{
							if (fougID.Equals(qbManager.GetLineId(h)))
							{
								qbManager.SetItemId(h, temp.GetSummary());
								break;
							}
						}
					}
				}
				// When deleteabsentlines contains "creditmemolineitems" (compared in lower case),
				// each originally saved line id that does not appear in updated is removed. Lines
				// added in this request are not in the saved list, so they are never removed here.
				if (this.GetQbXmlMode() == 1 && !StringUtil.IsEmpty(usManager.GetValue("deleteabsentlines")))
				{
					string option = usManager.GetValue("deleteabsentlines").ToLower();
					if (option.Contains("creditmemolineitems"))
					{
						for (int i = 0; i < lines.Length; i++)
						{
							string lineId = lines[i];
							// The check looks for the id as text anywhere in updated, the
							// comma-separated list of ids that were touched.
							if (updated.IndexOf(lineId) == -1)
							{
								for (int j = 0; j < qbManager.GetLineItemCount(); j++)
								{
									if (lineId.Equals(qbManager.GetLineId(j)))
									{
										qbManager.RemoveItemLine(j);
										break;
									}
								}
							}
						}
					}
				}
				// An update may not leave the memo with zero lines, whether the lines went through
				// DELETE rows or through the delete-absent pass. This check runs after both.
				if (qbManager.GetLineItemCount() == 0)
				{
					throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
				}
			}
		}

		//Set the custom fields for CreditMemo Add/Update Requests
		protected internal void BuildCustomFields(IDocumentModel usManager, CreditMemoRequest qbManager)
		{
			// The custom field pairs come from indexed customfield_name and customfield_value
			// inputs. The return elements are limited to TxnID, EditSequence and DataExtRet before
			// any Get call.
			int count = usManager.GetCount("customfield_name");
			bool custom = false;
			qbManager.Config("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			// Get is called with the current transaction id only when custom field names were
			// supplied. The setters then act on the result of that call.
			if (count > 0)
			{
				qbManager.Get(qbManager.GetTransactionId());
			}
			for (int i = 0; i < count; i++)
			{
				string part = usManager.GetIndexedValue("customfield_name",i);
				// A row with an empty name is skipped, and its value is ignored.
				if (!StringUtil.IsEmpty(part))
				{
					string value = usManager.GetIndexedValue("customfield_value",i);
					// A missing value is sent as an empty string, so a name without a value is
					// still written.
					value = value != null ? value : "";
					qbManager.SetCustomField(part,value);
					custom = true;
				}
			}
			// A second Get runs only when at least one custom field was actually set. When every
			// name was empty, no second call is made.
			if (custom)
			{
				qbManager.Get(qbManager.GetTransactionId());
			}
			// The base class handles the remaining custom field inputs after the pairs above.
			base.AddCreditMemoCustomFields(usManager, qbManager);
		}

		//the overloaded function will format the response for CreditMemo in QBXMl format.
		protected internal void WriteResponse(IDocumentModel usManager, CreditMemoRequest qbManager)
		{
			// An empty exclusion set means "write everything", because WriteHeaderFields treats a
			// count of zero as no filter.
			this.WriteResponseFields(usManager, qbManager, new FieldSet<string>());
		}
		//Set the output for the CreditMemo request.
		protected internal void WriteResponseFields(IDocumentModel usManager, CreditMemoRequest qbManager, FieldSet<string> excludedParameters)
		{
		  // An empty nextRows value is passed on as the rows@next value of every row that is
		  // emitted.
		  this.WriteResponseRows(usManager, qbManager, "", excludedParameters);
		}

		//Set the output for the CreditMemo request.
		protected internal void WriteResponseRows(IDocumentModel usManager, CreditMemoRequest qbManager, string nextRows, FieldSet<string> excludedParameters)
		{
		  try
		  {
		  // The raw response is logged before any field is read, so it is logged even if writing
		  // the rows fails later.
		  this.LogResponse(usManager, qbManager);
		  string type = usManager.GetValue("outputitem");
		  // outputitem picks the row layout. "lineitem" emits one row per line item, and per group
		  // child line; "linkedtxn" emits one row per linked transaction. Any other value emits a
		  // single row holding the header and all lines.
		  if (!StringUtil.IsEmpty(type) && type.Equals("lineitem"))
		  {
			this.WriteLineItems(usManager, qbManager, true, nextRows, excludedParameters);
		  }
		  else if (!StringUtil.IsEmpty(type) && type.Equals("linkedtxn"))
		  {
			this.WriteLinkedTransactions(usManager, qbManager, true, nextRows, excludedParameters);
		  }
		  else
		  {
			// In the single-row layout, oneRowPerItem is false, so WriteLineItems writes the
			// indexed fields without emitting rows. Only this one NextRow call emits the row.
			this.WriteHeaderFields(usManager, qbManager, excludedParameters);
			this.WriteLineItems(usManager, qbManager, false, nextRows, excludedParameters);
			usManager.SetValue("rows@next", nextRows);
			usManager.NextRow();
		  }
		}
		catch (Exception exception)
		{
		  // Any failure while writing is rethrown as a QbxmlException that wraps the original
		  // exception.
		  throw new QbxmlException(exception);
		}
	  }
	  /// <summary>
	  /// The method copies header values from the request into the document model. With an empty
	  /// set, every field is written; otherwise only fields whose element names are in the set are
	  /// written. It runs once per emitted row, so per-row layouts repeat the header on each row.
	  /// </summary>
	  private void WriteHeaderFields(IDocumentModel usManager, CreditMemoRequest qbManager, FieldSet<string> excludedParameters)
	  {
		int count = excludedParameters.GetCount();
		// Each block writes its id and name pair together under one element name. For example,
		// "CustomerRef" controls both customerid and customername.
		if ((count == 0) || excludedParameters.Contains("ARAccountRef"))
		{
		  usManager.SetValue("accountsreceivableid", qbManager.GetArAccountName());
		  usManager.SetValue("accountsreceivable", qbManager.GetArAccountId());
		}
		if ((count == 0) || excludedParameters.Contains("CustomerRef"))
		{
		  usManager.SetValue("customerid", qbManager.GetCustomerId());
		  usManager.SetValue("customername", qbManager.GetCustomerName());
		}
		if ((count == 0) || excludedParameters.Contains("ShipMethodRef"))
		{
		  usManager.SetValue("shipmethodid", qbManager.GetShipMethodId());
		  usManager.SetValue("shipmethod", qbManager.GetShipMethodName());
		}
		if ((count == 0) || excludedParameters.Contains("TermsRef"))
		{
		  usManager.SetValue("termsid", qbManager.GetTermsId());
		  usManager.SetValue("terms", qbManager.GetTermsName());
		}
		if ((count == 0) || excludedParameters.Contains("CustomerMsgRef"))
		{
		  usManager.SetValue("messageid", qbManager.GetCustomerMessageId());
		  usManager.SetValue("message", qbManager.GetCustomerMessage());
		}
		if ((count == 0) || excludedParameters.Contains("ItemSalesTaxRef"))
		{
		  usManager.SetValue("taxitemid", qbManager.GetTaxItemId());
		  usManager.SetValue("taxitem", qbManager.GetTaxItemName());
		}
		if ((count == 0) || excludedParameters.Contains("TemplateRef"))
		{
		  usManager.SetValue("templateid", qbManager.Config("TemplateId"));
		  usManager.SetValue("template", qbManager.Config("TemplateName"));
		}
		if ((count == 0) || excludedParameters.Contains("CustomerSalesTaxCodeRef"))
		{
		  usManager.SetValue("customersalestaxid", qbManager.Config("CustomerSalesTaxId"));
		  usManager.SetValue("customersalestax", qbManager.Config("CustomerSalesTaxName"));
		}
		if ((count == 0) || excludedParameters.Contains("ClassRef"))
		{
		  usManager.SetValue("classid", qbManager.Config("ClassId"));
		  usManager.SetValue("class", qbManager.Config("ClassName"));
		}
		if ((count == 0) || excludedParameters.Contains("SalesRepRef"))
		{
		  usManager.SetValue("salesrepid", qbManager.GetSalesRepId());
		  usManager.SetValue("salesrep", qbManager.GetSalesRepName());
		}
		if ((count == 0) || excludedParameters.Contains("LinkedTxn"))
		{
		  int count1 = qbManager.GetLinkedTxnCount();
		  usManager.SetValue("transactioncount", count1 + "");
		}
		if ((count == 0) || excludedParameters.Contains("CreditMemoLineRet"))
		{
		  int itemCount = qbManager.GetLineItemCount();
		  usManager.SetValue("itemcount", itemCount + "");
		}
		if ((count == 0) || excludedParameters.Contains("TxnID"))
		{
		  usManager.SetValue("id", qbManager.GetTransactionId());
		}
		if ((count == 0) || excludedParameters.Contains("RefNumber"))
		{
		  usManager.SetValue("referencenumber", qbManager.GetRefNumber());
		}
		// includelinkedtxns is written with no filter check, so it appears even when the set lists
		// other fields.
		usManager.SetValue("includelinkedtxns", "" + qbManager.GetIncludeLinkedTxns());
		if ((count == 0) || excludedParameters.Contains("IsToBePrinted"))
		{
		  usManager.SetValue("istobeprinted", "" + qbManager.GetIsToBePrinted());
		}
		if ((count == 0) || excludedParameters.Contains("IsToBeEmailed"))
		{
		  usManager.SetValue("istobeemailed", qbManager.Config("IsToBeEmailed"));
		}
		if ((count == 0) || excludedParameters.Contains("IsTaxIncluded"))
		{
		  usManager.SetValue("istaxincluded", qbManager.Config("IsTaxIncluded"));
		}
		if ((count == 0) || excludedParameters.Contains("Memo"))
		{
		  usManager.SetValue("memo", qbManager.GetMemo());
		}
		if ((count == 0) || excludedParameters.Contains("PONumber"))
		{
		  usManager.SetValue("ponumber", qbManager.GetPoNumber());
		}
		if ((count == 0) || excludedParameters.Contains("IsPending"))
		{
		  usManager.SetValue("ispending", "" + qbManager.GetIsPending());
		}
		if ((count == 0) || excludedParameters.Contains("CreditMemoLineRet"))
		{
		  usManager.SetValue("itemcount", qbManager.GetLineItemCount() + "");
		}
		if ((count == 0) || excludedParameters.Contains("SalesTaxTotal"))
		{
		  usManager.SetValue("tax", qbManager.GetSalesTaxTotal());
		}
		if ((count == 0) || excludedParameters.Contains("SalesTaxPercentage"))
		{
		  usManager.SetValue("taxpercent", qbManager.Config("SalesTaxPercentage"));
		}
		if ((count == 0) || excludedParameters.Contains("TotalAmount"))
		{
		  usManager.SetValue("amount", qbManager.GetTotalAmount() + "");
		}
		if ((count == 0) || excludedParameters.Contains("Subtotal"))
		{
		  usManager.SetValue("subtotal", qbManager.GetSubtotal() + "");
		}
		if ((count == 0) || excludedParameters.Contains("FOB"))
		{
		  usManager.SetValue("fob", qbManager.Config("FOB"));
		}
		if ((count == 0) || excludedParameters.Contains("ExchangeRate"))
		{
		  usManager.SetValue("exchangerate", qbManager.Config("ExchangeRate"));
		}
		if ((count == 0) || excludedParameters.Contains("CreditRemaining"))
		{
		  usManager.SetValue("creditremaining", qbManager.Config("CreditRemaining"));
		}
		if ((count == 0) || excludedParameters.Contains("EditSequence"))
		{
		  usManager.SetValue("editsequence", qbManager.Config("EditSequence"));
		}
		if ((count == 0) || excludedParameters.Contains("TxnNumber"))
		{
		  usManager.SetValue("txnnumber", qbManager.Config("TransactionNumber"));
		}
		if ((count == 0) || excludedParameters.Contains("BillAddress"))
		{
		  this.ExtractAddressFields(usManager, "billing", qbManager.GetBillingAddress());
		}
		if ((count == 0) || excludedParameters.Contains("ShipAddress"))
		{
		  this.ExtractAddressFields(usManager, "shipping", qbManager.GetShippingAddress());
		}
		// Dates and timestamps are written only when non-empty, so an empty value never overwrites
		// an earlier value in the model.
		if (((count == 0) || excludedParameters.Contains("TxnDate")) && !StringUtil.IsEmpty(qbManager.GetTransactionDate()))
		{
		  usManager.SetValue("date", qbManager.GetTransactionDate());
		}
		if (((count == 0) || excludedParameters.Contains("ShipDate")) && !StringUtil.IsEmpty(qbManager.GetShipDate()))
		{
		  usManager.SetValue("shipdate", qbManager.GetShipDate());
		}
		if (((count == 0) || excludedParameters.Contains("DueDate")) && !StringUtil.IsEmpty(qbManager.GetDueDate()))
		{
		  usManager.SetValue("duedate", qbManager.GetDueDate());
		}
		if (((count == 0) || excludedParameters.Contains("TimeCreated")) && !StringUtil.IsEmpty(qbManager.Config("TimeCreated")))
		{
		  usManager.SetValue("timecreated", qbManager.Config("TimeCreated"));
		}
		if (((count == 0) || excludedParameters.Contains("TimeModified")) && !StringUtil.IsEmpty(qbManager.Config("TimeModified")))
		{
		  usManager.SetValue("timemodified", qbManager.Config("TimeModified"));
		}
		// Custom fields are taken from the response XML, not from the typed properties, and are
		// always added last.
		this.AddCustomFieldsFromXml(usManager, qbManager.GetResponseAggregate());
	  }
	  /// <summary>
	  /// The method writes each linked transaction as "#" fields. When oneRowPerItem is true, each
	  /// transaction gets the header fields and its own row.
	  /// </summary>
	  private void WriteLinkedTransactions(IDocumentModel usManager, CreditMemoRequest qbManager, bool oneRowPerItem, string nextRows, FieldSet<string> excludedParameters)
	  {
		for (int i = 0; i < qbManager.GetLinkedTxnCount(); i++)
		{
		  usManager.SetValue("transactionid#", qbManager.GetLinkedTxnId(i) + "");
		  if (!StringUtil.IsEmpty(qbManager.GetLinkedTxnDate(i)))
		  {
			usManager.SetValue("transactiondate#", qbManager.GetLinkedTxnDate(i));
		  }
		  usManager.SetValue("transactionlinktype#", qbManager.GetLinkedTxnLinkType(i) + "");
		  usManager.SetValue("transactionreferencenumber#", qbManager.GetLinkedTxnRefNumber(i) + "");
		  usManager.SetValue("transactiontype#", qbManager.GetLinkedTxnType(i) + "");
		  usManager.SetValue("transactionamount#", qbManager.GetLinkedTxnAmount(i) + "");
		  // With oneRowPerItem false, no row is emitted here, and the values stay in the model
		  // until the caller emits the row.
		  if (oneRowPerItem)
		  {
			this.WriteHeaderFields(usManager, qbManager, excludedParameters);
			usManager.SetValue("rows@next", nextRows);
			usManager.NextRow();
		  }
		}
	  }
	  /// <summary>
	  /// The method writes each line's fields into the model. A line with a group name is expanded
	  /// from its XML into its child lines. With oneRowPerItem true, one row is emitted for the
	  /// group line itself and one for each child line.
	  /// </summary>
	  private void WriteLineItems(IDocumentModel usManager, CreditMemoRequest qbManager, bool oneRowPerItem, string nextRows, FieldSet<string> excludedParameters)
	  {
		string percent;
		for (int i = 0; i < qbManager.GetLineItemCount(); i++)
		{
		  usManager.SetValue("itemid#", qbManager.GetItemId(i));
		  usManager.SetValue("itemlineid#", qbManager.GetLineId(i));
		  usManager.SetValue("itemunitofmeasure#", qbManager.GetItemUnitOfMeasure(i));
		  usManager.SetValue("itemratepercent#", qbManager.GetItemRatePercent(i));
		  usManager.SetValue("itemclass#", qbManager.GetItemClassName(i));
		  usManager.SetValue("itemclassid#", qbManager.GetItemClassId(i));
		  usManager.SetValue("itemservicedate#", qbManager.GetItemServiceDate(i));
		  usManager.SetValue("itemoverrideaccount#", qbManager.GetItemOverrideAccountName(i));
		  usManager.SetValue("itemoverrideaccountid#", qbManager.GetItemOverrideAccountId(i));
		  usManager.SetValue("itemname#", qbManager.GetItemName(i));
		  usManager.SetValue("itemgroup#", qbManager.GetItemGroupName(i));
		  usManager.SetValue("itemgroupid#", qbManager.GetItemGroupId(i));
		  usManager.SetValue("itemquantity#", qbManager.GetItemQuantity(i));
		  // As on input, a trailing percent sign is removed from the rate, so "15%" is written as
		  // "15".
		  percent = qbManager.GetItemRate(i);
		  if (!StringUtil.IsEmpty(percent) && percent.EndsWith("%"))
		  {
			percent = percent.Substring(0, percent.Length - 1);
		  }
		  usManager.SetValue("itemrate#", percent);
		  usManager.SetValue("itemdescription#", qbManager.GetItemDescription(i));
		  usManager.SetValue("itemtaxcode#", qbManager.GetItemTaxCodeName(i));
		  usManager.SetValue("itemtaxcodeid#", qbManager.GetItemTaxCodeId(i));
		  usManager.SetValue("itemother1#", qbManager.GetItemOther1(i));
		  usManager.SetValue("itemother2#", qbManager.GetItemOther2(i));
		  usManager.SetValue("iteminventorysiteid#", qbManager.Config("LineItems[" + i + "].InventorySiteId"));
		  usManager.SetValue("iteminventorysitename#", qbManager.Config("LineItems[" + i + "].InventorySiteName"));
		  usManager.SetValue("itemserialnumber#", qbManager.Config("LineItems[" + i + "].SerialNumber"));
		  usManager.SetValue("itemlotnumber#", qbManager.Config("LineItems[" + i + "].LotNumber"));
		  usManager.SetValue("ItemUOMSetListID#", qbManager.Config("LineItems.OverrideUOMSetId[" + i + "]"));
		  usManager.SetValue("ItemUOMSetFullName#", qbManager.Config("LineItems.OverrideUOMSetName[" + i + "]"));
		  // Only lines with a non-empty group name are parsed as groups. All other lines take the
		  // plain path in the else branch below.
		  string group = qbManager.GetItemGroupName(i);
		  if (!StringUtil.IsEmpty(group))
		  {
			LineItemRecord itemgroup = new LineItemRecord();
			itemgroup.SetIndex(1);
			itemgroup.SetHeader(qbManager.GetQbxmlVersion());
			itemgroup.LoadXml(qbManager.GetLineItemXml(i));
			// The group's own row shows the record's caption as its amount, and its custom fields
			// come from ExtractDataExtXml using the caller's customFieldMode.
			usManager.SetValue("itemamount#", itemgroup.GetCaption());
			usManager.SetValue("itemcustomfields#", this.ExtractDataExtXml(usManager, qbManager.GetLineItemXml(i), true, usManager.GetValue("customFieldMode")));
			if (oneRowPerItem)
			{
			  this.WriteHeaderFields(usManager, qbManager, excludedParameters);
			  usManager.SetValue("rows@next", nextRows);
			  usManager.NextRow();
			}
			// Each child line overwrites the same "#" fields that were set for the group line,
			// while itemgroup# and itemgroupid# keep the group's values. In the per-row layout
			// every child therefore becomes its own row under that group.
			for (int j = 0; j < itemgroup.GetLineCount(); j++)
			{
			  usManager.SetValue("itemamount#", itemgroup.GetLineAmount(j));
			  usManager.SetValue("itemid#", itemgroup.GetLineItemId(j));
			  usManager.SetValue("itemlineid#", itemgroup.GetLineId(j));
			  usManager.SetValue("itemunitofmeasure#", itemgroup.GetLineUnitOfMeasure(j));
			  usManager.SetValue("itemratepercent#", itemgroup.GetItemIcon(j));
			  usManager.SetValue("itemclass#", itemgroup.GetItemUnit(j));
			  usManager.SetValue("itemclassid#", itemgroup.GetLineClassId(j));
			  usManager.SetValue("itemservicedate#", itemgroup.GetItemTooltip(j));
			  usManager.SetValue("itemoverrideaccount#", itemgroup.GetItemColor(j));
			  usManager.SetValue("itemoverrideaccountid#", itemgroup.GetLineOverrideAccountId(j));
			  usManager.SetValue("itemname#", itemgroup.GetLineItemName(j));
			  usManager.SetValue("itemgroup#", itemgroup.GetGroupName());
			  usManager.SetValue("itemgroupid#", itemgroup.GetGroupId());
			  usManager.SetValue("itemquantity#", itemgroup.GetLineQuantity(j));
			  percent = itemgroup.GetLineRate(j);
			  if (!StringUtil.IsEmpty(percent) && (percent.EndsWith("%")))
			  {
				percent = percent.Substring(0, percent.Length - 1);
			  }
			  usManager.SetValue("itemrate#", percent);
			  usManager.SetValue("itemdescription#", itemgroup.GetLineDescription(j));
			  usManager.SetValue("itemtaxcode#", itemgroup.GetItemGroup(j));
			  usManager.SetValue("itemtaxcodeid#", itemgroup.GetLineTaxCodeId(j));
			  usManager.SetValue("itemother1#", itemgroup.GetLineOther1(j));
			  usManager.SetValue("itemother2#", itemgroup.GetLineOther2(j));
			  usManager.SetValue("itemcustomfields#", this.GetCustomFieldXml(usManager, itemgroup.GetLineXml(j)));
			  usManager.SetValue("ItemIsGetPrintItemsInGroup#", "" + itemgroup.IsReady());
			  if (oneRowPerItem)
			  {
				this.WriteHeaderFields(usManager, qbManager, excludedParameters);
				usManager.SetValue("rows@next", nextRows);
				usManager.NextRow();
			  }
			}
		  }
		  else
		  {
			// A plain line takes its amount and custom fields straight from the request. It gets
			// one row when oneRowPerItem is true.
			usManager.SetValue("itemcustomfields#", this.GetCustomFieldXml(usManager, qbManager.GetLineItemXml(i)));
			usManager.SetValue("itemamount#", qbManager.GetItemAmount(i));
			if (oneRowPerItem)
			{
			  this.WriteHeaderFields(usManager, qbManager, excludedParameters);
			  usManager.SetValue("rows@next", nextRows);
			  usManager.NextRow();
			}
		  }
		}
	  }
	  /// <summary>
	  /// The request is logged only when a logfile is given. The label follows GetQbXmlMode:
	  /// "Update" for 1, "Add" for 0, and the type name for any other mode.
	  /// </summary>
	  protected internal void LogRequest(IDocumentModel usManager, CreditMemoRequest qbManager)
	  {
		string logFile = usManager.GetValue("logfile");
		if (!StringUtil.IsEmpty(logFile))
		{
		  string log;
		  log = "";
		  if (this.GetQbXmlMode() == 1)
		  {
		log = log + "Update request:\r\n" + qbManager.GetRequestAggregate() + "\r\n";
		  }
		  else if (this.GetQbXmlMode() == 0)
		  {
			log = log + "Add request:\r\n" + qbManager.GetRequestAggregate() + "\r\n";
		  }
		  else
		  {
			log = log + StringUtil.GetTypeName(this) + " request sent]\r\n";
		  }
		  // Both log methods write at level 3 and prefix the text with a line break, so entries in
		  // the same file stay on separate lines.
		  Logger.ForFile(logFile).Write(3, "\r\n" + log);
		}
	  }
	  /// <summary>
	  /// The response is logged in full from GetResponseAggregate whenever a logfile is set.
	  /// WriteResponseRows calls this before writing any field.
	  /// </summary>
	  protected internal void LogResponse(IDocumentModel usManager, CreditMemoRequest qbManager)
	  {
		string logFile = usManager.GetValue("logfile");
		if (!StringUtil.IsEmpty(logFile))
		{
		  Logger.ForFile(logFile).Write(3, "\r\nResponse:\r\n" + "" + qbManager.GetResponseAggregate());
		}
	  }
	  /// <summary>
	  /// The static constructor runs before the class is first used, so OutputFields and
	  /// OutputFieldsBase are filled before any instance reads them. It builds OutputFieldsBase
	  /// first, because OutputFields is built from it.
	  /// </summary>
	  static CreditMemoQbxml()
	  {
		OutputFieldsBase =
			"<output name=referencenumber            desc='Transaction reference number.'/>"+
			"<output name=id                       desc='The transaction ID.'/>"+
			"<output name=customername             desc='Customer name this transaction is recorded under.'/>"+
			"<output name=date                     desc='The transaction date.'/>"+
			"<output name=shipmethod               desc='The shipping method.'/>"+
			"<output name=shipdate                 desc='The shipping date.'/>"+
			"<output name=memo                     desc='A memo regarding this transaction.'/>"+
			"<output name=amount                   desc='Total amount for this transaction.'/>"+
			"<output name=fob                      desc='Freight on board.'/>"+
			"<output name=template                 desc='The name of an existing template to apply to the transaction.'/>"+
			"<output name=templateid               desc='The ID of an existing template to apply to the transaction.'/>"+
			"<output name=customersalestax         desc='Reference to sales tax information for the customer.'/>"+
			"<output name=customersalestaxid       desc='Reference to sales tax information for the customer.'/>"+
			"<output name=class                    desc='A reference to the class of transaction.'/>"+
			"<output name=classid                  desc='A reference to the class of transaction.'/>"+
			"<output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/>"+
			"<output name=message                  desc='A message to the customer.'/>"+
			"<output name=salesrep                 desc='Reference to (initials of) sales rep.'/>"+
			QbRequestWriter.BuildAddressOutputTags("billing", "CreditMemo", "billing ")+
			QbRequestWriter.BuildAddressOutputTags("shipping", "CreditMemo", "shipping ")+
			"<output name=subtotal                 desc='The gross subtotal. This does not include tax/amount already paid.'/>"+
			"<output name=tax                      desc='Total sales tax applied to this transaction.'/>"+
			"<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>"+
			"<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>"+
			"<output name=taxpercent               desc='Percentage charged for sales tax.'/>"+
			"<output name=itemcount                desc='The count of line items.'/>"+
			"<output name=itemid#                  desc='The item ID.'/>"+
			"<output name=itemlineid#              desc='Identification number of the transaction line, used for Updates.'/>"+
			"<output name=itemname#                desc='The name of the item.'/>"+
			"<output name=itemgroup#               desc='The item group name. Reference to a group of line items this item is a part of.'/>"+
			"<output name=itemdescription#         desc='A description of the item.'/>"+
			"<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>"+
			"<output name=itemratepercent#         desc='A markup or discount percentage.'/>"+
			"<output name=itemclass#               desc='Reference to the class of the item.'/>"+
			"<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>"+
			"<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>"+
			"<output name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>"+
			"<output name=itemrate#                desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>"+
			"<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>"+
			"<output name=itempricelevel#          desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>"+
			"<output name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
			"<output name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
			"<output name=itemamount#              desc='Total amount for this item.'/>"+
			"<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>"+
			"<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>"+
			"<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>"+
			"<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>"+
			QbRequestWriter.ItemCustomFieldsOutputSpec;
		// OutputFields adds the linked transaction outputs, the extra header outputs and the
		// custom field spec to the base list. OutputFieldsBase is kept as its own field without
		// these additions.
		OutputFields = OutputFieldsBase + QbRequestWriter.LinkedTransactionOutputSpec +
			"<output name=ispending                desc='Transaction status (whether this transaction has been completed or it is still pending).'/>"+
			"<output name=ponumber                 desc='The purchase order number.'/>"+
			"<output name=terms                    desc='The payment terms.'/>"+
			"<output name=termsid                  desc='The payment terms.'/>"+
			"<output name=accountsreceivable       desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
			"<output name=accountsreceivableid     desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>"+
			"<output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.'/>"+
			"<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed.'/>"+
			"<output name=istobeemailed            desc='Indicates whether or not the transaction is to be emailed.'/>"+
			"<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>"+
			"<output name=creditremaining          desc='Remaining credit.'/>"+
			"<output name=duedate                  desc='Date when credit is due.'/>"+
			"<output name='txnnumber'              desc='The transaction number.' />"+
			"<output name=timecreated              desc='The time the creditmemo was created.'/>"+
			"<output name=timemodified             desc='The time the creditmemo was modified.'/>"+
			"<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>"+
			QbRequestWriter.CustomFieldOutputSpec;
	  }
	  /// <summary>
	  /// Both fields are public, static and writable, and any assignment to them replaces the
	  /// descriptors for every instance.
	  /// </summary>
	  public static string OutputFields;
	  public static string OutputFieldsBase;
	}
}
