/*
 * Turns named request values into the header fields and line lists of a BillRequest, and writes a
 * BillRequest's values back out as named output values. ApplyRequest copies the header values
 * first and then hands off to ApplyItemLines and ApplyExpenseLines. GetQbXmlMode() picks how lines
 * are handled: mode 0 clears the lists and rebuilds them in request order, and LogRequest logs it
 * as an add request. Mode 1 edits existing lines, matched by line id with a per-line behavior of
 * ADD, DELETE or UPDATE, and is logged as an update request. On output, WriteFilteredOutput logs
 * the response and writes either one combined block or one row per entry of the kind named by
 * outputitem. The Get...Fields methods and the static Output... strings describe the input and
 * output names these methods read and write.
 */
using System ;
using System.Security.Cryptography ;
using System.Xml.Schema ;
using System.Xml.Serialization ;
using System.Management ;
using System.Windows.Forms ;

namespace QuickBooksRequests
{
    /// <summary>
    /// Besides the static description strings, the class body declares no fields. Its methods work
    /// only on the IDocumentModel and BillRequest they are given, and GetQbXmlMode() chooses
    /// between the rebuild path (0) and the edit path (1).
    /// </summary>
    internal class QbxmlTransactionBuilder : QbRequestWriter
    {
        /// <summary>
        /// Builds the input description for line-item values. Names ending in # are the ones
        /// ApplyItemLines reads per line through request.Ym with a line index. The itemlineid and
        /// item_behavior entries are added only when GetQbXmlMode() returns 1, because only that
        /// path looks lines up by id and requires a behavior for every line.
        /// </summary>
        protected internal virtual string GetItemFields()
        {
            // The tab and space runs only pad the text inside each entry. The entries are joined
            // with no separator, so each one must stay a complete <input .../> element for the
            // string to keep its shape.
            string fields = "<input name=itemname#     " +
                    "\t\t\t\t    desc='The name of the kind of item.' />" +
                    "<input name=itemid#     " +
                    "\t\t\t\t            desc='The id of the kind of item.' />" +
                    "<input name=itemgroup#     " +
                    "\t\t\t\t        desc='The name of the group of line items.' />" +
                    "<input name=itemgroupid#     " +
                    "\t\t\t\t      desc='The id of the group of line items.' />" +
                    "<input name=itemdescription#     " +
                    "\t\t\t\t  desc='A description of the item.' />" +
                    "<input name=itemquantity#     " +
                    "\t\t\t\t      desc='The quantity of items or item group.' />" +
                    "<input name=itemtaxcode#     " +
                    "\t\t\t    \t  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +
                    "<input name=itemtaxcodeid#     " +
                    "\t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" +
                    "<input name=itemamount#     " +
                    "\t\t\t\t        desc='The total amount of this item.' />" +
                    "<input name=itemunitofmeasure#     " +
                    "\t\t\t\tdesc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" +
                    "<input name=itemoverrideaccount#     " +
                    "\t\t\tdesc='An account which will override the default account for the line item.' />" +
                    "<input name=itemoverrideaccountid#     " +
                    "\t\tdesc='An account which will override the default account for the line item.' />" +
                    "<input name=itemcost#     " +
                    "\t\t\t\t          desc='Unit cost for an item.' />" +
                    "<input name=itemcustomer#     " +
                    "\t\t\t\t      desc='The name of the customer who ordered the item. ' />" +
                    "<input name=itemcustomerid#     " +
                    "\t\t\t\t    desc='The unique id of the customer who ordered the item. ' />" +
                    "<input name=itemclass#     " +
                    "\t\t\t\t        desc='The class of item.' />" +
                    "<input name=itemclassid#     " +
                    "\t\t\t\t      desc='Unique id for the class of item.' />" +
                    (GetQbXmlMode() == 1 ? "<input name=itemlineid#     " +
                "desc='The line id of the item. This lineId used to update this item.' />" : "") +
                    (GetQbXmlMode() == 1 ? "<input name=item_behavior#   " +
                "desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' " +
                "values='ADD,DELETE,UPDATE'/>" : "") +
                    "<input name=itembillablestatus#     " +
                    "\t\t\t\tdesc='Billing status of this item.' " +
                "values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";

            return fields;
        }

        /// <summary>
        /// Describes the expense-line inputs that ApplyExpenseLines reads per line with request.Ym.
        /// Only expensebehavior depends on GetQbXmlMode() returning 1. expenselineid is listed in
        /// both modes, while ApplyExpenseLines uses it for lookups only in mode 1.
        /// </summary>
        protected internal virtual string GetExpenseFields()
        {
            string fields = "<input name=expenseaccount#            " +
                "desc='The account that this expense is being charged to.'/>" +
                "<input name=expenseaccountid#               " +
                "desc='The account that this expense is being charged to.'/>" +
                "<input name=expensememo#                    " +
                "desc='A memo for this expense line.'/>" +
                "<input name=expenseamount#     " +
                "\t           desc='The total amount of this expense line.' />" +
                "<input name=expensebillablestatus#     " +
                "\t\t desc='The billing status of this expense line. '  " +
                "values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" +
                "<input name=expensecustomer#     " +
                "\t\t\t\t   desc='The customer associated with this expense line.' />" +
                "<input name=expensecustomerid#     " +
                "\t\t\t\t desc='The unique id of the customer associated with this expense line.' />" +
                "<input name=expenseclass#     " +
                "\t\t\t\t       desc='The class name of this expense. ' />" +
                "<input name=expenseclassid#     " +
                "\t\t\t\t     desc='The class name of this expense. ' />" +
                "<input name=expensetaxcode#     " +
                "\t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +
                "<input name=expensetaxcodeid#     " +
                "\t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" +
                (GetQbXmlMode() == 1 ? "<input name=expensebehavior#  " +
                "desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' " +
                "values='ADD,DELETE,UPDATE'/>" : "") +
                "<input name=expenselineid#                  " +
                "desc='The line id of this item. The lineId can be used to update this item.'/> ";

            return fields;
        }

        /// <summary>
        /// Describes the header inputs that ApplyRequest reads with request.Yh; none of them depend
        /// on the mode. The exchangerate text uses &amp;apos; because every desc value is wrapped
        /// in single quotes. customFieldMode is read by WriteLineItems when it expands group lines
        /// for output.
        /// </summary>
        protected internal virtual string GetBillFields()
        {
            string fields = "<input name=vendorname    " +
                "desc='Reference to the vendor for this transaction.' />" +
                "<input name=vendorid           " +
                "desc='Unique id of the vendor for this transaction.' />" +
                "<input name=date               " +
                "desc='Date of transaction.' />" +
                "<input name=referencenumber    " +
                "desc='Reference number for the transaction.'/>" +
                "<input name=duedate            " +
                "desc='Date when payment is due.'/>" +
                "<input name=terms              " +
                "desc='Reference to terms of payment.'/>" +
                "<input name=termsid            " +
                "desc='Reference to terms of payment.'/>" +
                "<input name=accountspayable    " +
                "desc='Reference to the Accounts Payable account.'/>" +
                "<input name=accountspayableid  " +
                "desc='Reference to the Accounts Payable account.'/>" +
                "<input name=includelinkedtxns  " +
                "desc='Boolean indicating whether to include linked transactions in the response.' />" +
                "<input name=linktotxnid        " +
                "desc='The LinkToTxnId property allows you to link to an entire transaction, pulling in all of its line items.'/>" +
                "<input name=exchangerate       " +
                "desc='Exchange Rate is the market price for which this currency can be exchanged for the currency " +
                "used by the QuickBooks company file as the &apos;home&apos; currency.'/>" +
                "<input name=istaxincluded      " +
                "desc='Determines if tax is included in the transaction amount. " +
                "Only available in international editions of QuickBooks.'/>" +
                "<input name=memo               " +
                "desc='Memo of transaction.'/>" +
                "<input name=customFieldMode    " +
                "desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";

            return fields;
        }

        /// <summary>
        /// Copies header values from the request into bill, then runs the item pass before the
        /// expense pass, and only then checks the combined result. Each header value is applied
        /// only when HasRequestValue accepts it. So in mode 1 a value the request leaves out does
        /// not overwrite what the bill already holds. The final check must come after both passes,
        /// because either pass can remove lines.
        /// </summary>
        protected internal void ApplyRequest(IDocumentModel request, BillRequest bill)
        {
            string retElementList = request.Yh("includeretelements");
            FieldSet<string> retElements = new FieldSet<string>();
            QbRequestWriter.SplitIntoList(retElementList, retElements);

            // Each request name goes to a fixed setter whose name differs from the request name,
            // and WriteGeneralFields reads the same slot back with the matching getter. For
            // example, referencenumber goes through SetBase and GetBase, vendorname through
            // SetVersion and GetVersion, and vendorid through SetFormat and GetFormat.
            string referenceNumber = request.Yh("referencenumber");
            if (HasRequestValue(referenceNumber))
            {
                bill.SetBase(referenceNumber);
            }

            string vendorName = request.Yh("vendorname");
            if (HasRequestValue(vendorName))
            {
                bill.SetVersion(vendorName);
            }
            
            string vendorId = request.Yh("vendorid");
            if (HasRequestValue(vendorId))
            {
                bill.SetFormat(vendorId);
            }
            
            // Both dates pass through FormatIsoDate before they are stored, so the bill only holds
            // the reformatted text. WriteGeneralFields later writes date from GetLocale and
            // duedate from GetSummary, and skips each one when it is empty.
            string date = request.Yh("date");
            if (HasRequestValue(date))
            {
                bill.SetLocale(FormatIsoDate(date));
            }
            
            string dueDate = request.Yh("duedate");
            if (HasRequestValue(dueDate))
            {
                bill.SetSummary(FormatIsoDate(dueDate));
            }
            
            // terms and termsid are stored with SetOwnerName and SetPrefixText, and
            // accountspayable and accountspayableid with SetHint and SetCaption.
            // WriteGeneralFields writes each pair back under TermsRef and APAccountRef.
            string terms = request.Yh("terms");
            if (HasRequestValue(terms))
            {
                bill.SetOwnerName(terms);
            }
            
            string termsId = request.Yh("termsid");
            if (HasRequestValue(termsId))
            {
                bill.SetPrefixText(termsId);
            }
            
            string accountsPayable = request.Yh("accountspayable");
            if (HasRequestValue(accountsPayable))
            {
                bill.SetHint(accountsPayable);
            }
            
            string accountsPayableId = request.Yh("accountspayableid");
            if (HasRequestValue(accountsPayableId))
            {
                bill.SetCaption(accountsPayableId);
            }
            
            string memo = request.Yh("memo");
            if (HasRequestValue(memo))
            {
                bill.SetRemark(memo);
            }

            string boolValue = request.Yh("");
            if (HasRequestValue(boolValue))
            {
                bill.SetReady(BoolParser.I(boolValue));
            }

            // linktotxnid is stored with SetDescription and written back from GetDescription by
            // WriteGeneralFields, whatever retElements holds.
            string linkToTxnId = request.Yh("linktotxnid");
            if (HasRequestValue(linkToTxnId))
            {
                bill.SetDescription(linkToTxnId);
            }

            // These four values are passed to hA as name=value text. WriteGeneralFields calls hA
            // with just a name, such as ExchangeRate or IsTaxIncluded, to get the values it writes
            // out. istaxincluded is first passed through StringUtil.kO with false before it is
            // joined into the text.
            string tax1Total = request.Yh("tax1total");
            if (HasRequestValue(tax1Total))
            {
                bill.hA("Tax1Total=" + tax1Total);
            }
            
            string tax2Total = request.Yh("tax2total");
            if (HasRequestValue(tax2Total))
            {
                bill.hA("Tax2Total=" + tax2Total);
            }

            string exchangeRate = request.Yh("exchangerate");
            if (HasRequestValue(exchangeRate))
            {
                bill.hA("ExchangeRate=" + exchangeRate);
            }

            string isTaxIncluded = request.Yh("istaxincluded");
            if (HasRequestValue(isTaxIncluded))
            {
                bill.hA("IsTaxIncluded=" + StringUtil.kO(isTaxIncluded, false));
            }
            
            // Item lines are applied before expense lines. Each pass runs its own delete-absent
            // step and sets its own clear flag, and the two passes share nothing except the bill.
            ApplyItemLines(request, bill);
            ApplyExpenseLines(request, bill);
            
            // After both passes, in mode 1, the request is rejected when bill.v() and bill.t() are
            // both 0. Example: a bill with one entry under t() and none under v() throws here when
            // the request's only line is a DELETE for that entry.
            if (GetQbXmlMode() == 1 && bill.v() == 0 && bill.t() == 0)
            {
                throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
            }
        }

        /// <summary>
        /// Applies per-line item values. In mode 1 the line count comes from request.Yd for
        /// item_behavior, every line must name a behavior, and lines are matched to existing
        /// entries by comparing itemlineid with bill.yV. In mode 0 the count is the largest value
        /// properties.Pk gives for any key matching item*; the list is cleared and one entry is
        /// appended per line. After the loop, mode 1 writes the group records back, can drop
        /// entries the request never named, and flags a list that ended up empty.
        /// </summary>
        private void ApplyItemLines(IDocumentModel request, BillRequest bill)
        {
            // existingLineIds stays null outside mode 1. It is read only in the mode 1
            // delete-absent step, so the null never reaches that code.
            string[] existingLineIds = null;
            // groupLines gets one LineItemRecord for each existing entry whose yZ value is not
            // empty. SyncLineItems may handle request lines against these records, and the step
            // after the loop writes each one back with SetSecondaryTitle.
            LineItemList groupLines = new LineItemList();
            int lineCount = 0;

            if (GetQbXmlMode() == 1)
            {
                // Build a list of existing line items.
                existingLineIds = new string[bill.t()];
                // The ids are copied before any line is changed. This lets the delete-absent step
                // compare the original set against the ids the request touched, even after adds
                // and removals have shifted positions.
                for (int k = 0; k < bill.t(); k++)
                {
                    existingLineIds[k] = bill.yV(k);
                    if (!StringUtil.wG(bill.yZ(k)))
                    {
                        // Each group record is set up with S(0), then wh with bill.cs() and wV
                        // with the entry's yJ value. WriteLineItems uses the same sequence to
                        // expand a group for output.
                        LineItemRecord groupLine = new LineItemRecord();
                        groupLine.S(0);
                        groupLine.wh(bill.cs());
                        groupLine.wV(bill.yJ(k));
                        groupLines.Add(groupLine);
                    }
                }
                
                // In mode 1 the loop count is what request.Yd returns for item_behavior, so item
                // lines are counted by their behavior values rather than by any other item field.
                lineCount = request.Yd("item_behavior");
            }
            else if (GetQbXmlMode() == 0)
            {
                IPropertyMap properties = request.Pg();
                string[] itemKeys = properties.Pg("item*");
                lineCount = 0;
                for (int k = 0; k < itemKeys.Length; k++)
                {
                    if (properties.Pk(itemKeys[k]) > lineCount)
                        lineCount = properties.Pk(itemKeys[k]);
                }
                // Clearing first is what lets the loop use index = k in mode 0: the k-th call to
                // bill.G() lines up with position k in the emptied list.
                bill.ClearSecondary();
            }

            // processedIds holds every line id the request referred to as comma-terminated text.
            // For example, after ids 7 and 9 it holds 7,9, and the delete-absent steps search it
            // with IndexOf.
            string processedIds = "";
            for (int k = 0; k < lineCount; k++)
            {
                // Every per-line value is read with request.Ym at index k, matching the # names in
                // GetItemFields. A value missing for that line is handled by the emptiness checks
                // further down.
                string lineId = request.Ym("itemlineid", k);
                string itemName = request.Ym("itemname", k);
                string itemId = request.Ym("itemid", k);
                string description = request.Ym("itemdescription", k);
                string quantity = request.Ym("itemquantity", k);
                string unitOfMeasure = request.Ym("itemunitofmeasure", k);
                string cost = request.Ym("itemcost", k);
                string amount = request.Ym("itemamount", k);
                string customer = request.Ym("itemcustomer", k);
                string customerId = request.Ym("itemcustomerid", k);
                string itemClass = request.Ym("itemclass", k);
                string classId = request.Ym("itemclassid", k);
                string taxCode = request.Ym("itemtaxcode", k);
                string taxCodeId = request.Ym("itemtaxcodeid", k);
                string billableStatus = request.Ym("itembillablestatus", k);
                string overrideAccount = request.Ym("itemoverrideaccount", k);
                string overrideAccountId = request.Ym("itemoverrideaccountid", k);
                string group = request.Ym("itemgroup", k);
                string groupId = request.Ym("itemgroupid", k);
                string behavior = request.Ym("item_behavior", k);

                // index starts as k, which is the right position in mode 0. Mode 1 replaces it
                // with the position of the new entry or of the entry matched by id.
                int index = k;
                if (GetQbXmlMode() == 1)
                {
                    // Check for required values
                    if (StringUtil.wG(behavior))
                    {
                        // A line with no behavior stops the whole request in mode 1, before any
                        // bill entry is touched for that line.
                        throw new QbxmlException("The item_behavior must be specified for Update items.");
                    }

                    // When the line carries a group, a group id or a line id, SyncLineItems first
                    // gets the line together with groupLines. A true result skips the rest of this
                    // iteration, so no bill entry is changed here for that line.
                    if (!(StringUtil.wG(group) && StringUtil.wG(groupId) && StringUtil.wG(lineId))) {
                        if (SyncLineItems(groupLines, 0, request, k)) {
                            continue;
                        }
                    }

                    // ADD ignores any supplied line id. The new entry's index is bill.t() read
                    // before bill.G(), for example 3 when three entries exist. Its id becomes -1,
                    // which SetSecondaryName stores further down.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        index = bill.t();
                        bill.G();
                    } else if (!StringUtil.wG(lineId)) {
                        // Any behavior other than ADD needs a line id. The id is added to
                        // processedIds before the search, so even a DELETE line keeps its id out
                        // of the delete-absent step.
                        processedIds = processedIds + lineId + ",";
                        int found;
                        for (found = 0; found < bill.t(); found++)
                        {
                            if (lineId.Equals(bill.yV(found)))
                            {
                                index = found;
                                break;
                            }
                        }
                        
                        // found equals bill.t() only when the search ran to the end without a
                        // match, which is the not-found case.
                        if (found == bill.t())
                        {
                            throw new QbxmlException("The line item of lineid " + lineId + " can not be found.");
                        }
                    } else {
                        throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
                    }

                    // DELETE removes the matched entry and skips the field assignments. Later
                    // lines still find their targets because each lookup searches by id, not by
                    // position.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        bill.RemoveSecondaryAt(index);
                        continue;
                    }
                    else if (behavior.ToUpper().Equals("UPDATE"))
                    {
                        // UPDATE fills group, group id, item name and item id from the existing
                        // entry only when the request value is null. That way the group-or-item
                        // choice below follows the entry's current kind when the request leaves
                        // these out; a supplied empty string is not replaced.
                        if (group == null) {
                            group = bill.he(index);
                        }
                        if (groupId == null) {
                            groupId = bill.yZ(index);
                        }
                        if (itemName == null) {
                            itemName = bill.GetSecondaryNote(index);
                        }
                        if (itemId == null) {
                            itemId = bill.GetSecondaryRank(index);
                        }
                    }
                    
                    // The id is written back for matched lines and set to -1 for ADD. A behavior
                    // other than ADD, DELETE or UPDATE that matched an id also reaches here and
                    // has its fields applied, without the UPDATE fill-in or the later amount
                    // recomputation.
                    bill.SetSecondaryName(index, lineId);
                } else if (GetQbXmlMode() == 0) {
                    // Mode 0 appends one entry per line; the earlier ClearSecondary keeps index k
                    // pointing at it.
                    bill.G();
                }

                bool isGroup = false;
                // A group name or group id makes this a group line.
                if (!(StringUtil.wG(group) && StringUtil.wG(groupId))) {
                    isGroup = true;
                } else {
                    if (!(StringUtil.wG(itemName) && StringUtil.wG(itemId))) {
                        isGroup = false;
                    }
                }

                // Quantity and unit of measure are set on both group and item lines, before the
                // branch below.
                if (!StringUtil.wG(quantity))
                {
                    bill.SetSecondaryKey(index, quantity);
                }

                if (HasRequestValue(unitOfMeasure))
                {
                    bill.SetSecondaryType(index, unitOfMeasure);
                }

                if (isGroup)
                {
                    if (!StringUtil.wG(group))
                    {
                        bill.SetSecondaryQualifier(index, group);
                    }
                    if (!StringUtil.wG(groupId))
                    {
                        bill.SetSecondaryCategory(index, groupId);
                    }
                }
                else
                {
                    // Item name, item id, cost, amount and billable status are applied when
                    // !StringUtil.wG passes; the other values are applied when HasRequestValue
                    // passes. Billable status text is converted by
                    // BillableStatusConverter.ParseBillableStatus before it is stored.
                    if (!StringUtil.wG(itemName))
                    {
                        bill.SetSecondaryNote(index, itemName);
                    }
                    if (!StringUtil.wG(itemId))
                    {
                        bill.SetSecondaryRank(index, itemId);
                    }

                    if (HasRequestValue(description))
                    {
                        bill.SetSecondaryCode(index, description);
                    }
                    if (!StringUtil.wG(cost))
                    {
                        bill.SetSecondaryAlias(index, cost);
                    }
                    if (!StringUtil.wG(amount))
                    {
                        bill.SetSecondaryPrefix(index, amount);
                    }
                    if (HasRequestValue(customer))
                    {
                        bill.SetSecondarySuffix(index, customer);
                    }
                    if (HasRequestValue(customerId))
                    {
                        bill.SetSecondaryRegion(index, customerId);
                    }
                    if (HasRequestValue(itemClass))
                    {
                        bill.SetSecondaryUnit(index, itemClass);
                    }
                    if (HasRequestValue(classId))
                    {
                        bill.SetSecondaryOwner(index, classId);
                    }
                    if (HasRequestValue(taxCode))
                    {
                        bill.SetSecondaryMemo(index, taxCode);
                    }
                    if (HasRequestValue(taxCodeId))
                    {
                        bill.SetSecondaryStamp(index, taxCodeId);
                    }
                    if (!StringUtil.wG(billableStatus))
                    {
                        bill.SetSecondaryWeight(index, BillableStatusConverter.ParseBillableStatus(billableStatus));
                    }
                    if (HasRequestValue(overrideAccount))
                    {
                        bill.SetSecondaryNotes(index, overrideAccount);
                    }
                    if (HasRequestValue(overrideAccountId))
                    {
                        bill.SetSecondaryGroup(index, overrideAccountId);
                    }
                }

                // When an UPDATE line gives no amount, the amount is recomputed from the stored
                // cost and quantity, which already include any new values from this line. Example:
                // cost 2.5 and quantity 4 pass 10.0 to FormatAmount. If either
                // ParseAmountOrNegative result is negative, the stored amount is left unchanged.
                if (GetQbXmlMode() == 1 && behavior.ToUpper().Equals("UPDATE") && StringUtil.wG(amount))
                {
                    double unitCost = 0;
                    double itemQuantity = 0;
                    
                    unitCost = ParseAmountOrNegative(bill.GetSecondaryAlias(index));
                    itemQuantity = ParseAmountOrNegative(bill.GetSecondaryKey(index));

                    if (unitCost >= 0 && itemQuantity >= 0)
                    {
                        bill.SetSecondaryPrefix(index, FormatAmount(unitCost * itemQuantity));
                    }
                }
            }

            // Mode 1 post-processing runs after every request line, so the appends and removals
            // above are already in place when group records are written back.
            if (GetQbXmlMode() == 1)
            {
                // Now walk ItemLineAdd objects for new entries
                for (int k = 0; k < groupLines.U(); k++)
                {
                    // lineTotal is read before any bill.G() call in this iteration. For a record
                    // with id -1, the record is written at lineTotal right after bill.G().
                    int lineTotal = bill.t();

                    LineItemRecord groupLine = (LineItemRecord)groupLines.t(k);
                    string groupLineId = groupLine.F();
                    
                    // An id of -1 means the record has no existing entry, so a new entry is added
                    // for it. Otherwise the record's id joins processedIds and the record is
                    // written onto the entry with the same id. A record whose id matches no entry
                    // is skipped without an error.
                    if (groupLineId.Equals("-1"))
                    {
                        bill.G();
                        bill.SetSecondaryTitle(lineTotal, groupLine.Q());
                        continue;
                    }

                    processedIds = processedIds + groupLineId + ",";
                    int found;
                    for (found = 0; found < lineTotal; found++)
                    {
                        if (groupLineId.Equals(bill.yV(found)))
                        {
                            bill.SetSecondaryTitle(found, groupLine.Q());
                            break;
                        }
                    }
                }

                // deleteabsentlines is lowercased and checked for the substring billlineitems, so
                // one value can name both this pass and the expense pass. Each id captured before
                // the loop that does not occur in processedIds is removed. Example: with original
                // ids A, B and C and processedIds A,C, only B is removed.
                if (StringUtil.wG(request.Yh("deleteabsentlines")) == false)
                {
                    string deleteMode = request.Yh("deleteabsentlines").ToLower();

                    if (deleteMode.Contains("billlineitems"))
                    {
                        // existingLineIds is always set here, because mode 1 built it at the start
                        // of the method.
                        for (int k = 0; k < existingLineIds.Length; k++)
                        {
                            string existingId = existingLineIds[k];
                            
                            if (processedIds.IndexOf(existingId) == -1)
                            {
                                // The entry is looked up again by id, because earlier removals in
                                // this loop shift positions.
                                for (int j = 0; j < bill.t(); j++)
                                {
                                    if (existingId.Equals(bill.yV(j)))
                                    {
                                        bill.RemoveSecondaryAt(j);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // If the request had at least one line but the list ended up empty,
                // ClearItemLinesFlag=True is passed to hA. Example: a single DELETE line for the
                // only entry gives lineCount 1 and bill.t() 0.
                if (lineCount > 0 && bill.t() == 0)
                {
                    bill.hA("ClearItemLinesFlag=True");
                }
            }

        }

        /// <summary>
        /// Follows the same structure as ApplyItemLines for the list bounded by bill.v(), using
        /// bill.yy for ids, AddItem, RemoveItemAt and the SetItem setters. It has no group records,
        /// no SyncLineItems call, and no UPDATE fill-in or amount recomputation. In mode 1 the line
        /// count comes from request.Yd for expensebehavior. In mode 0 it is the largest
        /// properties.Pk value over keys matching expense*, counted before ClearItems runs.
        /// </summary>
        private void ApplyExpenseLines(IDocumentModel request, BillRequest bill)
        {
            string[] existingLineIds = null;
            int lineCount = 0;

            if (GetQbXmlMode() == 1)
            {
                // Build a list of existing line items.
                existingLineIds = new string[bill.v()];
                // The existing ids are copied up front for the delete-absent step, which runs
                // after positions may have shifted.
                for (int k = 0; k < bill.v(); k++)
                {
                    existingLineIds[k] = bill.yy(k);
                }

                lineCount = request.Yd("expensebehavior");
            }
            else if (GetQbXmlMode() == 0)
            {
                IPropertyMap properties = request.Pg();
                string[] expenseKeys = properties.Pg("expense*");
                lineCount = 0;
                for (int k = 0; k < expenseKeys.Length; k++)
                {
                    if (properties.Pk(expenseKeys[k]) > lineCount)
                        lineCount = properties.Pk(expenseKeys[k]);
                }
                // Clearing before the loop lets the k-th AddItem call line up with index = k.
                bill.ClearItems();
            }

            // processedIds works as in the item pass: comma-terminated ids, later searched with
            // IndexOf.
            string processedIds = "";
            for (int k = 0; k < lineCount; k++)
            {
                string account = request.Ym("expenseaccount", k);
                string accountId = request.Ym("expenseaccountid", k);
                string memo = request.Ym("expensememo", k);
                string amount = request.Ym("expenseamount", k);
                string billableStatus = request.Ym("expensebillablestatus", k);
                string customer = request.Ym("expensecustomer", k);
                string customerId = request.Ym("expensecustomerid", k);
                string expenseClass = request.Ym("expenseclass", k);
                string classId = request.Ym("expenseclassid", k);
                string taxCode = request.Ym("expensetaxcode", k);
                string taxCodeId = request.Ym("expensetaxcodeid", k);
                string lineId = request.Ym("expenselineid", k);
                string behavior = request.Ym("expensebehavior", k);

                int index = k;
                if (GetQbXmlMode() == 1)
                {
                    // Check for required values
                    if (StringUtil.wG(behavior))
                    {
                        throw new QbxmlException("The expensebehavior must be specified for Update items.");
                    }

                    // ADD takes index bill.v() read before AddItem, for example 2 when two entries
                    // exist, and sets lineId to -1, which SetItemGroup stores below.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        index = bill.v();
                        bill.AddItem();
                    }
                    else if (!StringUtil.wG(lineId))
                    {
                        // The id is recorded before the search, so DELETE lines also count as
                        // mentioned for the delete-absent step.
                        processedIds = processedIds + lineId + ",";
                        int found;
                        for (found = 0; found < bill.v(); found++)
                        {
                            if (lineId.Equals(bill.yy(found)))
                            {
                                index = found;
                                break;
                            }
                        }
                        
                        // found equals bill.v() only when no entry matched, and the request is
                        // then rejected.
                        if (found == bill.v())
                        {
                            throw new QbxmlException("The expense item of lineid " + lineId + " can not be found.");
                        }
                    } else {
                        throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
                    }

                    // Deleted entries skip SetItemGroup and all field assignments. UPDATE and any
                    // other matched behavior fall through and overwrite only the values the
                    // request supplies.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        bill.RemoveItemAt(index);
                        continue;
                    }

                    bill.SetItemGroup(index, lineId);
                } else if (GetQbXmlMode() == 0) {
                    bill.AddItem();
                }

                // Account, account id, amount and billable status use !StringUtil.wG; the rest use
                // HasRequestValue. Billable status text goes through ParseBillableStatus here, and
                // WriteExpenseItems formats it back with FormatBillableStatus.
                if (!StringUtil.wG(account))
                {
                    bill.SetItemValue(index, account);
                }

                if (!StringUtil.wG(accountId))
                {
                    bill.SetItemName(index, accountId);
                }

                if (HasRequestValue(memo))
                {
                    bill.SetItemIcon(index, memo);
                }

                if (!StringUtil.wG(amount))
                {
                    bill.SetItemTag(index, amount);
                }

                if (!StringUtil.wG(billableStatus))
                {
                    bill.SetItemWidth(index, BillableStatusConverter.ParseBillableStatus(billableStatus));
                }

                if (HasRequestValue(customer))
                {
                    bill.SetItemKind(index, customer);
                }

                if (HasRequestValue(customerId))
                {
                    bill.SetItemOwner(index, customerId);
                }

                if (HasRequestValue(expenseClass))
                {
                    bill.SetItemSize(index, expenseClass);
                }

                if (HasRequestValue(classId))
                {
                    bill.SetItemColor(index, classId);
                }

                if (HasRequestValue(taxCode))
                {
                    bill.SetItemLink(index, taxCode);
                }

                if (HasRequestValue(taxCodeId))
                {
                    bill.SetItemPath(index, taxCodeId);
                }
            }

            if (GetQbXmlMode() == 1)
            {
                // Uses the same delete-absent rule as the item pass, keyed on the substring
                // billexpenseitems in the lowercased deleteabsentlines value.
                if (StringUtil.wG(request.Yh("deleteabsentlines")) == false)
                {
                    string deleteMode = request.Yh("deleteabsentlines").ToLower();

                    if (deleteMode.Contains("billexpenseitems"))
                    {
                        for (int k = 0; k < existingLineIds.Length; k++)
                        {
                            string existingId = existingLineIds[k];
                            
                            if (processedIds.IndexOf(existingId) == -1)
                            {
                                for (int j = 0; j < bill.v(); j++)
                                {
                                    if (existingId.Equals(bill.yy(j)))
                                    {
                                        bill.RemoveItemAt(j);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                
                // ClearExpenseLinesFlag=True is passed to hA when the request had expense lines
                // but none remain.
                if (lineCount > 0 && bill.v() == 0)
                {
                    bill.hA("ClearExpenseLinesFlag=True");
                }
            }
        }

        /// <summary>
        /// Passes IncludeRetElements=TxnID,EditSequence,DataExtRet to hA, then assigns each custom
        /// field pair whose name is not empty with AssignPair. bill.hB(bill.co()) is called once
        /// before the pairs whenever customfield_name has a count above 0. It is called again after
        /// them only if at least one pair was assigned. AddBillCustomFields runs last in every
        /// case.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel request, BillRequest bill)
        {
            int fieldCount = request.Yd("customfield_name");
            bool fieldsSet = false;
            bill.hA("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            if (fieldCount > 0) {
                bill.hB(bill.co());
            }

            // Names and values are paired by the same index j. Example: with two names where the
            // first is empty, only the second pair is assigned and fieldsSet becomes true, so hB
            // is called both before and after the loop.
            for (int j = 0; j < fieldCount; j++) {
                string name = request.Ym("customfield_name", j);
                if (StringUtil.wG(name) == false) {
                    string value = request.Ym("customfield_value", j);
                    // A null value becomes an empty string, so a named field is still assigned
                    // even when the request gives no value for it.
                    if (value == null) {
                        value = "";
                    }
                    bill.AssignPair(name, value);
                    fieldsSet = true;
                }
            }
            
            if (fieldsSet) {
                bill.hB(bill.co());
            }

            AddBillCustomFields(request, bill);
        }

        /// <summary>
        /// An empty FieldSet makes WriteGeneralFields write every field, because it treats a count
        /// of 0 as no filter.
        /// </summary>
        protected internal void WriteDefaultOutput(IDocumentModel request, BillRequest bill)
        {
            WriteOutputFields(request, bill, new FieldSet<string>());
        }

        /// <summary>
        /// Passes an empty rowTag, so every rows@next value written below carries empty text.
        /// </summary>
        protected internal void WriteOutputFields(IDocumentModel request, BillRequest bill, FieldSet<string> retElements)
        {
            WriteFilteredOutput(request, bill, "", retElements);
        }

        /// <summary>
        /// Logs the response first whenever a logfile is set, then picks one layout from
        /// outputitem. lineitem, expenseitem and linkedtxn each write only that kind of entry with
        /// asRows true, which repeats the header fields in every row. Any other or missing value
        /// writes the header once, then all three lists with asRows false. The comparisons are
        /// exact and case-sensitive.
        /// </summary>
        protected internal void WriteFilteredOutput(IDocumentModel request, BillRequest bill, string rowTag,
            FieldSet<string> retElements)
        {
            LogResponse(request, bill);
            
            string outputItem = request.Yh("outputitem");
            if (StringUtil.wG(outputItem) == false && outputItem.Equals("lineitem"))
            {
                WriteLineItems(request, bill, true, rowTag, retElements);
            }
            else
            {
                if (StringUtil.wG(outputItem) == false && outputItem.Equals("expenseitem"))
                {
                    WriteExpenseItems(request, bill, true, rowTag, retElements);
                }
                else
                {
                    if (StringUtil.wG(outputItem) == false && outputItem.Equals("linkedtxn"))
                    {
                        WriteLinkedTxns(request, bill, true, rowTag, retElements);
                    }
                    else
                    {
                        // Write the general rows
                        WriteGeneralFields(request, bill, retElements);

                        // Write the item rows
                        WriteLineItems(request, bill, false, rowTag, retElements);

                        // Write the expense item rows
                        WriteExpenseItems(request, bill, false, rowTag, retElements);

                        // Write the linked txn rows
                        WriteLinkedTxns(request, bill, false, rowTag, retElements);

                        // End the data packet
                        request.Yw("rows@next", rowTag);
                        // In the combined layout, rows@next and Ps() are issued once, after
                        // everything else. The per-kind layouts issue them inside their entry
                        // loops instead.
                        request.Ps();
                    }
                }
            }
        }

        /// <summary>
        /// An empty retElements writes every field. Otherwise each field is written only when its
        /// element name, such as TxnID, RefNumber or AmountDue, is in the set. Example: a set
        /// holding only Memo and VendorRef writes memo, vendorname and vendorid, plus
        /// includelinkedtxns and linktotxnid, which are written regardless of the set.
        /// </summary>
        private void WriteGeneralFields(IDocumentModel request, BillRequest bill, FieldSet<string> retElements)
        {
            int count = retElements.B();

            if (count == 0 || retElements.Contains("TxnID")) {
                request.Yw("id", bill.co());
            }
            if (count == 0 || retElements.Contains("RefNumber")) {
                request.Yw("referencenumber", bill.GetBase());
            }
            if (count == 0 || retElements.Contains("AmountDue")) {
                request.Yw("amount", bill.GetLabel());
            }
            if (count == 0 || retElements.Contains("Memo")) {
                request.Yw("memo", bill.GetRemark());
            }
            request.Yw("includelinkedtxns", "" + bill.GetReady());
            request.Yw("linktotxnid", bill.GetDescription());
            if (count == 0 || retElements.Contains("ExchangeRate")) {
                // These values are read back from hA by name; ExchangeRate and IsTaxIncluded match
                // the name=value text ApplyRequest passed in.
                request.Yw("exchangerate", bill.hA("ExchangeRate"));
            }
            if (count == 0 || retElements.Contains("IsTaxIncluded")) {
                request.Yw("istaxincluded", bill.hA("IsTaxIncluded"));
            }
            if (count == 0 || retElements.Contains("TxnNumber")) {
                request.Yw("txnnumber", bill.hA("TransactionNumber"));
            }
            if (count == 0 || retElements.Contains("IsPaid")) {
                request.Yw("ispaid", "" + bill.GetActive());
            }
            if (count == 0 || retElements.Contains("VendorRef")) {
                request.Yw("vendorname", bill.GetVersion());
                request.Yw("vendorid", bill.GetFormat());
            }
            if (count == 0 || retElements.Contains("APAccountRef")) {
                request.Yw("accountspayable", bill.GetHint());
                request.Yw("accountspayableid", bill.GetCaption());
            }
            if (count == 0 || retElements.Contains("TermsRef")) {
                request.Yw("terms", bill.GetOwnerName());
                request.Yw("termsid", bill.GetPrefixText());
            }
            // date, duedate, timecreated and timemodified also need a non-empty value, so a
            // missing one is left out rather than written as empty.
            if ((count == 0 || retElements.Contains("TxnDate")) && StringUtil.wG(bill.GetLocale()) == false) {
                request.Yw("date", bill.GetLocale());
            }
            if ((count == 0 || retElements.Contains("DueDate")) && StringUtil.wG(bill.GetSummary()) == false) {
                request.Yw("duedate", bill.GetSummary());
            }

            if ((count == 0 || retElements.Contains("TimeCreated")) && StringUtil.wG(bill.hA("TimeCreated")) == false) {
                request.Yw("timecreated", bill.hA("TimeCreated"));
            }

            if ((count == 0 || retElements.Contains("TimeModified")) && StringUtil.wG(bill.hA("TimeModified")) == false) {
                request.Yw("timemodified", bill.hA("TimeModified"));
            }

            // Custom fields from bill.GetDirectory() are added on every call regardless of
            // retElements. LogResponse logs the same GetDirectory text.
            AddCustomFieldsFromXml(request, bill.GetDirectory());
        }

        /// <summary>
        /// Writes transactioncount and then each linked entry's values under # names; the date is
        /// written only when non-empty. With asRows, each entry is followed by rows@next, the
        /// header fields and Ps(), in that order.
        /// </summary>
        private void WriteLinkedTxns(IDocumentModel request, BillRequest bill, bool asRows, string rowTag, FieldSet<string> retElements)
        {
            int txnCount = bill.GetTertiaryCount();

            request.Yw("transactioncount", ""+txnCount);

            for (int k = 0; k < bill.GetTertiaryCount(); k++) {
                request.Yw("transactionid#", bill.GetTertiaryCode(k));
                if (StringUtil.wG(bill.GetTertiaryTitle(k)) == false) {
                    request.Yw("transactiondate#", bill.GetTertiaryTitle(k));
                }
                request.Yw("transactionlinktype#", bill.GetTertiaryNote(k));
                request.Yw("transactionreferencenumber#", bill.GetTertiaryRank(k));
                request.Yw("transactiontype#", bill.GetTertiaryKey(k));
                request.Yw("transactionamount#", bill.GetTertiaryName(k));

                if (asRows) {
                    request.Yw("rows@next", rowTag);
                    WriteGeneralFields(request, bill, retElements);
                    request.Ps();
                }
            }
        }

        /// <summary>
        /// Writes expenseitemcount and then each expense entry's values. It reads the getters that
        /// pair with ApplyExpenseLines' setters, such as GetItemValue for expenseaccount and
        /// GetItemTag for expenseamount, and takes the line id from bill.yy.
        /// </summary>
        private void WriteExpenseItems(IDocumentModel request, BillRequest bill, bool asRows, string rowTag, FieldSet<string> retElements)
        {
            int expenseCount = bill.v();

            request.Yw("expenseitemcount", ""+expenseCount);

            for (int k = 0; k < expenseCount; k++) {
                request.Yw("expensememo#", bill.GetItemIcon(k));
                request.Yw("expenseaccount#", bill.GetItemValue(k));
                request.Yw("expenseaccountid#", bill.GetItemName(k));
                request.Yw("expenseamount#", bill.GetItemTag(k));
                request.Yw("expensebillablestatus#", BillableStatusConverter.FormatBillableStatus(bill.GetItemWidth(k)));
                request.Yw("expensecustomer#", bill.GetItemKind(k));
                request.Yw("expensecustomerid#", bill.GetItemOwner(k));
                request.Yw("expenseclass#", bill.GetItemSize(k));
                request.Yw("expenseclassid#", bill.GetItemColor(k));
                request.Yw("expensetaxcode#", bill.GetItemLink(k));
                request.Yw("expensetaxcodeid#", bill.GetItemPath(k));
                request.Yw("expenselineid#", bill.yy(k));
                // Each line's custom fields come from hA with ExpenseLineAggregate[k], for example
                // ExpenseLineAggregate[0] for the first line, and are rendered by
                // GetCustomFieldXml.
                request.Yw("expensecustomfield#", GetCustomFieldXml(request, bill.hA("ExpenseLineAggregate[" + k + "]")));

                // With asRows, the header fields are written after the line values and before
                // rows@next and Ps(), so every row also carries the bill header.
                if (asRows) {
                    WriteGeneralFields(request, bill, retElements);
                    request.Yw("rows@next", rowTag);
                    request.Ps();
                }
            }
        }

        /// <summary>
        /// Writes itemcount and each item entry's values. An entry with a non-empty group name from
        /// bill.he is expanded: a LineItemRecord built from bill.cs() and the entry's yJ value
        /// supplies the group's amount and custom fields. Each of the record's l() children is then
        /// written as a further set of values carrying the group name and id. Entries without a
        /// group write their own amount and custom fields.
        /// </summary>
        private void WriteLineItems(IDocumentModel request, BillRequest bill, bool asRows, string rowTag, FieldSet<string> retElements)
        {
            int itemCount = bill.t();

            request.Yw("itemcount", "" + itemCount);

            for (int k = 0; k < itemCount; k++) {
                request.Yw("itemname#", bill.GetSecondaryNote(k));
                request.Yw("itemid#", bill.GetSecondaryRank(k));
                request.Yw("itemlineid#", bill.yV(k));
                request.Yw("itemgroup#", bill.he(k));
                request.Yw("itemgroupid#", bill.yZ(k));
                request.Yw("itemdescription#", bill.GetSecondaryCode(k));
                request.Yw("itemquantity#", bill.GetSecondaryKey(k));
                request.Yw("itemtaxcode#", bill.GetSecondaryMemo(k));
                request.Yw("itemtaxcodeid#", bill.GetSecondaryStamp(k));
                request.Yw("itemunitofmeasure#", bill.GetSecondaryType(k));
                request.Yw("itemoverrideaccount#", bill.GetSecondaryNotes(k));
                request.Yw("itemoverrideaccountid#", bill.GetSecondaryGroup(k));
                request.Yw("itemcost#", bill.GetSecondaryAlias(k));
                request.Yw("itemcustomer#", bill.GetSecondarySuffix(k));
                request.Yw("itemcustomerid#", bill.GetSecondaryRegion(k));
                request.Yw("itemclass#", bill.GetSecondaryUnit(k));
                request.Yw("itemclassid#", bill.GetSecondaryOwner(k));
                request.Yw("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(bill.GetSecondaryWeight(k)));
                // The group branch takes its amount from the built record instead of
                // GetSecondaryPrefix. It renders custom fields with ExtractDataExtXml, passing the
                // customFieldMode request value.
                string groupName = bill.he(k);
                if (StringUtil.wG(groupName) == false)
                {
                    LineItemRecord groupLine = new LineItemRecord();
                    groupLine.S(0);
                    groupLine.wh(bill.cs());
                    groupLine.wV(bill.yJ(k));

                    request.Yw("itemamount#", groupLine.R());
                    request.Yw("itemcustomfields#", ExtractDataExtXml(request, bill.yJ(k), true, request.Yh("customFieldMode")));
                    // With asRows, the group row is closed before its children, so a group with
                    // two children yields three rows.
                    if (asRows)
                    {
                        WriteGeneralFields(request, bill, retElements);
                        request.Yw("rows@next", rowTag);
                        request.Ps();
                    }
                    // Child values come entirely from the record's per-index getters, not from the
                    // bill entry at k. Only itemgroup and itemgroupid are the same for every
                    // child.
                    for (int j = 0; j < groupLine.l(); j++)
                    {
                        request.Yw("itemamount#", groupLine.e(j));
                        request.Yw("itemname#", groupLine.wm(j));
                        request.Yw("itemid#", groupLine.ww(j));
                        request.Yw("itemlineid#", groupLine.wb(j));
                        request.Yw("itemgroup#", groupLine.y());
                        request.Yw("itemgroupid#", groupLine.N());
                        request.Yw("itemdescription#", groupLine.wf(j));
                        request.Yw("itemquantity#", groupLine.wT(j));
                        request.Yw("itemtaxcode#", groupLine.wa(j));
                        request.Yw("itemtaxcodeid#", groupLine.wr(j));
                        request.Yw("itemunitofmeasure#", groupLine.wG(j));
                        request.Yw("itemoverrideaccount#", groupLine.wJ(j));
                        request.Yw("itemoverrideaccountid#", groupLine.wI(j));
                        request.Yw("itemcost#", groupLine.y(j));
                        request.Yw("itemcustomer#", groupLine.O(j));
                        request.Yw("itemcustomerid#", groupLine.K(j));
                        request.Yw("itemclass#", groupLine.Q(j));
                        request.Yw("itemclassid#", groupLine.G(j));
                        request.Yw("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(groupLine.a(j)));
                        request.Yw("itemcustomfields#", GetCustomFieldXml(request, groupLine.c(j)));
                        if (asRows)
                        {
                            WriteGeneralFields(request, bill, retElements);
                            request.Yw("rows@next", rowTag);
                            request.Ps();
                        }
                    }
                }
                else
                {
                    // A plain item line takes its custom fields from the entry's yJ value and its
                    // amount from GetSecondaryPrefix, the slot that ApplyItemLines fills with
                    // itemamount or the recomputed total.
                    request.Yw("itemcustomfields#", GetCustomFieldXml(request, bill.yJ(k)));
                    request.Yw("itemamount#", bill.GetSecondaryPrefix(k));
                    if (asRows)
                    {
                        WriteGeneralFields(request, bill, retElements);
                        request.Yw("rows@next", rowTag);
                        request.Ps();
                    }
                }

            }
        }

        /// <summary>
        /// Does nothing unless logfile is non-empty. The message names the request kind by mode,
        /// Update for 1 and Add for 0, followed by bill.cW(); any other mode logs
        /// StringUtil.mL(this) followed by "request sent". The text goes to Logger.I(logFile).e
        /// with 3 and a leading line break.
        /// </summary>
        protected internal void LogRequest(IDocumentModel request, BillRequest bill)
        {
            string logFile = request.Yh("logfile");

            if (StringUtil.wG(logFile) == false)
            {
                string message = "";
                if (GetQbXmlMode() == 1)
                {
                    message = message + "Update request:\r\n" + bill.cW() + "\r\n";
                } else if (GetQbXmlMode() == 0) {
                    message = message + "Add request:\r\n" + bill.cW() + "\r\n";
                } else {
                    message = message + StringUtil.mL(this) + " request sent\r\n";
                }
                Logger.I(logFile).e(3, "\r\n" + message);
            }
        }

        /// <summary>
        /// Uses the same logfile check as LogRequest and logs bill.GetDirectory(), the text
        /// WriteGeneralFields reads custom fields from. WriteFilteredOutput calls it before writing
        /// any output.
        /// </summary>
        protected internal void LogResponse(IDocumentModel request, BillRequest bill)
        {
            string logFile = request.Yh("logfile");

            if (StringUtil.wG(logFile) == false)
            {
                Logger.I(logFile).e(3, "\r\nResponse:\r\n" + bill.GetDirectory());
            }
        }
        /// <summary>
        /// Describes the header values WriteGeneralFields writes, followed by
        /// QbRequestWriter.CustomFieldOutputSpec for the custom fields it adds from GetDirectory.
        /// The id entry matches the value written from bill.co() under TxnID.
        /// </summary>
        public static readonly string OutputTransactionFields = "<output name=id           " +
            "\t\t              desc='The refId of the record.'/>" +
            "<output name=referencenumber               desc='Reference number for the transaction.'/>" +
            "<output name=vendorname                    desc='Vendor for this transaction.'/>" +
            "<output name=vendorid                      desc='Unique id for the vendor for this transaction.'/>" +
            "<output name=date                          desc='Date of transaction.'/>" +
            "<output name=duedate                       desc='Date when payment is due.'/>" +
            "<output name=terms                         desc='Reference to terms of payment.'/>" +
            "<output name=termsid                       desc='Reference to terms of payment.'/>" +
            "<output name=accountspayable               desc='Reference to the Accounts Payable account.'/>" +
            "<output name=accountspayableid             desc='Reference to the Accounts Payable account.'/>" +
            "<output name=amount                        desc='Amount of the transaction.'/>" +
            "<output name=includelinkedtxns             " +
            "desc='Boolean indicating whether to include linked transactions in the response.'/>" +
            "<output name=linktotxnid                   desc='The LinkToTxnId property allows you to " +
            "link to an entire transaction, pulling in all of its line items.'/>" +
            "<output name=memo                          desc='Memo for the transaction.'/>" +
            "<output name=txnnumber                     desc='The transaction number.'/>" +
            "<output name=timecreated                   desc='The time the transaction was created.'/>" +
            "<output name=timemodified                  desc='The time the transaction was modified.'/>" +
            "<output name=ispaid                        desc='Indicates whether this bill has been paid.'/>" +
            "<output name=istaxincluded                 desc='Determines if tax is included in the transaction amount. " +
            "Only available in international editions of QuickBooks.'/>" + QbRequestWriter.CustomFieldOutputSpec;

        /// <summary>
        /// Describes WriteLineItems output. The # names are written once per entry and once per
        /// group child, and ItemCustomFieldsOutputSpec covers itemcustomfields#.
        /// </summary>
        public static readonly string OutputItemFields = "<output name=itemcount                        desc='The count of line items.'/>" +
            "<output name=itemname#                      desc='The item name.'/>" +
            "<output name=itemid#                        desc='The item id.'/>" +
            "<output name=itemgroup#                     " +
            "desc='Item group name. Reference to a group of line items this item is part of.'/>" +
            "<output name=itemgroupid#                   " +
            "desc='Item group name. Reference to a group of line items this item is part of.'/>" +
            "<output name=itemdescription#               desc='A description of the item.'/>" +
            "<output name=itemquantity#                  desc='The quantity of items or item group.'/>" +
            "<output name=itemtaxcode#                   desc='Sales tax information for this item.'/>" +
            "<output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/>" +
            "<output name=itemamount#                    desc='Total amount for this item.'/>" +
            "<output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/>" +
            "<output name=itemoverrideaccount#     " +
            "\t\t\t desc='An account which will override the default account for the line item.' />" +
            "<output name=itemoverrideaccountid#     " +
            "\t\t desc='An account which will override the default account for the line item.' />" +
            "<output name=itemcost#                      desc='Unit cost for item.'/>" +
            "<output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/>" +
            "<output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/>" +
            "<output name=itemclass#                     desc='The class name of the item.'/>" +
            "<output name=itemclassid#                   desc='The class name of the item.'/>" +
            "<output name=itemlineid#                    " +
            "desc='The line id of the item. This lineId can be used to update this item.'/>" +
            "<output name=itembillablestatus#            desc='Billing status of this item.'/>" + QbRequestWriter.ItemCustomFieldsOutputSpec;

        /// <summary>
        /// Describes WriteExpenseItems output, ending with ExpenseCustomFieldOutputSpec for the
        /// expensecustomfield# value built from ExpenseLineAggregate.
        /// </summary>
        public static readonly string OutputExpenseFields = "<output name=expenseitemcount     " +
            "\t           desc='The count of expense lines.'/>" +
            "<output name=expensememo#                   desc='A memo for this expense line.'/>" +
            " <output name=expenseaccount#                desc='The account that this expense is being charged to.'/>" +
            " <output name=expenseaccountid#              desc='The account that this expense is being charged to.'/>" +
            " <output name=expenseamount#                 desc='The total amount of this expense line.'/>" +
            " <output name=expensebillablestatus#         desc='The billing status of this expense line.'/>" +
            " <output name=expensecustomer#               desc='The customer associated with this expense line.'/>" +
            " <output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/>" +
            " <output name=expenseclass#                  desc='The class name of this expense.'/>" +
            " <output name=expenseclassid#                desc='The class name of this expense.'/>" +
            " <output name=expensetaxcode#                desc='Sales tax information for this item.'/>" +
            " <output name=expensetaxcodeid#              desc='Sales tax information for this item.'/>" +
            " <output name=expenselineid#                 " +
            "desc='The line id of this item. The lineId can be used to update this item.'/> " + QbRequestWriter.ExpenseCustomFieldOutputSpec;

        /// <summary>
        /// Describes the per-entry values WriteLinkedTxns writes; transactiondate# is omitted for
        /// an entry whose date is empty.
        /// </summary>
        public static readonly string OutputLinkedTxnFields = "<output name=transactionid#                   desc='ID of a linked transaction.'/>" +
            "<output name=transactiontype#               desc='Type of a linked transaction.'/>" +
            "<output name=transactionreferencenumber#    desc='Reference number of a linked transaction.'/>" +
            "<output name=transactionlinktype#           desc='Indicates the nature of a link between the " +
            "transactions (based on amount value or quantity).'/>" +
            "<output name=transactionamount#             desc='Amount of a linked transaction.'/>" +
            "<output name=transactiondate#               desc='Date of a linked transaction.'/>";
    }
}
