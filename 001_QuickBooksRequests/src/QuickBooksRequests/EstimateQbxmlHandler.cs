/*
 * Builds QuickBooks estimate add and update requests from the input values in a document model,
 * and turns estimate responses back into output rows. BuildRequestHeader copies header inputs onto
 * an ItemRecordWrapper. ApplyLineItems then adds, updates or deletes line items, with GetQbXmlMode
 * choosing the path: mode 0 logs as an add request and mode 1 as an update request.
 * ApplyCustomFields sets custom fields on the same wrapper. On the response side, WriteEstimate
 * logs the raw response and then writes one row per line item, one row per linked transaction, or
 * a single combined row. The model b is where every value and row is written, and d holds the
 * request and response state.
 */
using System;
using System.Data.CData.QuickBooks;
using System.Windows.Forms;

namespace QuickBooksRequests {
	/// <summary>
	/// Relies on helpers from QbRequestWriter: GetQbXmlMode, FormatIsoDate, HasRequestValue,
	/// SyncLineItems, FormatAmount and the custom-field writers.
	/// </summary>
	internal class EstimateQbxmlHandler : QbRequestWriter {
		/// <summary>
		/// Describes every output column. Names ending in # repeat once per line item or linked
		/// transaction. N inserts the billing and shipping address columns, and the item and
		/// transaction custom-field specs are appended. It also declares the customFieldMode input
		/// with a default of XML, which WriteLineItems passes on when it writes group line custom
		/// fields.
		/// </summary>
		public static string OutputSpec = "<output name=referencenumber                desc='Transaction reference number.'/><output name=id                       desc='Transaction ID.'/><output name=customername             desc='Customer name this transaction is recorded under.'/><output name=customerid               desc='Customer name this transaction is recorded under.'/><output name=date                     desc='Transaction date.'/><output name=memo                     desc='Memo regarding this transaction.'/><output name=totalamount              desc='Total amount for this transaction.'/><output name=message                  desc='Message to customer.'/><output name=messageid                desc='Message to customer.'/><output name=salesrep             desc='Reference to (initials of) sales rep.'/><output name=salesrepid               desc='Reference to (initials of) sales rep.'/><output name=class                    desc='A reference to the class of transaction.'/><output name=classid                  desc='A reference to the class of transaction.'/><output name=fob                      desc='Freight on board.'/><output name=other                    desc='Other field for any extra data on the estimate.'/>" + QbRequestWriter.N("billing", "Estimate", "billing ") + QbRequestWriter.N("shipping", "Estimate", "shipping ") + "<output name=subtotal                 desc='Gross subtotal. This does not include tax/amount already paid.'/><output name=tax                      desc='Total sales tax applied to this transaction.'/><output name=taxitem                 desc='The agency or group sales tax is paid to.'/><output name=taxitemid               desc='The agency or group sales tax is paid to.'/><output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/><output name=taxpercent               desc='Percentage charged for sales tax.'/><output name=itemcount               desc='The count of line items.'/><output name=itemid#                 desc='The item identifier.'/><output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/><output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/><output name=itemclass#              desc='Reference to the class of the item.'/><output name=itemclassid#            desc='Reference to the class of the item.'/><output name=itemservicedate#        desc='For Items that represent a service, ServiceDate refers to the date of service.'/><output name=itemoverrideaccount#    desc='An account which will override the default account for the line item.'/><output name=itemoverrideaccountid#  desc='An account which will override the default account for the line item.'/><output name=itemratepercent#        desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/><output name=itemname#               desc='The item name.'/><output name=itemid#                 desc='The item name.'/><output name=itemgroup#              desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemgroupid#            desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemdescription#        desc='A description of the item.'/><output name=itemquantity#           desc='The quantity of the Item or ItemGroup specified in this line.'/><output name=itemrate#               desc='The unit rate charged for this item.'/><output name=itemtaxcode#            desc='Sales tax information for this item (taxable or non-taxable).'/><output name=itemtaxcodeid#          desc='Sales tax information for this item (taxable or non-taxable).'/><output name=itemamount#             desc='Total amount for this item.'/><output name=itemmarkuprate#         desc='Item markup rate, to be applied over the base purchase cost.'/><output name=itemmarkupratepercent#  desc='Item markup rate, to be applied over the base purchase cost.'/><output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/><output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/><output name=iteminventorysiteid#    desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitename#  desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" + QbRequestWriter.ItemCustomFieldsOutputSpec + "<output name=transactionid#                   desc='ID of a linked transaction.'/><output name=transactiontype#                 desc='Type of a linked transaction.'/><output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/><output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/><output name=transactionamount#               desc='Amount of a linked transaction.'/><output name=transactiondate#                 desc='Date of a linked transaction.'/><output name=template                 desc='Template used by this transaction.'/><output name=templateid               desc='Template used by this transaction.'/><output name=isactive                 desc='Whether or not the estimate is active.'/><output name=istobeemailed            desc='Whether or not this email is to be emailed.'/><output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><output name=ponumber                 desc='The purchase order number.'/><output name=terms                    desc='A reference to terms of payment, predefined within QuickBooks.'/><output name=termsid                  desc='A reference to terms of payment, predefined within QuickBooks.'/><output name=duedate                  desc='Date when credit is due.'/><output name=customersalestaxname     desc='Name of the sales tax associated with the customer.'/><output name=customersalestaxid       desc='Id of the sales tax associated with the customer.'/><output name=timecreated              desc='The time the estimate was created.'/><output name=timemodified             desc='The time the estimate was modified.'/><output name=txnnumber                desc='The transaction number.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/><input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" + QbRequestWriter.CustomFieldOutputSpec;

		/// <summary>
		/// The item input list depends on the mode. itemlineid# and item_behavior# are offered only
		/// when GetQbXmlMode() is 1, because only that path in ApplyLineItems looks up existing
		/// lines by id and reads a behavior of ADD, DELETE or UPDATE.
		/// </summary>
		protected internal virtual string GetInputSpec() {
			return "<input name=ponumber             desc='The Purchase Order number.'/><input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).'/><input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).'/><input name=duedate                   desc='Date when credit is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/><input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" + QbRequestWriter.BuildAddressInputTags("billing", "Estimate", "billing ") + QbRequestWriter.BuildAddressInputTags("shipping", "Estimate", "shipping ") + "<input name=memo                      desc='Memo regarding this transaction.'/><input name=fob                       desc='Freight on board.'/><input name=other                     desc='Other field for any extra data on the estimate.'/><input name=isactive                  desc='Boolean indicating whether this object is currently enabled for use by QuickBooks.' /><input name=istobeemailed             desc='Whether or not this email is to be emailed.'/><input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><input name=taxitem                   desc='The agency or group sales tax is paid to.'/><input name=taxitemid                 desc='The agency or group sales tax is paid to.'/><input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/><input name=messageid                 desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/><input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/><input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/><input name=class                     desc='A reference to the class of transaction.'/><input name=classid                   desc='A reference to the class of transaction.'/><input name=template                  desc='Template used by this transaction.'/><input name=templateid                desc='Template used by this transaction.'/><input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.' /><input name=itemname#                 desc='Item name. Item must exist in QuickBooks (in Item list).'/><input name=itemid#                   desc='Item name. Item must exist in QuickBooks (in Item list).'/><input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QuickBooks 2008 or higher.'/><input name=itemratepercent#          desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/><input name=itemclass#                desc='Reference to the class of the item.'/><input name=itemclassid#              desc='Reference to the class of the item.'/><input name=itemservicedate#          desc='For Items that represent a service, ServiceDate refers to the date of service.'/><input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/><input name=itemoverrideaccountid#    desc='An account which will override the default account for the line item.'/><input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/><input name=itemgroupid#              desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/><input name=itemdescription#          desc='A description of the item.'/><input name=itemrate#                 desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/><input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/><input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/><input name=itemtaxcodeid#            desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/><input name=itemquantity#             desc='The quantity of the Item or ItemGroup specified in this line.'/>" + ((GetQbXmlMode() == 1) ? "<input name=itemlineid#                       desc='The line id of the item. This lineId used to update this item.' />" : "") + ((GetQbXmlMode() == 1) ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=itemmarkuprate#           desc='Item markup rate, to be applied over the base purchase cost.'/><input name=itemmarkupratepercent#    desc='Item markup rate, to be applied over the base purchase cost.'/>";
		}

		/// <summary>
		/// Copies each header input that is present onto d. Most checks are against null, so an
		/// input given as an empty string is still passed on, while isactive is skipped when
		/// StringUtil.wG reports it blank. Any exception raised while setting values is rethrown
		/// wrapped in a QbxmlException.
		/// </summary>
		protected internal void BuildRequestHeader(IDocumentModel b, ItemRecordWrapper d) {
			try {
				if (b.Yh("referencenumber") != null) {
					d.IsCurrentVersionNewer(b.Yh("referencenumber"));
				}

				if (!(StringUtil.wG(b.Yh("")))) {
					d.Qf("IncludeLinkedTxns=" + b.Yh(""));
				}

				// Both date and duedate go through FormatIsoDate before they reach d. The input
				// spec accepts several date layouts for these fields.
				if (b.Yh("date") != null) {
					d.SetTransactionDate(FormatIsoDate(b.Yh("date")));
				}

				if (b.Yh("duedate") != null) {
					d.SetDueDate(FormatIsoDate(b.Yh("duedate")));
				}

				if (b.Yh("terms") != null) {
					d.SetTermsFullName(b.Yh("terms"));
				}

				if (b.Yh("termsid") != null) {
					d.SetTermsListId(b.Yh("termsid"));
				}

				if (b.Yh("memo") != null) {
					d.HasXPathResult(b.Yh("memo"));
				}

				if (b.Yh("taxitem") != null) {
					d.GetEstimateRequest(b.Yh("taxitem"));
				}

				if (b.Yh("taxitemid") != null) {
					d.SetXPath(b.Yh("taxitemid"));
				}

				// isactive is converted to a boolean with BoolParser.I. All other flags are set
				// through Qf strings.
				if (!(StringUtil.wG(b.Yh("isactive")))) {
					d.SetIsActive(BoolParser.I(b.Yh("isactive")));
				}

				if (b.Yh("ponumber") != null) {
					d.SetPONumber(b.Yh("ponumber"));
				}

				// Fields without a dedicated setter are set through Qf as "Name=value" strings.
				// WriteHeaderFields reads the same names back with Qf("Name"), so the two
				// spellings must stay in step.
				if (b.Yh("fob") != null) {
					d.Qf("FOB=" + b.Yh("fob"));
				}

				if (b.Yh("other") != null) {
					d.Qf("Other=" + b.Yh("other"));
				}

				if (b.Yh("message") != null) {
					d.SetCustomerMessageFullName(b.Yh("message"));
				}

				if (b.Yh("messageid") != null) {
					d.SetCustomerMessageListId(b.Yh("messageid"));
				}

				if (b.Yh("salesrep") != null) {
					d.SetSalesRepFullName(b.Yh("salesrep"));
				}

				if (b.Yh("salesrepid") != null) {
					d.SetSalesRepListId(b.Yh("salesrepid"));
				}

				if (b.Yh("class") != null) {
					d.Qf("ClassName=" + b.Yh("class"));
				}

				if (b.Yh("classid") != null) {
					d.Qf("ClassId=" + b.Yh("classid"));
				}

				if (b.Yh("template") != null) {
					d.Qf("TemplateName=" + b.Yh("template"));
				}

				if (b.Yh("templateid") != null) {
					d.Qf("TemplateId=" + b.Yh("templateid"));
				}

				if (b.Yh("exchangerate") != null) {
					d.Qf("ExchangeRate=" + b.Yh("exchangerate"));
				}

				if (b.Yh("istaxincluded") != null) {
					// istaxincluded and istobeemailed are passed through StringUtil.kO with a
					// fallback of false before they are written as settings.
					d.Qf("IsTaxIncluded=" + StringUtil.kO(b.Yh("istaxincluded"), false));
				}

				if (b.Yh("istobeemailed") != null) {
					d.Qf("IsToBeEmailed=" + StringUtil.kO(b.Yh("istobeemailed"), false));
				}
			}
			catch (System.Exception ex) {
				throw new QbxmlException(ex);
			}
		}

		/// <summary>
		/// Applies the numbered item inputs to d's line items. In mode 1 it records the existing
		/// line ids and queues the existing lines whose Re value is set. The row count comes from
		/// the item_behavior inputs, and each row then adds, deletes or updates a line. In mode 0
		/// it clears d's lines and adds one line per input row. After the rows are handled, mode 1
		/// writes the queued records back, can remove lines not named in the request, and refuses
		/// to leave zero lines.
		/// </summary>
		protected internal void ApplyLineItems(IDocumentModel b, ItemRecordWrapper d) {
			string[] array = null;
			LineItemList lineItems = new LineItemList();
			int itemCount = 0;
			if (GetQbXmlMode() == 1) {
				// array keeps each existing line id as it was before any row is applied. The
				// deleteabsentlines step at the end compares against this snapshot, not against
				// the lines as they are after the update.
				array = new string[d.K()];
				int num = 0;
				while (num < d.K()) {
					array[num] = d.e(num);
					// A line with a non-blank Re value, which is the value written out as
					// itemgroupid#, is copied into a LineItemRecord and queued in lineItems. These
					// records are applied back to d after the row loop.
					if (!(StringUtil.wG(d.Re(num)))) {
						LineItemRecord eJe = new LineItemRecord();
						eJe.S(2);
						eJe.wh(d.yT());
						eJe.wV(d.c(num));
						lineItems.Add(eJe);
					}
					num++;
				}
				// In update mode the loop runs once per index that b reports for item_behavior.
				// Rows that only carry other item fields beyond that count are not visited.
				itemCount = b.Yd("item_behavior");
			}
			else {
				if (GetQbXmlMode() == 0) {
					// In add mode the row count is the largest value Pk returns across every name
					// matching "item*". For example, if itemname gives 2 and itemquantity gives 3,
					// then itemCount is 3.
					IPropertyMap iBVar = b.Pg();
					string[] names = iBVar.Pg("item*");
					itemCount = 0;
					int num = 0;
					while (num < names.Length)
					{
						if (iBVar.Pk(names[num]) > itemCount)
						{
							itemCount = iBVar.Pk(names[num]);
						}
						num++;
					}
					// Existing lines are removed so that the added estimate holds only the rows
					// given in the input.
					d.ClearLineItems();
				}
			}
			FieldSet<string> vB = new FieldSet<string>();
			// Accumulates the line ids touched by this request as a comma-joined list, such as
			// "12-A,15-B,". The list covers update and delete rows and also the queued group
			// records handled after the loop.
			string text = "";
			// One pass per input row index. Each item field is read for that index with Ym and may
			// be null when it is absent.
			for (int num2 = 0; num2 < itemCount; num2++) {
				string text2 = b.Ym("itemlineid", num2);
				string text3 = b.Ym("itemunitofmeasure", num2);
				string text4 = b.Ym("itemclass", num2);
				string text5 = b.Ym("itemclassid", num2);
				string text6 = b.Ym("itemservicedate", num2);
				string text7 = b.Ym("itemoverrideaccount", num2);
				string text8 = b.Ym("itemoverrideaccountid", num2);
				string text9 = b.Ym("itemratepercent", num2);
				string text10 = b.Ym("itemname", num2);
				string text11 = b.Ym("itemid", num2);
				string text12 = b.Ym("itemgroup", num2);
				string text13 = b.Ym("itemgroupid", num2);
				string text14 = b.Ym("itemdescription", num2);
				string text15 = b.Ym("itemquantity", num2);
				string text16 = b.Ym("itemrate", num2);
				// A rate ending in % is trimmed by its last character, so "5%" arrives as "5".
				// WriteLineItems applies the same trimming to rates read back from the response.
				if (!(StringUtil.wG(text16)) && text16.EndsWith("%")) {
					text16 = TextHelper.K(text16, 0, text16.Length - 1);
				}
				string text17 = b.Ym("itemtaxcode", num2);
				string text18 = b.Ym("itemtaxcodeid", num2);
				string text19 = b.Ym("itemamount", num2);
				string text20 = b.Ym("itemmarkuprate", num2);
				string text21 = b.Ym("itemmarkupratepercent", num2);
				string text22 = b.Ym("itemother1", num2);
				string text23 = b.Ym("itemother2", num2);
				string text24 = b.Ym("iteminventorysiteid", num2);
				string text25 = b.Ym("iteminventorysitename", num2);
				string text26 = b.Ym("item_behavior", num2);
				if (!(vB.Contains(text2))) {
					vB.Add(text2);
				}
				// num3 is the index in d that this row writes to. It starts as the row index and,
				// in update mode, is replaced by the index of a newly added line or of the line
				// whose id matches.
				int num3 = num2;
				if (GetQbXmlMode() == 1) {
					// In update mode every row must state its behavior. A blank item_behavior
					// stops the whole request with a QbxmlException.
					if (StringUtil.wG(text26)) {
						throw new QbxmlException("The item_behavior must be specified for Update items.");
					}
					// When the row names a group, a group id or a line id, SyncLineItems is given
					// the queued records and this row. If it returns true, the row is finished and
					// none of the steps below apply to it.
					if (!(StringUtil.wG(text12) && StringUtil.wG(text13) && StringUtil.wG(text2)) && SyncLineItems(lineItems, 2, b, num2)) {
						continue;
					}
					// For ADD, the line id becomes "-1" and num3 takes the current line count,
					// which is the index d.M() gives the new line. For example, with three
					// existing lines the added row writes to index 3.
					if (text26.ToUpper().Equals("ADD")) {
						text2 = "-1";
						num3 = d.K();
						d.M();
					}
					else {
						// UPDATE and DELETE rows need an itemlineid, which is appended to text and
						// looked up among d's lines. An id with no match, or a missing id, throws.
						if (!(StringUtil.wG(text2))) {
							text += text2 + ",";
							int num4 = 0;
							while (num4 < d.K())
							{
								if (text2.Equals(d.e(num4)))
								{
									num3 = num4;
									break;
								}
								num4++;
							}
							if (num4 == d.K()) {
								throw new QbxmlException("The line item of lineid " + text2 + " can not be found.");
							}
						}
						else {
							throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
						}
					}
					// DELETE removes the matched line and skips every other field in the row.
					if (text26.ToUpper().Equals("DELETE")) {
						d.RemoveLineItem(num3);
						continue;
					}
					// For UPDATE, group, group id, name and item id that are absent (null) are
					// filled from the current line. This keeps the group-or-item choice below
					// based on the existing line. A field given as an empty string stays empty.
					if (text26.ToUpper().Equals("UPDATE")) {
						if (text12 == null) {
							text12 = d.RD(num3);
						}
						if (text13 == null) {
							text13 = d.Re(num3);
						}
						if (text10 == null) {
							text10 = d.GetLineItemName(num3);
						}
						if (text11 == null) {
							text11 = d.GetLineItemExcludeMode(num3);
						}
					}
					// Writes the line id onto the target line, which is "-1" for rows added in
					// update mode.
					d.SetLineItemChildValue(num3, text2);
				}
				else {
					// In add mode d.M() is called once per row before that row's values are set,
					// and num3 equals num2 here.
					if (GetQbXmlMode() == 0) {
						d.M();
					}
				}
				// A row with a group name or group id is treated as a group line, and only
				// quantity, unit of measure and the group references are applied. For example, a
				// row with itemgroup "Kit" and itemname "Bolt" ignores "Bolt". Otherwise the item
				// fields below are applied.
				bool flag = false;
				if (!(StringUtil.wG(text12) && StringUtil.wG(text13))) {
					flag = true;
				}
				else {
					if (!(StringUtil.wG(text10) && StringUtil.wG(text11))) {
						flag = false;
					}
				}
				// Quantity and unit of measure apply to both group lines and item lines.
				if (!(StringUtil.wG(text15))) {
					d.SetLineItemQuantity(num3, text15);
				}
				if (HasRequestValue(text3)) {
					d.SetLineItemUnitOfMeasure(num3, text3);
				}
				if (flag) {
					if (!(StringUtil.wG(text12))) {
						d.SetLineItemItemGroupName(num3, text12);
					}
					if (!(StringUtil.wG(text13))) {
						d.SetLineItemItemGroupListId(num3, text13);
					}
				}
				else {
					if (!(StringUtil.wG(text10))) {
						d.SetLineItemName(num3, text10);
					}
					if (!(StringUtil.wG(text11))) {
						d.SetLineItemExcludeMode(num3, text11);
					}
					if (HasRequestValue(text14)) {
						d.SetLineItemDescription(num3, text14);
					}
					if (HasRequestValue(text4)) {
						d.SetLineItemClassName(num3, text4);
					}
					if (HasRequestValue(text5)) {
						d.SetLineItemClassListId(num3, text5);
					}
					// The service date goes through FormatIsoDate, the same as the header dates.
					if (HasRequestValue(text6)) {
						d.SetLineItemServiceItemGroupName(num3, FormatIsoDate(text6));
					}
					if (HasRequestValue(text7)) {
						d.SetLineItemOverrideItemAccountName(num3, text7);
					}
					if (HasRequestValue(text8)) {
						d.SetLineItemItemOverrideName(num3, text8);
					}
					// itemamount is applied only when no itemratepercent is given. A percentage
					// line takes no amount from the input.
					if (!(StringUtil.wG(text19)) && StringUtil.wG(text9)) {
						d.SetLineItemAltVersion(num3, text19);
					}
					if (HasRequestValue(text17)) {
						d.SetLineItemSalesTaxCodeName(num3, text17);
					}
					if (HasRequestValue(text18)) {
						d.SetLineItemSalesTaxCodeListId(num3, text18);
					}
					if (HasRequestValue(text22)) {
						d.SetLineItemServiceMinVersion(num3, text22);
					}
					if (HasRequestValue(text23)) {
						d.SetLineItemOverrideName(num3, text23);
					}
					// Inventory site values have no setter. They are written as indexed Qf strings
					// such as "LineItems[2].InventorySiteId=...", and WriteLineItems reads them
					// back the same way.
					if (HasRequestValue(text24)) {
						d.Qf("LineItems[" + num3 + "].InventorySiteId=" + text24);
					}
					if (HasRequestValue(text25)) {
						d.Qf("LineItems[" + num3 + "].InventorySiteName=" + text25);
					}
					// itemrate takes precedence over itemratepercent, which is used only when the
					// rate is blank. The same precedence holds for itemmarkuprate over
					// itemmarkupratepercent below.
					if (!(StringUtil.wG(text16))) {
						d.SetLineItemRate(num3, text16);
					}
					else {
						if (!(StringUtil.wG(text9))) {
							d.SetLineItemRatePercent(num3, text9);
						}
					}
					if (!(StringUtil.wG(text20))) {
						d.SetLineItemGroupName(num3, text20);
					}
					else {
						if (!(StringUtil.wG(text21))) {
							d.SetLineItemMinVersion(num3, text21);
						}
					}
				}
				// An UPDATE row that gives neither amount nor rate percent has its amount
				// recomputed from the line's current rate and quantity. For example, rate 2.50 and
				// quantity 4 give FormatAmount(10.0). The amount is left unchanged unless both
				// parsed values are zero or more.
				if (GetQbXmlMode() == 1 && text26.ToUpper().Equals("UPDATE") && StringUtil.wG(text19) && StringUtil.wG(text9)) {
					double num5 = 0.0;
					double num6 = 0.0;
					num5 = ParseAmountOrNegative(d.GetLineItemRate(num3));
					num6 = ParseAmountOrNegative(d.GetLineItemQuantity(num3));
					if (num5 >= 0.0 && num6 >= 0.0) {
						d.SetLineItemAltVersion(num3, FormatAmount(num5 * num6));
					}
				}
			}
			// Writes the queued records back. A record whose F() is "-1" gets a newly appended
			// line. Any other record is matched to the existing line with the same id, and that id
			// is also appended to text so it counts as touched.
			if (GetQbXmlMode() == 1) {
				int num7 = 0;
				while (num7 < lineItems.U()) {
					// num8 is read before d.M() so that it is the index of the line that call
					// appends.
					int num8 = d.K();
					LineItemRecord eJe = (LineItemRecord)(lineItems.t(num7));
					string text27 = eJe.F();
					if (text27.Equals("-1")) {
						d.M();
						d.SetLineItemCachedValue(num8, eJe.Q());
					}
					else {
						text += text27 + ",";
						int num4 = 0;
						while (num4 < num8)
						{
							if (text27.Equals(d.e(num4)))
							{
								d.SetLineItemCachedValue(num4, eJe.Q());
								break;
							}
							num4++;
						}
					}
					num7++;
				}
				// When deleteabsentlines contains "estimatelineitems" in any letter case, each
				// line from the pre-update snapshot whose id does not appear in text is removed.
				// Presence is tested as a substring of the comma-joined list, not per id.
				if (GetQbXmlMode() == 1 && !(StringUtil.wG(b.Yh("deleteabsentlines")))) {
					string text28 = b.Yh("deleteabsentlines").ToLower();
					if (text28.Contains("estimatelineitems")) {
						int num9 = 0;
						while (num9 < array.Length) {
							string text29 = array[num9];
							if (text.IndexOf(text29) == -1) {
								int num4 = 0;
								while (num4 < d.K())
								{
									if (text29.Equals(d.e(num4)))
									{
										d.RemoveLineItem(num4);
										break;
									}
									num4++;
								}
							}
							num9++;
						}
					}
				}
				// An update that ends with no lines is rejected. A transaction delete is a
				// separate operation done by transaction id.
				if (d.K() == 0) {
					throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
				}
			}
		}

		/// <summary>
		/// Sets IncludeRetElements so that the response carries TxnID, EditSequence and DataExtRet.
		/// It then applies each non-blank customfield_name with its matching customfield_value,
		/// where a null value becomes an empty string. GetRequest(d.yV()) is called before the loop
		/// when any names are present and again after it when at least one field was set.
		/// AddEstimateCustomFields runs in every case.
		/// </summary>
		protected internal void ApplyCustomFields(IDocumentModel b, ItemRecordWrapper d) {
			int num = b.Yd("customfield_name");
			bool flag = false;
			d.Qf("IncludeRetElements=TxnID,EditSequence,DataExtRet");
			if (num > 0) {
				d.GetRequest(d.yV());
			}
			int num2 = 0;
			while (num2 < num) {
				string text = b.Ym("customfield_name", num2);
				if (!(StringUtil.wG(text))) {
					string text2 = b.Ym("customfield_value", num2);
					text2 = ((text2 == null) ? "" : text2);
					d.SetCustomField(text, text2);
					flag = true;
				}
				num2++;
			}
			if (flag) {
				d.GetRequest(d.yV());
			}
			AddEstimateCustomFields(b, d);
		}

		/// <summary>
		/// Passes an empty field set, which makes WriteHeaderFields write every header column.
		/// </summary>
		protected internal void WriteEstimateResponse(IDocumentModel b, ItemRecordWrapper d) {
			WriteFields(b, d, new FieldSet<string>());
		}

		protected internal void WriteFields(IDocumentModel b, ItemRecordWrapper d, FieldSet<string> f) {
			WriteEstimate(b, d, "", f);
		}

		/// <summary>
		/// Logs the raw response, then branches on the outputitem input, compared case-sensitively.
		/// "lineitem" writes one row per line item and group child, and "linkedtxn" writes one row
		/// per linked transaction, each repeating the header fields. Any other value writes header,
		/// line item and linked transaction values into a single row.
		/// </summary>
		protected internal void WriteEstimate(IDocumentModel b, ItemRecordWrapper d, string f, FieldSet<string> i) {
			WriteResponseLog(b, d);
			string text = b.Yh("outputitem");
			if (!(StringUtil.wG(text)) && text.Equals("lineitem")) {
				WriteLineItems(b, d, true, f, i);
			}
			else {
				if (!(StringUtil.wG(text)) && text.Equals("linkedtxn")) {
					WriteLinkedTransactions(b, d, true, f, i);
				}
				else {
					WriteHeaderFields(b, d, i);
					WriteLineItems(b, d, false, f, i);
					WriteLinkedTransactions(b, d, false, f, i);
					// The combined row is written with rows@next set to f, and b.Ps() is called
					// once for the whole estimate.
					b.Yw("rows@next", f);
					b.Ps();
				}
			}
		}

		/// <summary>
		/// Writes the header columns from d. When f is empty every block is written; otherwise only
		/// blocks whose QBXML element name is in f are written. For example, f holding only "TxnID"
		/// writes id alone, plus the custom fields at the end, which are written regardless of f.
		/// </summary>
		private void WriteHeaderFields(IDocumentModel b, ItemRecordWrapper d, FieldSet<string> f) {
			int num = f.B();
			if (!(num != 0 && !(f.Contains("TxnID")))) {
				b.Yw("id", d.yV());
			}
			if (!(num != 0 && !(f.Contains("RefNumber")))) {
				b.Yw("referencenumber", d.ModRequestCloseTag());
			}
			if (!(num != 0 && !(f.Contains("CustomerRef")))) {
				b.Yw("customerid", d.GetCustomerListId());
				b.Yw("customername", d.IsEnforceMaxLength());
			}
			// date and duedate are also left out when d's value is blank, so rows do not carry
			// empty dates.
			if (!(num != 0 && !(f.Contains("TxnDate"))) && !(StringUtil.wG(d.HasQboeCredentials()))) {
				b.Yw("date", d.HasQboeCredentials());
			}
			if (!(num != 0 && !(f.Contains("DueDate"))) && !(StringUtil.wG(d.IsDebugTrace()))) {
				b.Yw("duedate", d.IsDebugTrace());
			}
			if (!(num != 0 && !(f.Contains("PONumber")))) {
				b.Yw("ponumber", d.GetPONumber());
			}
			if (!(num != 0 && !(f.Contains("TermsRef")))) {
				b.Yw("termsid", d.GetTermsListId());
				b.Yw("terms", d.GetTermsFullName());
			}
			if (!(num != 0 && !(f.Contains("Memo")))) {
				b.Yw("memo", d.GetEstimateQbxmlVersion());
			}
			if (!(num != 0 && !(f.Contains("IsActive")))) {
				b.Yw("isactive", d.IsActive().ToString());
			}
			if (!(num != 0 && !(f.Contains("IsTaxIncluded")))) {
				b.Yw("istaxincluded", d.Qf("IsTaxIncluded"));
			}
			if (!(num != 0 && !(f.Contains("CustomerMsgRef")))) {
				b.Yw("messageid", d.GetConnectionMode());
				b.Yw("message", d.GetExpenseLines());
			}
			if (!(num != 0 && !(f.Contains("SalesRepRef")))) {
				b.Yw("salesrepid", d.GetSalesRepListId());
				b.Yw("salesrep", d.BuildAcctSyncExport());
			}
			if (!(num != 0 && !(f.Contains("ClassRef")))) {
				b.Yw("classid", d.Qf("ClassId"));
				b.Yw("class", d.Qf("ClassName"));
			}
			if (!(num != 0 && !(f.Contains("TemplateRef")))) {
				b.Yw("templateid", d.Qf("TemplateId"));
				b.Yw("template", d.Qf("TemplateName"));
			}
			if (!(num != 0 && !(f.Contains("TotalAmount")))) {
				b.Yw("totalamount", d.GetTotalAmount());
			}
			if (!(num != 0 && !(f.Contains("BillAddress")))) {
				ExtractAddressFields(b, "billing", d.GetIncludeLineItems());
			}
			if (!(num != 0 && !(f.Contains("ShipAddress")))) {
				ExtractAddressFields(b, "shipping", d.Qf("ShippingAddress"));
			}
			if (!(num != 0 && !(f.Contains("Subtotal")))) {
				b.Yw("subtotal", d.GetMessageSetId());
			}
			if (!(num != 0 && !(f.Contains("FOB")))) {
				b.Yw("fob", d.Qf("FOB"));
			}
			if (!(num != 0 && !(f.Contains("Other")))) {
				b.Yw("other", d.Qf("Other"));
			}
			if (!(num != 0 && !(f.Contains("SalesTaxTotal")))) {
				b.Yw("tax", d.GetSalesTaxTotal());
			}
			if (!(num != 0 && !(f.Contains("ItemSalesTaxRef")))) {
				b.Yw("taxitemid", d.GetTaxItemListId());
				b.Yw("taxitem", d.IsQbpos());
			}
			if (!(num != 0 && !(f.Contains("SalesTaxPercentage")))) {
				b.Yw("taxpercent", d.Qf("SalesTaxPercentage"));
			}
			if (!(num != 0 && !(f.Contains("EditSequence")))) {
				b.Yw("exchangerate", d.Qf("ExchangeRate"));
			}
			if (!(num != 0 && !(f.Contains("TimeCreated"))) && !(StringUtil.wG(d.Qf("TimeCreated")))) {
				b.Yw("timecreated", d.Qf("TimeCreated"));
			}
			if (!(num != 0 && !(f.Contains("TimeModified"))) && !(StringUtil.wG(d.Qf("TimeModified")))) {
				b.Yw("timemodified", d.Qf("TimeModified"));
			}
			if (!(num != 0 && !(f.Contains("TxnNumber")))) {
				b.Yw("txnnumber", d.Qf("TransactionNumber"));
			}
			if (!(num != 0 && !(f.Contains("CustomerSalesTaxCodeRef")))) {
				b.Yw("customersalestaxid", d.Qf("CustomerSalesTaxId"));
				b.Yw("customersalestaxname", d.Qf("CustomerSalesTaxName"));
			}
			// istobeemailed is read by loading the raw response d.yw() into a QueueBridge with
			// EnforceMaxLength=False and querying IsToBeEmailed. This block, transactioncount and
			// itemcount are all gated by the "Notes" entry in f.
			if (!(num != 0 && !(f.Contains("Notes")))) {
				QueueBridge gJf = new QueueBridge();
				gJf.TransformText("EnforceMaxLength=False");
				gJf.SetBegin(d.yw());
				b.Yw("istobeemailed", gJf.Query("IsToBeEmailed"));
			}
			if (!(num != 0 && !(f.Contains("EditSequence")))) {
				b.Yw("editsequence", d.Qf("EditSequence"));
			}
			if (!(num != 0 && !(f.Contains("Notes")))) {
				// transactioncount is the same d.ye() count that WriteLinkedTransactions loops
				// over. itemcount, below, is the d.K() count used by WriteLineItems.
				int num2 = d.ye();
				b.Yw("transactioncount", num2.ToString());
			}
			if (!(num != 0 && !(f.Contains("Notes")))) {
				int num3 = d.K();
				b.Yw("itemcount", num3.ToString());
			}
			// Custom fields are taken from the raw response text and are written whatever f
			// contains.
			AddCustomFieldsFromXml(b, d.yw());
		}

		/// <summary>
		/// Writes the # columns for each linked transaction. The date is written only when
		/// non-blank, and null reference number, type and amount become empty strings. When f is
		/// true each transaction becomes its own row with the header fields repeated; otherwise the
		/// values stay on b for the combined row.
		/// </summary>
		private void WriteLinkedTransactions(IDocumentModel b, ItemRecordWrapper d, bool f, string i, FieldSet<string> j) {
			int num = 0;
			while (num < d.ye()) {
				b.Yw("transactionid#", d.GetLinkedTxnRequirement(num));
				if (!(StringUtil.wG(d.GetLinkedTxnReady(num)))) {
					b.Yw("transactiondate#", d.GetLinkedTxnReady(num));
				}
				b.Yw("transactionlinktype#", d.GetLinkedTxnFlagged(num));
				b.Yw("transactionreferencenumber#", d.GetLinkedTxnParent(num) ?? "");
				b.Yw("transactiontype#", d.GetLinkedTxnFlags(num) ?? "");
				b.Yw("transactionamount#", d.GetLinkedTxnAmount(num) ?? "");
				if (f) {
					WriteHeaderFields(b, d, j);
					b.Yw("rows@next", i);
					b.Ps();
				}
				num++;
			}
		}

		/// <summary>
		/// Writes the # columns for each line in d. A line with a non-blank RD value is expanded:
		/// the group line is written first with its amount from eJe.R(), followed by one entry per
		/// child record up to eJe.l(). Other lines take their amount from GetLineItemAltVersion.
		/// When f is true, the group line, each child and each plain line get a row of their own
		/// with the header fields repeated.
		/// </summary>
		private void WriteLineItems(IDocumentModel b, ItemRecordWrapper d, bool f, string i, FieldSet<string> j) {
			int num = 0;
			while (num < d.K()) {
				b.Yw("itemid#", d.GetLineItemExcludeMode(num));
				b.Yw("itemlineid#", d.e(num));
				b.Yw("itemname#", d.GetLineItemName(num));
				b.Yw("itemgroup#", d.RD(num));
				b.Yw("itemgroupid#", d.Re(num));
				b.Yw("itemunitofmeasure#", d.GetLineItemUnitOfMeasure(num));
				b.Yw("itemratepercent#", d.GetLineItemRatePercent(num));
				b.Yw("itemclass#", d.GetLineItemClassName(num));
				b.Yw("itemclassid#", d.GetLineItemClassListId(num));
				b.Yw("itemservicedate#", d.GetLineItemServiceItemGroupName(num));
				b.Yw("itemoverrideaccount#", d.GetLineItemOverrideItemAccountName(num));
				b.Yw("itemoverrideaccountid#", d.GetLineItemItemOverrideName(num));
				b.Yw("itemdescription#", d.GetLineItemDescription(num));
				b.Yw("itemquantity#", d.GetLineItemQuantity(num));
				string text = d.GetLineItemRate(num);
				if (!(StringUtil.wG(text)) && text.EndsWith("%")) {
					text = TextHelper.K(text, 0, text.Length - 1);
				}
				b.Yw("itemrate#", text);
				b.Yw("itemtaxcode#", d.GetLineItemSalesTaxCodeName(num));
				b.Yw("itemtaxcodeid#", d.GetLineItemSalesTaxCodeListId(num));
				b.Yw("itemother1#", d.GetLineItemServiceMinVersion(num));
				b.Yw("itemother2#", d.GetLineItemOverrideName(num));
				b.Yw("itemmarkuprate#", d.GetLineItemGroupName(num));
				b.Yw("itemmarkupratepercent#", d.GetLineItemMinVersion(num));
				b.Yw("iteminventorysiteid#", d.Qf("LineItems[" + num + "].InventorySiteId"));
				b.Yw("iteminventorysitename#", d.Qf("LineItems[" + num + "].InventorySiteName"));
				// Unit-of-measure set values are read through indexed Qf names and use mixed-case
				// column names, unlike the other # columns.
				b.Yw("ItemUOMSetListID#", d.Qf("LineItems.OverrideUOMSetId[" + num + "]"));
				b.Yw("ItemUOMSetFullName#", d.Qf("LineItems.OverrideUOMSetName[" + num + "]"));
				// RD(num) is the same value written as itemgroup# above, and it decides whether
				// this line is expanded into its children.
				string text2 = d.RD(num);
				if (!(StringUtil.wG(text2))) {
					LineItemRecord eJe = new LineItemRecord();
					eJe.S(2);
					eJe.wh(d.yT());
					eJe.wV(d.c(num));
					b.Yw("itemamount#", eJe.R());
					// Group line custom fields go through ExtractDataExtXml with the
					// customFieldMode input. Child and plain lines use GetCustomFieldXml instead.
					b.Yw("itemcustomfields#", ExtractDataExtXml(b, d.c(num), true, b.Yh("customFieldMode")));
					if (f) {
						WriteHeaderFields(b, d, j);
						b.Yw("rows@next", i);
						b.Ps();
					}
					for (int j2 = 0; j2 < eJe.l(); j2++) {
						b.Yw("itemamount#", eJe.e(j2));
						b.Yw("itemid#", eJe.ww(j2));
						b.Yw("itemlineid#", eJe.wb(j2));
						b.Yw("itemname#", eJe.wm(j2));
						b.Yw("itemgroup#", eJe.y());
						b.Yw("itemgroupid#", eJe.N());
						b.Yw("itemunitofmeasure#", eJe.wG(j2));
						b.Yw("itemratepercent#", eJe.GetItemIcon(j2));
						b.Yw("itemclass#", eJe.Q(j2));
						b.Yw("itemclassid#", eJe.G(j2));
						b.Yw("itemservicedate#", eJe.GetItemTooltip(j2));
						b.Yw("itemoverrideaccount#", eJe.wJ(j2));
						b.Yw("itemoverrideaccountid#", eJe.wI(j2));
						b.Yw("itemdescription#", eJe.wf(j2));
						b.Yw("itemquantity#", eJe.wT(j2));
						text = eJe.wc(j2);
						if (!(StringUtil.wG(text)) && text.EndsWith("%")) {
							text = TextHelper.K(text, 0, text.Length - 1);
						}
						b.Yw("itemrate#", text);
						b.Yw("itemtaxcode#", eJe.wa(j2));
						b.Yw("itemtaxcodeid#", eJe.wr(j2));
						b.Yw("itemother1#", eJe.GetItemHeight(j2));
						b.Yw("itemother2#", eJe.GetItemOwner(j2));
						// Child records have no markup values, so both markup columns are written
						// as empty strings to keep the per-row columns aligned.
						b.Yw("itemmarkuprate#", "");
						b.Yw("itemmarkupratepercent#", "");
						b.Yw("itemcustomfields#", GetCustomFieldXml(b, eJe.c(j2)));
						// Only child rows carry ItemIsGetPrintItemsInGroup#, taken from the
						// record's IsReady() value.
						b.Yw("ItemIsGetPrintItemsInGroup#", eJe.IsReady().ToString());
						if (f) {
							WriteHeaderFields(b, d, j);
							b.Yw("rows@next", i);
							b.Ps();
						}
					}
				}
				else {
					b.Yw("itemcustomfields#", GetCustomFieldXml(b, d.c(num)));
					b.Yw("itemamount#", d.GetLineItemAltVersion(num));
					if (f) {
						WriteHeaderFields(b, d, j);
						b.Yw("rows@next", i);
						b.Ps();
					}
				}
				num++;
			}
		}

		/// <summary>
		/// Logs the outgoing request only when the logfile input is non-blank. Mode 1 is labelled
		/// as an update and mode 0 as an add, and both include the request text from d.yG(). Any
		/// other mode logs only the class name given by StringUtil.mL(this). The text goes to
		/// Logger.I for that path with level argument 3.
		/// </summary>
		protected internal void WriteRequestLog(IDocumentModel b, ItemRecordWrapper d) {
			string text = b.Yh("logfile");
			if (!(StringUtil.wG(text))) {
				string text2 = "";
				if (GetQbXmlMode() == 1) {
					text2 = text2 + "Update request:\r\n" + d.yG() + "\r\n";
				}
				else {
					if (GetQbXmlMode() == 0) {
						text2 = text2 + "Add request:\r\n" + d.yG() + "\r\n";
					}
					else {
						text2 = text2 + StringUtil.mL(this) + " request sent:\r\n";
					}
				}
				Logger.I(text).e(3, "\r\n" + text2);
			}
		}

		/// <summary>
		/// Logs the raw response text d.yw() when logfile is set. WriteEstimate calls this before
		/// writing any output.
		/// </summary>
		protected internal void WriteResponseLog(IDocumentModel b, ItemRecordWrapper d) {
			string text = b.Yh("logfile");
			if (!(StringUtil.wG(text))) {
				Logger.I(text).e(3, "\r\nResponse:\r\n" + d.yw());
			}
		}
	}
}
