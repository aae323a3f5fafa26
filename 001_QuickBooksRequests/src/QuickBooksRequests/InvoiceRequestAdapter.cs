/*
 * Translates between an IDocumentModel of named properties and an ExtendedItemRecordWrapper
 * invoice request. On input, ApplyHeaderFields copies the header values, ApplyLineItems builds or
 * edits lines, and ApplyCustomFields sets custom fields. GetQbXmlMode chooses between a fresh line
 * list (0, logged as an add) and edits to existing lines matched by line id (1, logged as an
 * update). On output, TranslateResponse runs WriteResponse, which logs the response and then emits
 * header, linked-transaction and line columns either as one row or as one row per line or per
 * linked transaction. BuildInputSpec and the static OutputSpec describe the inputs accepted and
 * the outputs produced.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksRequests
{
    internal class InvoiceRequestAdapter : QbRequestWriter
    {
        /// <summary>
        /// Assigned once by the static constructor, so it is already filled when any instance or
        /// static member is first used.
        /// </summary>
        public static String OutputSpec;

        /// <summary>
        /// Returns the input description as one concatenated string. It is an instance method
        /// because the item_behavior# and itemlineid# entries appear only when GetQbXmlMode() is 1.
        /// </summary>
        protected internal virtual String BuildInputSpec()
        {
            // Names ending in '#' are the per-line keys that ApplyLineItems reads once per line
            // index. The billing and shipping address entries come from BuildAddressInputTags.
            // customFieldMode defaults to XML and is read again in WriteLineItemRows.
            return @"<input name=ponumber             desc='The purchase order number.'/>" +
            @"<input name=terms                     desc='The terms of payment, predefined within QuickBooks (Terms List).'/>" +
            @"<input name=duedate                   desc='The date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
            @"<input name=account                   desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
            @"<input name=accountid                 desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
            @"<input name=ispending                 desc='The transaction status (whether this transaction has been completed or it is still pending). True or False.'/>" +
            @"<input name=isfinancecharge           desc='Indicates whether a finance-charge item has been added to this invoice.' values='NotSet,IsFinanceCharge,NotFinanceCharge' />" +
            @"<input name=istobeemailed             desc='Whether this invoice is to be emailed.'/>" +
            @"<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.' />" +
            @"<input name=istobeprinted             desc='Whether this invoice is to be printed.'/>" +
            @"<input name=linktotxnid#              desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" +
            @"<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" +
            @"<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" +
            @"<input name=customertaxcode           desc='The tax code specific to this customer.'/>" +
            @"<input name=customertaxcodeid         desc='The tax code specific to this customer.'/>" +
            @"<input name=istaxincluded             desc='Determines if tax is included in the transaction amount.'/>" +
            @"<input name=template                  desc='A reference to a template specifying how to print the transaction.'/>" +
            @"<input name=templateid                desc='A reference to a template specifying how to print the transaction.'/>" +
            @"<input name=exchangerate              desc='Currency exchange rate for this invoice.'/>" +
            @"<input name=balanceinhomecurrency     desc='Balance remaining in units of the home currency.'/>" +
            @"<input name=currencyname              desc='Name of the currency code used for this invoice.'/>" +
            @"<input name=currencyid                desc='Id of the currency code used for this invoice.'/>" +
            @"<input name=fob                       desc='Freight on board.'/>" +
            @"<input name=date                      desc='The transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
            @"<input name=shipmethod                   desc='The shipping method associated with the invoice. This must exist in QuickBooks (in Ship Via List).'/>" +
            @"<input name=shipmethodid                 desc='The shipping method associated with the invoice. This must exist in QuickBooks (in Ship Via List).'/>" +
            @"<input name=shipdate                  desc='The shipping date associated with the invoice. (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
            QbRequestWriter.BuildAddressInputTags("billing", "Invoice", "billing ") +
            QbRequestWriter.BuildAddressInputTags("shipping", "Invoice", "shipping ") +
            @"<input name=memo                      desc='A memo regarding this transaction.'/>" +
            @"<input name=template                  desc='The template of the invoice.' />" +
            @"<input name=templateid                desc='The template of the invoice.' />" +
            @"<input name=message                   desc='A message to customer to appear in the invoice. This must exist in QuickBooks (in Customer Message list).'/>" +
            @"<input name=messageid                 desc='A message to customer to appear in the invoice. This must exist in QuickBooks (in Customer Message list).'/>" +
            @"<input name=salesrep                  desc='A reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
            @"<input name=salesrepid                desc='A reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
            @"<input name=class                     desc='A reference to the class of transaction.'/>" +
            @"<input name=classid                   desc='A reference to the class of transaction.'/>" +
            "<input name=other\t\t \t\t\t           desc='Other data associated with the invoice. QBXMLVersion must be set to 6.0 or higher.'/>" +
            ((this.GetQbXmlMode() == 1) ? ("<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>") : 
            "") +
            ((this.GetQbXmlMode() == 1) ? ("<input name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>") : 
            "") +
            @"<input name=itemunitofmeasure#       desc='Unit of measure describing the Quantity. QBXMLVersion must be set to 7.0 or higher.'/>" +
            @"<input name=itemclass#               desc='Reference to the class of the item.'/>" +
            @"<input name=itemclassid#             desc='Reference to the class of the item.'/>" +
            @"<input name=itemlinktotxnid#         desc='A link to an existing SalesOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<input name=itemlinktotxnlineid#     desc='A link to a specific line of an existing SalesOrder transaction. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<input name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
            @"<input name=itemoverrideaccountid#   desc='An account which will override the default account for the line item.'/>" +
            @"<input name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
            @"<input name=itemratepercent#         desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
            @"<input name=itemname#                desc='The item name. Item must exist in QuickBooks (in Item list).'/>" +
            @"<input name=itemid#                  desc='The item id. Item must exist in QuickBooks (in Item list).'/>" +
            @"<input name=itemgroup#               desc='The item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
            @"<input name=itemgroupid#             desc='The item group id. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
            @"<input name=itemdescription#         desc='A description of the item.'/>" +
            @"<input name=itemrate#                desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
            @"<input name=itemamount#              desc='The total amount for the item. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
            @"<input name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
            @"<input name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
            @"<input name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
            @"<input name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
            @"<input name=itemtaxcode#             desc='The item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
            @"<input name=itemtaxcodeid#           desc='The item tax code id.'/>" +
            @"<input name=itempricelevel#          desc='The item price level name. This must exist in QuickBooks (Price Level list).'/>" +
            @"<input name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
            @"<input name=itemother1#              desc='The Other1 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<input name=itemother2#              desc='The Other2 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<input name=customFieldMode          desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";
        }


        /// <summary>
        /// Applies each header input only when that input is present. Keys guarded by a null check
        /// pass even an empty string through, while keys guarded by StringUtil.wG are tested by
        /// that helper instead. The only fixed order is the LinkToTxnId count followed by its
        /// indexed values.
        /// </summary>
        protected internal void ApplyHeaderFields(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            // ii drives the LinkToTxnId loop and stat holds the isfinancecharge text.
            int ii;
            String stat;

            if (c.Yh("referencenumber") != null)
            {
                r.BuildGetRequest(c.Yh("referencenumber"));
            }

            if (!StringUtil.wG(c.Yh("ispending")))
            {
                // The text goes through BoolParser.I first, so the wrapper receives a bool and not
                // the raw input.
                r.EnsureConnectionStringLoaded(BoolParser.I(c.Yh("ispending")));
            }

            if (c.Yh("date") != null)
            {
                // date, shipdate and duedate all pass through FormatIsoDate before being set. The
                // input spec lists the date forms accepted.
                r.SetXPath(FormatIsoDate(c.Yh("date")));
            }


            if (c.Yh("shipdate") != null)
            {
                r.GetCustomField(FormatIsoDate(c.Yh("shipdate")));
            }

            if (c.Yh("duedate") != null)
            {
                r.SetDueDate(FormatIsoDate(c.Yh("duedate")));
            }

            if (c.Yh("shipmethod") != null)
            {
                r.SetShipMethodListId(c.Yh("shipmethod"));
            }

            if (c.Yh("shipmethodid") != null)
            {
                r.SetShipMethodFullName(c.Yh("shipmethodid"));
            }

            if (c.Yh("terms") != null)
            {
                r.FindInvoiceFieldIndex(c.Yh("terms"));
            }

            if (c.Yh("termsid") != null)
            {
                r.GetInvoiceRequest(c.Yh("termsid"));
            }

            if (c.Yh("memo") != null)
            {
                r.LoadCertificateFile(c.Yh("memo"));
            }

            if (c.Yh("ponumber") != null)
            {
                r.SetPoNumber(c.Yh("ponumber"));
            }

            if (c.Yh("fob") != null)
            {
                // Several header values are handed to r.bw as 'Name=value' text.
                // WriteHeaderColumns later hands r.bw the bare name, such as 'FOB' or 'ClassName',
                // so the names used here and there must stay the same.
                r.bw("FOB=" + c.Yh("fob"));
            }

            if (c.Yh("message") != null)
            {
                r.IsCurrentVersionNewer(c.Yh("message"));
            }

            if (c.Yh("messageid") != null)
            {
                r.HasXPathResult(c.Yh("messageid"));
            }

            if (c.Yh("salesrep") != null)
            {
                r.SetSalesRepListId(c.Yh("salesrep"));
            }

            if (c.Yh("salesrepid") != null)
            {
                r.SetSalesRepFullName(c.Yh("salesrepid"));
            }

            if (c.Yh("class") != null)
            {
                r.bw("ClassName=" + c.Yh("class"));
            }

            if (c.Yh("classid") != null)
            {
                r.bw("ClassId=" + c.Yh("classid"));
            }

            if (c.Yh("taxitem") != null)
            {
                r.SetItemSalesTaxListId(c.Yh("taxitem"));
            }

            if (c.Yh("taxitemid") != null)
            {
                r.SetItemSalesTaxFullName(c.Yh("taxitemid"));
            }

            if (c.Yh("customertaxcode") != null)
            {
                r.bw("CustomerSalesTaxName=" + c.Yh("customertaxcode"));
            }

            if (c.Yh("customertaxcodeid") != null)
            {
                r.bw("CustomerSalesTaxId=" + c.Yh("customertaxcodeid"));
            }

            // The count is sent first, then each index just before its value. With two ids the
            // sequence is LinkToTxnIdCount=2, LinkToTxnIdIndex=0, first id, LinkToTxnIdIndex=1,
            // second id. A count of zero or less sends nothing.
            int transactionCount = c.Yd("linktotxnid");
            if (transactionCount > 0)
            {
                r.bw("LinkToTxnIdCount=" + transactionCount);
                for (ii = 0; ii < transactionCount; ii++)
                {
                    r.bw("LinkToTxnIdIndex=" + ii);
                    r.SetInvoiceXPath(c.Ym("linktotxnid", ii));
                }
            }

            if (c.Yh("account") != null)
            {
                r.SetInvoiceItemSalesTaxListId(c.Yh("account"));
            }

            if (c.Yh("accountid") != null)
            {
                r.SetArAccountFullName(c.Yh("accountid"));
            }

            if (!StringUtil.wG(c.Yh("")))
            {
                r.SetIncludeLinkedTxns(BoolParser.I(c.Yh("")));
            }

            if (!StringUtil.wG(c.Yh("istobeemailed")))
            {
                r.bw("IsToBeEmailed=" + StringUtil.kO(c.Yh("istobeemailed"), false));
            }

            if (!StringUtil.wG(c.Yh("istobeprinted")))
            {
                r.SetIsToBePrinted(BoolParser.I(c.Yh("istobeprinted")));
            }

            if (this.HasRequestValue(c.Yh("template")))
            {
                r.BuildInvoiceGetRequest(c.Yh("template"));
            }

            if (this.HasRequestValue(c.Yh("templateid")))
            {
                r.SetInvoiceCustomerFullName(c.Yh("templateid"));
            }

            if (!StringUtil.wG(c.Yh("istaxincluded")))
            {
                r.bw("IsTaxIncluded=" + c.Yh("istaxincluded"));
            }

            if (!StringUtil.wG(c.Yh("exchangerate")))
            {
                r.bw("ExchangeRate=" + c.Yh("exchangerate"));
            }

            if (!StringUtil.wG(c.Yh("balanceinhomecurrency")))
            {
                r.bw("BalanceInHomeCurrency=" + c.Yh("balanceinhomecurrency"));
            }

            if (!StringUtil.wG(c.Yh("currencyname")))
            {
                r.bw("CurrencyName=" + c.Yh("currencyname"));
            }

            if (!StringUtil.wG(c.Yh("currencyid")))
            {
                r.bw("CurrencyId=" + c.Yh("currencyid"));
            }

            if (!StringUtil.wG(c.Yh("other")))
            {
                r.bw("Other=" + c.Yh("other"));
            }

            // Maps the three names given in the input spec to 0, 1 and 2 for r.G.
            // WriteHeaderColumns maps r.W() back the same way. The match is case-sensitive, so any
            // other text, such as 'notset', leaves the setting unchanged.
            if (c.Yh("isfinancecharge") != null)
            {
                stat = c.Yh("isfinancecharge");
                if (stat.Equals("NotSet"))
                {
                    r.G(0);
                }
                else if (stat.Equals("IsFinanceCharge"))
                {
                    r.G(1);
                }
                else if (stat.Equals("NotFinanceCharge"))
                {
                    r.G(2);
                }
            }
        }
        /// <summary>
        /// Mode 1 records the current lines and then applies one ADD, UPDATE or DELETE per
        /// item_behavior entry, matched by itemlineid. Queued line records are written back
        /// afterwards, and absent lines are removed when deleteabsentlines asks for it. Mode 0
        /// clears the lines and writes item i to slot i for each index up to the largest item
        /// count. In any other mode iterationCount stays 0 and the wrapper's lines are left
        /// unchanged.
        /// </summary>
        protected internal void ApplyLineItems(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            String[] oldids = null;
            LineItemList newlines = new LineItemList();
            int iterationCount = 0;

            if (this.GetQbXmlMode() == 1)
            {
                // oldids keeps the r.wf value of every line present before this request. The
                // optional absent-line deletion compares against this snapshot after the lines
                // have changed.
                oldids = new String[r.Ak()];

                for (int i = 0; i < r.Ak(); i++)
                {
                    oldids[i] = r.wf(i);
                    if (!StringUtil.wG(r.wn(i)))
                    {
                        // Existing lines that pass the r.wn check are copied into LineItemRecord
                        // entries in newlines. The write-back loop after the main loop puts them
                        // back.
                        LineItemRecord line = new LineItemRecord();
                        line.S(3);
                        line.wh(r.AH());
                        line.wV(r.ww(i));
                        newlines.Add(line);
                    }
                }

                // In update mode the number of item_behavior entries sets how many lines are
                // processed. Other item inputs beyond that count are never read.
                iterationCount = c.Yd("item_behavior");
            }
            else if (this.GetQbXmlMode() == 0)
            {
                int maxQty = 0;
                IPropertyMap exr = c.Pg();
                // iterationCount becomes the largest Pk value among the names Pg returns for
                // 'item*'. For example, values 3 for one name and 2 for another give 3 passes.
                string[] qtyFields = exr.Pg("item*");
                for (int j = 0; j < qtyFields.Length; j++)
                {
                    if (exr.Pk(qtyFields[j]) > maxQty)
                    {
                        maxQty = exr.Pk(qtyFields[j]);
                    }
                }
                iterationCount = maxQty;
                // Add mode starts from an empty line list, so index i in the loop matches the line
                // added on pass i.
                r.ClearLineItems();
            }

            FieldSet<String> seenIds = new FieldSet<String>();
            String newLines = "";

            for (int i = 0; i < iterationCount; i++)
            {
                String name = c.Ym("itemname", i);
                String id = c.Ym("itemid", i);
                String lineid = c.Ym("itemlineid", i);
                String uom = c.Ym("itemunitofmeasure", i);
                String classname = c.Ym("itemclass", i);
                String classid = c.Ym("itemclassid", i);
                String linkToTxn = c.Ym("itemlinktotxnid", i);
                String linkToTxnLine = c.Ym("itemlinktotxnlineid", i);
                String overrideaccount = c.Ym("itemoverrideaccount", i);
                String overrideaccountid = c.Ym("itemoverrideaccountid", i);
                String serviceDate = c.Ym("itemservicedate", i);
                String ratepercent = c.Ym("itemratepercent", i);
                String pricelevel = c.Ym("itempricelevel", i);
                String pricelevelid = c.Ym("itempricelevelid", i);
                String group = c.Ym("itemgroup", i);
                String groupid = c.Ym("itemgroupid", i);
                String description = c.Ym("itemdescription", i);
                String qty = c.Ym("itemquantity", i);
                String rate = c.Ym("itemrate", i);

                // A trailing percent sign is dropped, so '12.5%' becomes '12.5' before it is used
                // as the rate.
                if (!StringUtil.wG(rate) && rate.EndsWith("%"))
                {
                    rate = rate.Substring(0, rate.Length - 1);
                }

                String tax = c.Ym("itemtaxcode", i);
                String taxid = c.Ym("itemtaxcodeid", i);
                String amount = c.Ym("itemamount", i);
                String other1 = c.Ym("itemother1", i);
                String other2 = c.Ym("itemother2", i);
                String invSiteId = c.Ym("iteminventorysiteid", i);
                String invSiteName = c.Ym("iteminventorysitename", i);
                String serialNumber = c.Ym("itemserialnumber", i);
                String lotNumber = c.Ym("itemlotnumber", i);
                String lineItemBehavior = c.Ym("item_behavior", i);

                if (!seenIds.Contains(lineid))
                {
                    seenIds.Add(lineid);
                }
                // The default target is the loop index. Mode 1 replaces it with the appended or
                // matched position below.
                int newLineIndex = i;

                if (this.GetQbXmlMode() == 1)
                {
                    // Every processed line in update mode needs an explicit behavior. A blank one
                    // stops the whole request with an exception.
                    if (StringUtil.wG(lineItemBehavior))
                    {
                        throw new QbxmlException("The item_behavior must be specified for Update items.");
                    }

                    // The line is skipped only when at least one of group, groupid or lineid has a
                    // value and SyncLineItems then returns true for this index.
                    if (!(StringUtil.wG(group) && StringUtil.wG(groupid) && StringUtil.wG(lineid)) && this.SyncLineItems(newlines, 3, c, i))
                    {
                        continue;
                    }

                    // The behavior is compared in upper case, so 'add' and 'Add' both match. The
                    // target index is r.Ak() read before r.Aq() is called, and '-1' becomes the
                    // stored line id.
                    if (lineItemBehavior.ToUpper().Equals("ADD"))
                    {
                        lineid = "-1";
                        newLineIndex = r.Ak();
                        r.Aq();
                    }
                    else
                    {
                        // The line id is added to newLines with a trailing comma, for example
                        // 'A1,B2,', and then looked up among the current lines. If the scan ends
                        // without a match an exception is thrown.
                        if (!StringUtil.wG(lineid))
                        {
                            newLines += lineid + ",";
                            int pos;
                            for (pos = 0; pos < r.Ak(); pos++)
                            {
                                if (lineid.Equals(r.wf(pos)))
                                {
                                    newLineIndex = pos;
                                    break;
                                }
                            }
                            if (pos == r.Ak())
                            {
                                throw new QbxmlException("The line item of lineid " + lineid + " can not be found.");
                            }
                        }
                        else
                        {
                            throw new QbxmlException("The itemlineid must be specified for update or delete line items.");

                        }
                    }

                    // A deleted line gets no further settings. Later indexes are looked up again
                    // by id, so positions that shift after the removal do not matter.
                    if (lineItemBehavior.ToUpper().Equals("DELETE"))
                    {
                        r.RemoveLineItem(newLineIndex);
                        continue;
                    }
                    else if (lineItemBehavior.ToUpper().Equals("UPDATE"))
                    {
                        // Only inputs that are absent (null) are filled from the existing line, so
                        // the group and item classification below sees the line's current values.
                        // An empty string that was supplied is kept as given.
                        if (group == null)
                        {
                            group = r.wV(newLineIndex);

                        }
                        if (groupid == null)
                        {
                            groupid = r.wn(newLineIndex);
                        }
                        if (name == null)
                        {
                            name = r.GetLineItemName(newLineIndex);
                        }
                        if (id == null)
                        {
                            id = r.GetLineItemExcludeMode(newLineIndex);
                        }

                    }
                    // Stores the line id on the target slot, which is '-1' for a line added in
                    // this pass.
                    r.SetLineItemChildValue(newLineIndex, lineid);

                }
                else if (this.GetQbXmlMode() == 0)
                {
                    r.Aq();
                }

                // Classification order: a group name or id makes a group line. Otherwise an item
                // name or id makes a normal line. Otherwise a bare itemlinktotxnid makes a
                // link-only line.
                bool isLinkOnlyLine = false;
                bool useItemGroup = false;
                if (!StringUtil.wG(group) || !StringUtil.wG(groupid))
                {
                    useItemGroup = true;
                }
                else if (!StringUtil.wG(name) || !StringUtil.wG(id))
                {
                    useItemGroup = false;
                }
                else if (!StringUtil.wG(linkToTxn))
                {
                    isLinkOnlyLine = true;
                }

                // Quantity and unit of measure are set before the branches, so group, link-only
                // and normal lines all receive them.
                if (!StringUtil.wG(qty))
                {
                    r.SetLineItemQuantity(newLineIndex, qty);
                }

                if (this.HasRequestValue(uom))
                {
                    r.SetLineItemUnitOfMeasure(newLineIndex, uom);
                }

                // In add mode a link-only line gets only its transaction link, line link and
                // amount. In update mode the same line falls through to the normal item path.
                if (isLinkOnlyLine && this.GetQbXmlMode() == 0)
                {
                    if (this.HasRequestValue(linkToTxn))
                    {
                        r.SetLineItemInvoiceSalesTaxCodeListId(newLineIndex, linkToTxn);
                    }
                    if (this.HasRequestValue(linkToTxnLine))
                    {
                        r.SetLineItemInvoiceQuantity(newLineIndex, linkToTxnLine);
                    }
                    if (!StringUtil.wG(amount))
                    {
                        r.wf(newLineIndex, amount);
                    }
                    continue;
                }

                // Group lines take only the group name and id here. Description, rate, tax and the
                // other per-item inputs are ignored for them.
                if (useItemGroup)
                {
                    if (!StringUtil.wG(group))
                    {
                        r.SetLineItemItemGroupName(newLineIndex, group);
                    }
                    if (!StringUtil.wG(groupid))
                    {
                        r.SetLineItemItemGroupListId(newLineIndex, groupid);
                    }

                    continue;
                }

                if (!StringUtil.wG(name))
                {
                    r.SetLineItemName(newLineIndex, name);
                }
                if (!StringUtil.wG(id))
                {
                    r.SetLineItemExcludeMode(newLineIndex, id);
                }
                if (this.HasRequestValue(description))
                {
                    r.SetLineItemDescription(newLineIndex, description);
                }
                if (this.HasRequestValue(classname))
                {
                    r.SetLineItemClassName(newLineIndex, classname);
                }
                if (this.HasRequestValue(classid))
                {
                    r.SetLineItemClassListId(newLineIndex, classid);
                }
                if (this.HasRequestValue(serviceDate))
                {
                    r.SetLineItemServiceItemGroupName(newLineIndex, this.FormatIsoDate(serviceDate));
                }
                if (this.HasRequestValue(overrideaccount))
                {
                    r.SetLineItemOverrideItemAccountName(newLineIndex, overrideaccount);
                }
                if (this.HasRequestValue(overrideaccountid))
                {
                    r.SetLineItemItemOverrideName(newLineIndex, overrideaccountid);
                }
                // An amount is ignored when a rate percent is also given. For example, itemamount
                // 50 with itemratepercent 10 leaves the amount unset.
                if (!StringUtil.wG(amount) && StringUtil.wG(ratepercent))
                {
                    r.wf(newLineIndex, amount);
                }
                if (this.HasRequestValue(tax))
                {
                    r.SetLineItemSalesTaxCodeName(newLineIndex, tax);
                }
                if (this.HasRequestValue(taxid))
                {
                    r.SetLineItemSalesTaxCodeListId(newLineIndex, taxid);
                }
                if (this.HasRequestValue(other1))
                {
                    r.SetLineItemServiceMinVersion(newLineIndex, other1);
                }
                if (this.HasRequestValue(other2))
                {
                    r.SetLineItemOverrideName(newLineIndex, other2);
                }
                // These four values are handed to r.bw under 'LineItems[n].Name' keys, and
                // WriteLineItemRows uses the same keys to read them back.
                if (this.HasRequestValue(invSiteId))
                {
                    r.bw("LineItems[" + newLineIndex + "].InventorySiteId=" + invSiteId);
                }
                if (this.HasRequestValue(invSiteName))
                {
                    r.bw("LineItems[" + newLineIndex + "].InventorySiteName=" + invSiteName);
                }
                if (this.HasRequestValue(serialNumber))
                {
                    r.bw("LineItems[" + newLineIndex + "].SerialNumber=" + serialNumber);
                }
                if (this.HasRequestValue(lotNumber))
                {
                    r.bw("LineItems[" + newLineIndex + "].LotNumber=" + lotNumber);
                }
                // Only the first non-blank price input in this order is applied: rate, rate
                // percent, price level, price level id.
                if (!StringUtil.wG(rate))
                {
                    r.SetLineItemRate(newLineIndex, rate);
                }
                else if (!StringUtil.wG(ratepercent))
                {
                    r.SetLineItemRatePercent(newLineIndex, ratepercent);
                }
                else if (!StringUtil.wG(pricelevel))
                {
                    r.SetLineItemPriceLevelListId(newLineIndex, pricelevel);
                }
                else if (!StringUtil.wG(pricelevelid))
                {
                    r.SetLineItemPriceLevelName(newLineIndex, pricelevelid);
                }

                // An update that supplies neither amount nor rate percent has its amount
                // recomputed from the rate and quantity now on the line. For example, 3 and 2.50
                // give FormatAmount(7.5). A negative parse result for either value leaves the
                // amount as it is.
                if (this.GetQbXmlMode() == 1 && lineItemBehavior.ToUpper().Equals("UPDATE") && StringUtil.wG(amount) && StringUtil.wG(ratepercent))
                {
                    double qty1 = 0;
                    double rate1 = 0;
                    qty1 = this.ParseAmountOrNegative(r.GetLineItemRate(newLineIndex));
                    rate1 = this.ParseAmountOrNegative(r.GetLineItemQuantity(newLineIndex));
                    if (qty1 >= 0 && rate1 >= 0)
                    {
                        r.wf(newLineIndex, FormatAmount(qty1 * rate1));
                    }
                }
            }

            // Writes back the queued line records. Those with id '-1' are appended at the current
            // count. Others update the line whose r.wf value matches and have their id added to
            // newLines. A record with no match changes nothing.
            if (this.GetQbXmlMode() == 1)
            {
                for (int i = 0; i < newlines.U(); i++)
                {
                    int newPos = r.Ak();
                    LineItemRecord newLine = (LineItemRecord)newlines.t(i);
                    String id = newLine.F();

                    if (id.Equals("-1"))
                    {
                        r.Aq();
                        r.SetLineItemCachedValue(newPos, newLine.Q());
                        continue;
                    }

                    newLines += id + ",";
                    int pos;

                    for (pos = 0; pos < newPos; pos++)
                    {
                        if (id.Equals(r.wf(pos)))
                        {
                            r.SetLineItemCachedValue(pos, newLine.Q());
                            break;
                        }
                    }
                }

                // Runs only when deleteabsentlines, in lower case, contains 'invoicelineitems'.
                // Each original id not found in newLines is removed from the current lines.
                if (this.GetQbXmlMode() == 1 && !StringUtil.wG(c.Yh("deleteabsentlines")))
                {
                    String section = c.Yh("deleteabsentlines").ToLower();
                    if (section.Contains("invoicelineitems"))
                    {
                        for (int i = 0; i < oldids.Length; i++)
                        {
                            String id = oldids[i];
                            if (newLines.IndexOf(id) == -1)
                            {
                                for (int pos = 0; pos < r.Ak(); pos++)
                                {
                                    if (id.Equals(r.wf(pos)))
                                    {
                                        r.RemoveLineItem(pos);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The check runs after all deletions, so removing every line in update mode fails
                // the request instead of leaving an empty invoice.
                if (r.Ak() == 0)
                {
                    throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
                }

            }
        }


        /// <summary>
        /// IncludeRetElements is always set first. r.GetRequest(r.Al()) is called before the loop
        /// when any customfield_name entries exist, and again after it when at least one name was
        /// set. Blank names are skipped, and a missing value is sent as an empty string.
        /// Invoice-specific custom fields are added last.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            int noOfCustomFields = c.Yd("customfield_name");
            bool hasCustomField = false;
            r.bw("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            if (noOfCustomFields > 0)
            {
                r.GetRequest(r.Al());
            }
            for (int i = 0; i < noOfCustomFields; i++)
            {
                String cusomFieldName = c.Ym("customfield_name", i);
                if (!StringUtil.wG(cusomFieldName))
                {
                    String customFieldValue = c.Ym("customfield_value", i);
                    customFieldValue = customFieldValue != null ? customFieldValue : "";
                    r.SetCustomField(cusomFieldName, customFieldValue);
                    hasCustomField = true;
                }
            }

            if (hasCustomField)
            {
                r.GetRequest(r.Al());
            }

            this.AddInvoiceCustomFields(c, r);
        }

        protected internal void TranslateResponse(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            // An empty paging token and an empty element list. The empty list makes
            // WriteHeaderColumns emit every header column.
            WriteResponse(c, r, "", new FieldSet<String>());
        }
        /// <summary>
        /// outputitem 'lineitem' gives one row per line and 'linkedtxn' gives one row per linked
        /// transaction, each repeating the header columns. Any other value, including none, gives a
        /// single row with header, linked-transaction and line columns, followed by rows@next and
        /// c.Ps(). The match is case-sensitive.
        /// </summary>
        protected internal void WriteResponse(IDocumentModel c, ExtendedItemRecordWrapper r, String rows_next, FieldSet<String> requestElementList)
        {
            try
            {
                // The response is logged first, so the log entry is written even when building the
                // output then fails.
                this.LogResponse(c, r);

                String outputitem = c.Yh("outputitem");

                if (!StringUtil.wG(outputitem) && outputitem.Equals("lineitem"))
                {
                    WriteLineItemRows(c, r, true, rows_next, requestElementList);
                }
                else if (!StringUtil.wG(outputitem) && outputitem.Equals("linkedtxn"))
                {
                    WriteLinkedTransactions(c, r, true, rows_next, requestElementList);
                }
                else
                {
                    WriteHeaderColumns(c, r, requestElementList);
                    WriteLinkedTransactions(c, r, false, rows_next, requestElementList);
                    WriteLineItemRows(c, r, false, rows_next, requestElementList);
                    c.Yw("rows@next", rows_next);
                    c.Ps();
                }
            }
            catch (System.Exception ex)
            {
                // Every exception, including a QbxmlException raised inside, leaves this method
                // wrapped in a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// A count of zero means no filter. Otherwise a column is written only when its qbXML
        /// element name is in the list. For example, {"TxnID","Memo"} writes id and memo, plus
        /// linktotxnid and includelinkedtxns, which are written unconditionally.
        /// </summary>
        private void WriteHeaderColumns(IDocumentModel c, ExtendedItemRecordWrapper r, FieldSet<string> requestElementList)
        {
            int requestElementsCount = requestElementList.B();
            if (requestElementsCount == 0 || requestElementList.Contains("TxnID"))
            {
                c.Yw("id", r.Al());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("RefNumber"))
            {
                c.Yw("referencenumber", r.GetInvoiceIncludeLinkedTxns());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("Memo"))
            {
                c.Yw("memo", r.GetMemo());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("PONumber"))
            {
                c.Yw("ponumber", r.GetIncludeLineItems());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("IsPending"))
            {
                // Concatenating a bool with "" gives "True" or "False", so these columns carry
                // those texts.
                c.Yw("ispending", "" + r.GetIsPending());

            }
            if (requestElementsCount == 0 || requestElementList.Contains("IsPaid"))
            {
                c.Yw("ispaid", "" + r.IsQbpos());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("IsTaxIncluded"))
            {
                c.Yw("istaxincluded", r.bw("IsTaxIncluded"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("SuggestedDiscountAmount"))
            {
                c.Yw("suggesteddiscountamount", r.bw("SuggestedDiscountAmount"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ExchangeRate"))
            {
                c.Yw("exchangerate", r.bw("ExchangeRate"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("BalanceRemainingInHomeCurrency"))
            {
                c.Yw("balanceinhomecurrency", r.bw("BalanceInHomeCurrency"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("BalanceRemaining"))
            {
                c.Yw("balance", r.GetInvoiceShipMethodFullName());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("SalesTaxPercentage"))
            {
                c.Yw("taxpercent", r.bw("SalesTaxPercentage"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("IsToBePrinted"))
            {
                c.Yw("istobeprinted", "" + r.GetIsToBePrinted());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("AppliedAmount"))
            {
                c.Yw("appliedamount", r.GetInvoiceShipMethodListId());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("IsToBeEmailed"))
            {
                c.Yw("istobeemailed", "" + StringUtil.kO(r.bw("IsToBeEmailed"), false));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("EditSequence"))
            {
                c.Yw("editsequence", r.bw("EditSequence"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("TxnNumber"))
            {
                c.Yw("txnnumber", r.bw("TransactionNumber"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("BillAddress"))
            {
                this.ExtractAddressFields(c, "billing", r.GetBillAddress());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ShipAddress"))
            {
                this.ExtractAddressFields(c, "shipping", r.RejectWebExport());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("FOB"))
            {
                c.Yw("fob", r.bw("FOB"));
            }

            // These two columns ignore the element filter.
            c.Yw("linktotxnid", r.ModRequestCloseTag());
            c.Yw("includelinkedtxns", "" + r.GetIncludeLinkedTxns());

            if (requestElementsCount == 0 || requestElementList.Contains("CustomerRef"))
            {
                c.Yw("customername", r.HasQboeCredentials());
                c.Yw("customerid", r.ParseConnectionString());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ShipMethodRef"))
            {
                c.Yw("shipmethod", r.GetShipMethodListId());
                c.Yw("shipmethodid", r.GetShipMethodFullName());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("TermsRef"))
            {
                c.Yw("terms", r.GetTermsListId());
                c.Yw("termsid", r.GetMessageFooter());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("SalesRepRef"))
            {
                c.Yw("salesrep", r.GetSalesRepListId());
                c.Yw("salesrepid", r.GetElementName());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ClassRef"))
            {
                c.Yw("class", r.bw("ClassName"));
                c.Yw("classid", r.bw("ClassId"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ARAccountRef"))
            {
                c.Yw("account", r.IsEnforceMaxLength());
                c.Yw("accountid", r.AddRequestOpenTag());
            }

            if (requestElementsCount == 0 || requestElementList.Contains("CurrencyRef"))
            {
                c.Yw("currencyname", r.bw("CurrencyName"));
                c.Yw("currencyid", r.bw("CurrencyId"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("CustomerMsgRef"))
            {
                c.Yw("message", r.GetCustomerMessageListId());
                c.Yw("messageid", r.GetCustomerMessageFullName());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("ItemSalesTaxRef"))
            {
                c.Yw("taxitem", r.GetItemSalesTaxListId());
                c.Yw("taxitemid", r.GetItemSalesTaxFullName());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("TemplateRef"))
            {
                c.Yw("template", r.IsDebugTrace());
                c.Yw("templateid", r.AddInvoiceRequestOpenTag());
            }
            if (requestElementsCount == 0 || requestElementList.Contains("CustomerSalesTaxCodeRef"))
            {
                c.Yw("customertaxcode", r.bw("CustomerSalesTaxName"));
                c.Yw("customertaxcodeid", r.bw("CustomerSalesTaxId"));
            }
            if (requestElementsCount == 0 || requestElementList.Contains("InvoiceLineRet"))
            {

                // Uses the same counts that the linked-transaction and line loops use, so the
                // reported counts match the rows those loops produce.
                int transactionCount = r.AC();
                int itemCount = r.Ak();
                c.Yw("transactioncount", "" + transactionCount);
                c.Yw("itemcount", "" + itemCount);
            }

            if (requestElementsCount == 0 || requestElementList.Contains("IsFinanceCharge"))
            {
                // Reverses the mapping done in ApplyHeaderFields. A value other than 0, 1 or 2
                // writes no isfinancecharge column.
                if (r.W() == 0)
                {
                    c.Yw("isfinancecharge", "NotSet");
                }
                else if (r.W() == 1)
                {
                    c.Yw("isfinancecharge", "IsFinanceCharge");
                }
                else if (r.W() == 2)
                {
                    c.Yw("isfinancecharge", "NotFinanceCharge");
                }
            }

            // Empty text leaves the value at 0 without calling StringUtil.B. amount and tax are
            // nested in the Subtotal check, so a filter without Subtotal omits them even when
            // SalesTaxTotal is listed. For example, if StringUtil.B yields 100 and 8.25, amount is
            // '108.25'.
            if (requestElementsCount == 0 || requestElementList.Contains("Subtotal"))
            {
                double mysubtotal = 0;
                if (!r.Ad().Equals(""))
                {
                    mysubtotal = StringUtil.B(r.Ad(), 0);
                }

                c.Yw("subtotal", r.Ad());

                if (requestElementsCount == 0 || requestElementList.Contains("SalesTaxTotal"))
                {
                    double mytax = 0;
                    if (!r.Ap().Equals(""))
                    {
                        mytax = StringUtil.B(r.Ap(), 0);
                    }
                    c.Yw("amount", "" + (mysubtotal + mytax));
                    c.Yw("tax", r.Ap());
                }
            }

            // Dates, times and Other are written only when StringUtil.wG is false for them, so
            // such a column can be missing from a row entirely.
            if ((requestElementsCount == 0 || requestElementList.Contains("SuggestedDiscountDate")) && !StringUtil.wG(r.bw("SuggestedDiscountDate")))
            {
                c.Yw("suggesteddiscountdate", r.bw("SuggestedDiscountDate"));
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("TxnDate")) && !StringUtil.wG(r.GetRequestMessage()))
            {
                c.Yw("date", r.GetRequestMessage());
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("ShipDate")) && !StringUtil.wG(r.GetShipDate()))
            {
                c.Yw("shipdate", r.GetShipDate());
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("DueDate")) && !StringUtil.wG(r.GetMessageSetId()))
            {
                c.Yw("duedate", r.GetMessageSetId());
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("Other")) && !StringUtil.wG(r.bw("other")))
            {
                c.Yw("other", r.bw("other"));
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("TimeCreated")) && !StringUtil.wG(r.bw("TimeCreated")))
            {
                c.Yw("timecreated", r.bw("TimeCreated"));
            }

            if ((requestElementsCount == 0 || requestElementList.Contains("TimeModified")) && !StringUtil.wG(r.bw("TimeModified")))
            {
                c.Yw("timemodified", r.bw("TimeModified"));
            }

            // Custom fields come from the raw response XML, not from the wrapper's field
            // accessors.
            AddCustomFieldsFromXml(c, r.GetResponseXml());
        }


        /// <summary>
        /// Writes the indexed transaction columns for each of the r.AC() linked transactions, with
        /// a null reference number or type sent as an empty string. In row mode each transaction
        /// then repeats the header columns and closes its own row with c.Ps().
        /// </summary>
        private void WriteLinkedTransactions(IDocumentModel c, ExtendedItemRecordWrapper r, bool withdatasrcs, String rows_next, FieldSet<String> requestElementList)
        {
            for (int i = 0; i < r.AC(); i++)
            {
                c.Yw("transactionid#", r.GetLinkedTxnRequirement(i));
                c.Yw("transactiondate#", r.GetLinkedTxnReady(i));
                c.Yw("transactionlinktype#", r.GetLinkedTxnFlagged(i));
                c.Yw("transactionreferencenumber#", r.GetLinkedTxnParent(i) == null ? "" : r.GetLinkedTxnParent(i));
                c.Yw("transactiontype#", r.GetLinkedTxnFlags(i) == null ? "" : r.GetLinkedTxnFlags(i));
                c.Yw("transactionamount#", r.GetLinkedTxnAmount(i));
                if (withdatasrcs)
                {
                    WriteHeaderColumns(c, r, requestElementList);
                    c.Yw("rows@next", rows_next);
                    c.Ps();
                }
            }
        }


        /// <summary>
        /// Writes the indexed columns for each of the r.Ak() lines. When the value written as
        /// itemgroup# is non-blank, the group's amount and custom fields come from a
        /// LineItemRecord, followed by one column set per grouped entry. In row mode the group and
        /// each grouped entry are separate rows, so a group with two entries gives three rows.
        /// </summary>
        private void WriteLineItemRows(IDocumentModel c, ExtendedItemRecordWrapper r, bool withdatasrcs, String rows_next, FieldSet<String> requestElementList)
        {
            for (int i = 0; i < r.Ak(); i++)
            {
                c.Yw("itemid#", r.GetLineItemExcludeMode(i));
                c.Yw("itemlineid#", r.wf(i));
                c.Yw("itemname#", r.GetLineItemName(i));
                c.Yw("itemgroup#", r.wV(i));
                c.Yw("itemgroupid#", r.wn(i));
                c.Yw("itemquantity#", r.GetLineItemQuantity(i));

                // A trailing '%' is dropped from the rate, so '10%' is written as '10'.
                String rate = r.GetLineItemRate(i);
                if (!StringUtil.wG(rate) && rate.EndsWith("%"))
                {
                    rate = rate.Substring(0, rate.Length - 1);
                }

                c.Yw("itemrate#", rate);
                c.Yw("itemdescription#", r.GetLineItemDescription(i));
                c.Yw("itemtaxcode#", r.GetLineItemSalesTaxCodeName(i));
                c.Yw("itemtaxcodeid#", r.GetLineItemSalesTaxCodeListId(i));
                c.Yw("itemunitofmeasure#", r.GetLineItemUnitOfMeasure(i));
                c.Yw("itemratepercent#", r.GetLineItemRatePercent(i));
                c.Yw("itemclass#", r.GetLineItemClassName(i));
                c.Yw("itemclassid#", r.GetLineItemClassListId(i));

                // The service date is written only when StringUtil.wG is false for it. Grouped
                // entries below always write it.
                if (!StringUtil.wG(r.GetLineItemServiceItemGroupName(i)))
                {
                    c.Yw("itemservicedate#", r.GetLineItemServiceItemGroupName(i));
                }

                c.Yw("itemoverrideaccount#", r.GetLineItemOverrideItemAccountName(i));
                c.Yw("itemoverrideaccountid#", r.GetLineItemItemOverrideName(i));
                c.Yw("itemlinktotxnid#", r.GetLineItemInvoiceSalesTaxCodeListId(i));
                c.Yw("itemlinktotxnlineid#", r.GetLineItemInvoiceQuantity(i));
                c.Yw("itemother1#", r.GetLineItemServiceMinVersion(i));
                c.Yw("itemother2#", r.GetLineItemOverrideName(i));

                // Read back with the 'LineItems[n]' keys that ApplyLineItems uses when it writes
                // these values.
                c.Yw("iteminventorysiteid#", r.bw("LineItems[" + i + "].InventorySiteId"));
                c.Yw("iteminventorysitename#", r.bw("LineItems[" + i + "].InventorySiteName"));
                c.Yw("itemserialnumber#", r.bw("LineItems[" + i + "].SerialNumber"));
                c.Yw("itemlotnumber#", r.bw("LineItems[" + i + "].LotNumber"));
                c.Yw("ItemUOMSetListID#", r.bw("LineItems.OverrideUOMSetId[" + i + "]"));
                c.Yw("ItemUOMSetFullName#", r.bw("LineItems.OverrideUOMSetName[" + i + "]"));

                String groupid = r.wV(i);
                if (!StringUtil.wG(groupid))
                {
                    LineItemRecord expandedItemGroup = new LineItemRecord();
                    expandedItemGroup.S(3);
                    expandedItemGroup.wh(r.AH());
                    expandedItemGroup.wV(r.ww(i));
                    c.Yw("itemamount#", expandedItemGroup.R());
                    c.Yw("itemcustomfields#", ExtractDataExtXml(c, r.ww(i), true, c.Yh("customFieldMode")));
                    if (withdatasrcs)
                    {
                        WriteHeaderColumns(c, r, requestElementList);
                        c.Yw("rows@next", rows_next);

                        c.Ps();
                    }

                    for (int j = 0; j < expandedItemGroup.l(); j++)
                    {
                        c.Yw("itemamount#", expandedItemGroup.e(j));
                        c.Yw("itemid#", expandedItemGroup.ww(j));
                        c.Yw("itemlineid#", expandedItemGroup.wb(j));
                        c.Yw("itemname#", expandedItemGroup.wm(j));
                        c.Yw("itemgroup#", expandedItemGroup.y());
                        c.Yw("itemgroupid#", expandedItemGroup.N());
                        c.Yw("itemquantity#", expandedItemGroup.wT(j));

                        rate = expandedItemGroup.wc(j);
                        if (!StringUtil.wG(rate) && rate.EndsWith("%"))
                        {
                            rate = rate.Substring(0, rate.Length - 1);
                        }

                        c.Yw("itemrate#", rate);
                        c.Yw("itemdescription#", expandedItemGroup.wf(j));
                        c.Yw("itemtaxcode#", expandedItemGroup.wa(j));
                        c.Yw("itemunitofmeasure#", expandedItemGroup.wG(j));
                        c.Yw("itemratepercent#", expandedItemGroup.GetItemIcon(j));
                        c.Yw("itemclass#", expandedItemGroup.Q(j));
                        c.Yw("itemclassid#", expandedItemGroup.G(j));
                        c.Yw("itemservicedate#", expandedItemGroup.GetItemTooltip(j));
                        c.Yw("itemoverrideaccount#", expandedItemGroup.wJ(j));
                        c.Yw("itemoverrideaccountid#", expandedItemGroup.wI(j));
                        // Grouped entries repeat the link columns of their parent line i, not
                        // values of their own.
                        c.Yw("itemlinktotxnid#", r.GetLineItemInvoiceSalesTaxCodeListId(i));
                        c.Yw("itemlinktotxnlineid#", r.GetLineItemInvoiceQuantity(i));
                        c.Yw("itemother1#", expandedItemGroup.GetItemHeight(j));
                        c.Yw("itemother2#", expandedItemGroup.GetItemOwner(j));
                        c.Yw("itemcustomfields#", this.GetCustomFieldXml(c, expandedItemGroup.c(j)));
                        c.Yw("itemIsGetPrintItemsInGroup#", "" + expandedItemGroup.IsReady());

                        if (withdatasrcs)
                        {
                            WriteHeaderColumns(c, r, requestElementList);
                            c.Yw("rows@next", rows_next);

                            c.Ps();
                        }
                    }
                }
                else
                {
                    // Non-group lines take custom fields from r.ww(i) and the amount from
                    // GetLineItemAltVersion.
                    c.Yw("itemcustomfields#", this.GetCustomFieldXml( c, r.ww(i)));
                    c.Yw("itemamount#", r.GetLineItemAltVersion(i));
                    if (withdatasrcs)
                    {
                        WriteHeaderColumns(c, r, requestElementList);
                        c.Yw("rows@next", rows_next);

                        c.Ps();
                    }
                }
            }
        }

        /// <summary>
        /// Writes only when logfile is non-blank. Mode 1 logs r.AM() as an update request and mode
        /// 0 as an add request. Any other mode logs only StringUtil.mL(this) followed by ' request
        /// sent'.
        /// </summary>
        protected internal void LogRequest(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            String log = c.Yh("logfile");
            if (!StringUtil.wG(log))
            {
                String str = "";
                if (this.GetQbXmlMode() == 1)
                {
                    str += "Update request:\r\n" + r.AM() + "\r\n";
                }
                else if (this.GetQbXmlMode() == 0)
                {
                    str += "Add request:\r\n" + r.AM() + "\r\n";
                }
                else
                {
                    str += StringUtil.mL(this) + " request sent\r\n";
                }

                // Each entry starts with a line break and is passed to Logger.I(log).e with 3 as
                // its first argument.
                Logger.I(log).e(3, "\r\n" + str);
            }
        }
        /// <summary>
        /// Uses the same logfile gate as LogRequest and writes the full response XML.
        /// </summary>
        protected internal void LogResponse(IDocumentModel c, ExtendedItemRecordWrapper r)
        {
            String log = c.Yh("logfile");
            if (!StringUtil.wG(log))
            {
                Logger.I(log).e(3, "\r\nResponse:\r\n" + r.GetResponseXml());
            }
        }

        public InvoiceRequestAdapter()
        {
        }

        /// <summary>
        /// Runs once, before the first use of the class, so OutputSpec is filled by the time an
        /// instance exists. QbRequestWriter.N supplies the billing and shipping entries, and the
        /// two shared custom-field fragments are spliced in.
        /// </summary>
        static InvoiceRequestAdapter()
        {
            OutputSpec = @"<output name=referencenumber            desc='The transaction reference number.'/>" +
            @"<output name=id                       desc='The unique identifier for the invoice.'/>" +
            @"<output name=customername             desc='The name of the customer on the invoice.'/>" +
            @"<output name=customerid               desc='The id of the customer on the invoice.'/>" +
            @"<output name=account                  desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
            @"<output name=accountid                desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
            @"<output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.' />" +
            @"<output name=linktotxnid              desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" +
            @"<output name=date                     desc='The date of the transaction.'/>" +
            @"<output name=shipmethod                  desc='The shipping method associated with the invoice.'/>" +
            @"<output name=shipmethodid                desc='The shipping method associated with the invoice.'/>" +
            @"<output name=shipdate                 desc='The shipping date associated with the invoice.'/>" +
            @"<output name=memo                     desc='A memo regarding this transaction.'/>" +
            @"<output name=amount                  desc='The total amount for this invoice.'/>" +
            @"<output name=fob                      desc='Freight on board.'/>" +
            @"<output name=message                  desc='A message to the customer to appear in the invoice.'/>" +
            @"<output name=messageid                desc='A message to the customer to appear in the invoice.'/>" +
            @"<output name=salesrep                 desc='A reference to (initials of) sales rep.'/>" +
            @"<output name=salesrepid               desc='A reference to (initials of) sales rep.'/>" +
            @"<output name=class                    desc='A reference to the class of transaction.'/>" +
            @"<output name=classid                  desc='A reference to the class of transaction.'/>" +
            QbRequestWriter.N("billing", "Invoice", "billing ") +
            QbRequestWriter.N("shipping", "Invoice", "shipping ") +
            @"<output name=subtotal                 desc='The gross subtotal of the invoice. This does not include tax/amount already paid.'/>" +
            @"<output name=tax                      desc='The total sales tax applied to this transaction.'/>" +
            @"<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" +
            @"<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" +
            @"<output name=taxpercent               desc='The percentage charged for sales tax.'/>" +
            @"<output name=itemcount                desc='The count of line items.'/>" +
            @"<output name=itemid#                  desc='The item identifier.'/>" +
            @"<output name=itemname#                desc='The item name.'/>" +
            @"<output name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" +
            @"<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>" +
            @"<output name=itemclass#               desc='Reference to the class of the item.'/>" +
            @"<output name=itemclassid#             desc='Reference to the class of the item.'/>" +
            @"<output name=itemlinktotxnid#         desc='A link to an existing SalesOrder transaction.'/>" +
            @"<output name=itemlinktotxnlineid#     desc='A link to a specific line of an existing SalesOrder transaction.'/>" +
            @"<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
            @"<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
            @"<output name=itemratepercent#         desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
            @"<output name=itemgroup#               desc='Item group name. Reference to a group of line items this item is part of.'/>" +
            @"<output name=itemgroupid#             desc='Item group id. Reference to a group of line items this item is part of.'/>" +
            @"<output name=itemdescription#         desc='A description of the item.'/>" +
            @"<output name=itemquantity#            desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
            @"<output name=itemrate#                desc='The unit rate charged for this item.'/>" +
            @"<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>" +
            @"<output name=itemtaxcodeid#           desc='Sales tax information for this item (taxable or non-taxable).'/>" +
            @"<output name=itemamount#              desc='Total amount for this item.'/>" +
            @"<output name=itemother1#              desc='The Other1 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<output name=itemother2#              desc='The Other2 field of this lineitem. QBXMLVersion must be set to 6.0 or higher.'/>" +
            @"<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
            @"<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
            @"<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>" +
            @"<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>" +
            QbRequestWriter.ItemCustomFieldsOutputSpec +
            @"<output name=transactionid#                   desc='The ID of the linked transaction.'/>" +
            @"<output name=transactiontype#                 desc='The type of the linked transaction.'/>" +
            @"<output name=transactionreferencenumber#            desc='The reference number of the linked transaction.'/>" +
            @"<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" +
            @"<output name=transactionamount#               desc='The amount of the linked transaction.'/>" +
            @"<output name=transactiondate#                 desc='The date of the linked transaction.'/>" +
            @"<output name=txnnumber                desc='The transaction number.'/>" +
            @"<output name=template                 desc='The template used by this transaction.'/>" +
            @"<output name=templateid               desc='The template used by this transaction.'/>" +
            @"<output name=istaxincluded            desc='Determines if tax is included in the transaction amount.'/>" +
            @"<output name=suggesteddiscountamount  desc='A suggested discount amount for the Invoice.'/>" +
            @"<output name=suggesteddiscountdate    desc='A suggested discount date for the Invoice.'/>" +
            @"<output name=exchangerate             desc='Currency exchange rate for this invoice.'/>" +
            @"<output name=balanceinhomecurrency    desc='Balance remaining in units of the home currency.'/>" +
            @"<output name=currencyname             desc='Name of the currency code used for this invoice.'/>" +
            @"<output name=currencyid               desc='Id of the currency code used for this invoice.'/>" +
            @"<output name=ponumber                 desc='The purchase order number.'/>" +
            @"<output name=duedate                  desc='The date when payment is due.'/>" +
            @"<output name=terms                    desc='The payment terms.'/>" +
            @"<output name=appliedamount            desc='The total amount of applied credits and payments.'/>" +
            @"<output name=balance                  desc='The unpaid amount for this sale.'/>" +
            @"<output name=customertaxcode          desc='The tax code specific to this customer.'/>" +
            @"<output name=customertaxcodeid        desc='The tax code specific to this customer.'/>" +
            @"<output name=istobeprinted            desc='Whether this invoice is to be printed.'/>" +
            @"<output name=istobeemailed            desc='Whether this invoice is to be emailed.'/>" +
            @"<output name=ispaid                   desc='Whether this invoice has been paid in full.'/>" +
            @"<output name=ispending                desc='The transaction status (whether this transaction has been completed or it is still pending).'/>" +
            @"<output name=isfinancecharge          desc='Whether this invoice includes a finance charge.'/>" +
            @"<output name=timecreated              desc='The time the invoice was created.'/>" +
            @"<output name=timemodified             desc='The time the invoice was modified.'/>" +
            @"<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
            "<output name=other\t\t                 desc='Other data associated with the invoice. QBXMLVersion must be set to 6.0 or higher.'/>" +
            QbRequestWriter.CustomFieldOutputSpec;
        }
    }
}
