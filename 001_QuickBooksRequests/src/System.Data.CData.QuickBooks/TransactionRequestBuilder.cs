/*
 * Turns a request's named, possibly multi-valued inputs into header, item-line and expense-line
 * values on an EntryProxy transaction, and later writes that transaction back out as output rows.
 * ApplyTransactionFields sets the header values and then runs ApplyItemLines and
 * ApplyExpenseLines. What those two do depends on GetQbXmlMode(): mode 0 clears every line and
 * rebuilds it from the request, while mode 1 edits existing lines by line id, using an ADD, DELETE
 * or UPDATE behavior for each line. ApplyCustomFields, LogRequest and LogResponse add custom field
 * pairs and optional logging around the exchange. The Write methods read each value back through
 * the EntryProxy getter that pairs with the setter used on input, so an input and its output must
 * keep using the same pair.
 */
using System;

namespace QuickBooksRequests
{
    /// <summary>
    /// Calls GetQbXmlMode, HasRequestValue, FormatIsoDate, SyncLineItems and the custom-field
    /// helpers without qualification, so they come from the base class chain. The three
    /// input-description methods are virtual, so a subclass can change the inputs that are
    /// described.
    /// </summary>
    internal class TransactionRequestBuilder : QbRequestWriter
    {
        /// <summary>
        /// Returns the item-line inputs as one markup string, where a '#' suffix marks a name that
        /// takes one value per line, read by index in ApplyItemLines. itemlineid and item_behavior
        /// are appended only when GetQbXmlMode() is 1, the mode in which ApplyItemLines matches
        /// lines by id and requires a behavior for each one.
        /// </summary>
        protected internal virtual string ItemInputFields()
        {
            string fields = "<input name=itemname#     \t\t\t\t    desc='The name of the kind of item.' /><input name=itemid#     \t\t\t\t            desc='The id of the kind of item.' /><input name=itemgroup#     \t\t\t\t        desc='The name of the group of line items.' /><input name=itemgroupid#     \t\t\t\t      desc='The id of the group of line items.' /><input name=itemdescription#     \t\t\t    desc='A description of the item.' /><input name=itemquantity#     \t\t\t\t      desc='The quantity of items or item group.' /><input name=itemtaxcode#     \t\t\t        desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemtaxcodeid#     \t\t\t\t    desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' /><input name=itemamount#     \t\t\t\t        desc='The total amount of this item.' /><input name=itemunitofmeasure#     \t\t    desc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' /><input name=itemoverrideaccount#     \t    desc='An account which will override the default account for the line item.' /><input name=itemoverrideaccountid#         desc='An account which will override the default account for the line item.' /><input name=itemcost#     \t\t\t\t          desc='Unit cost for an item.' /><input name=itemcustomer#     \t\t\t\t      desc='The name of the customer who ordered the item. ' /><input name=itemcustomerid#     \t\t\t\t    desc='The unique id of the customer who ordered the item. ' /><input name=itemclass#     \t\t\t\t        desc='The class of item.' /><input name=itemclassid#     \t\t\t\t      desc='Unique id for the class of item.' />" + (GetQbXmlMode() == 1 ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "") + (GetQbXmlMode() == 1 ? "<input name=item_behavior#   desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=itembillablestatus#     \t\t\t\tdesc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";
            return fields;
        }

        /// <summary>
        /// Same shape as ItemInputFields but for expense lines: expensebehavior is included only in
        /// mode 1, and expenselineid is always listed and closes the string.
        /// </summary>
        protected internal virtual string ExpenseInputFields()
        {
            string fields = "<input name=expenseaccount#            desc='The account that this expense is being charged to.'/><input name=expenseaccountid#               desc='The account that this expense is being charged to.'/><input name=expensememo#                    desc='A memo for this expense line.'/><input name=expenseamount#     \t           desc='The total amount of this expense line.' /><input name=expensebillablestatus#     \t\t desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' /><input name=expensecustomer#     \t\t\t\t   desc='The customer associated with this expense line.' /><input name=expensecustomerid#     \t\t\t\t desc='The unique id of the customer associated with this expense line.' /><input name=expenseclass#     \t\t\t\t       desc='The class name of this expense. ' /><input name=expenseclassid#     \t\t\t\t     desc='The class name of this expense. ' /><input name=expensetaxcode#     \t\t\t\t     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' /><input name=expensetaxcodeid#     \t\t\t\t   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + (GetQbXmlMode() == 1 ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") + "<input name=expenselineid#                  desc='The line id of this item. The lineId can be used to update this item.'/> ";
            return fields;
        }

        /// <summary>
        /// Joins the header inputs with the base custom-field spec, then the expense description,
        /// then the item description, in that order. Because the expense and item parts come from
        /// virtual calls, overriding either of them also changes this result.
        /// </summary>
        protected internal virtual string HeaderInputFields()
        {
            string fields = "<input name=accountid             desc='The account id, reference to the bank or credit card company.'/><input name=accountname                desc='The account name, reference to the bank or credit card company.'/><input name=memo                       desc='Memo to appear on internal reports only.'/><input name=payeeid                    desc='The payee id, reference to entity from whom merchandise was purchased.'/><input name=payeename                  desc='The payee name, reference to entity from whom merchandise was purchased.'/><input name=referencenumber            desc='Reference number for the transaction.'/><input name=date                       desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' /><input name=exchangerate               desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the &apos;home&apos; currency.'/><input name=istaxincluded              desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + QbRequestWriter.CustomFieldInputSpec + ExpenseInputFields() + ItemInputFields();
            return fields;
        }

        /// <summary>
        /// Copies header values from the request to the transaction, each one only when
        /// HasRequestValue accepts it, so an input that is absent leaves the stored value in place.
        /// Values with no dedicated setter go through Translate in Name=value form.
        /// WriteHeaderOutputs reads ExchangeRate and IsTaxIncluded back through the bare-name form.
        /// </summary>
        protected internal void ApplyTransactionFields(IDocumentModel request, EntryProxy transaction)
        {
            // accountid is stored with SetTitle and read back by GetTitle as the accountid output.
            // The other header values pair the same way: accountname with Subtitle, memo with
            // Subject, payeeid with Caption, payeename with Header and referencenumber with
            // LabelText.
            string accountId = request.GetValue("accountid");
            if (HasRequestValue(accountId))
            {
                transaction.SetTitle(accountId);
            }

            string accountName = request.GetValue("accountname");
            if (HasRequestValue(accountName))
            {
                transaction.SetSubtitle(accountName);
            }

            string memo = request.GetValue("memo");
            if (HasRequestValue(memo))
            {
                transaction.SetSubject(memo);
            }

            string payeeId = request.GetValue("payeeid");
            if (HasRequestValue(payeeId))
            {
                transaction.SetCaption(payeeId);
            }

            string payeeName = request.GetValue("payeename");
            if (HasRequestValue(payeeName))
            {
                transaction.SetHeader(payeeName);
            }

            string referenceNumber = request.GetValue("referencenumber");
            if (HasRequestValue(referenceNumber))
            {
                transaction.SetLabelText(referenceNumber);
            }

            // The date is reformatted by FormatIsoDate before SetNote stores it.
            // WriteHeaderOutputs returns the stored note as the date output without reformatting
            // it again.
            string date = request.GetValue("date");
            if (HasRequestValue(date))
            {
                transaction.SetNote(FormatIsoDate(date));
            }

            // tax1total and tax2total are passed to Translate exactly as given, with no formatting
            // and no read-back in this class.
            string tax1Total = request.GetValue("tax1total");
            if (HasRequestValue(tax1Total))
            {
                transaction.Translate("Tax1Total=" + tax1Total);
            }

            string tax2Total = request.GetValue("tax2total");
            if (HasRequestValue(tax2Total))
            {
                transaction.Translate("Tax2Total=" + tax2Total);
            }

            string exchangeRate = request.GetValue("exchangerate");
            if (HasRequestValue(exchangeRate))
            {
                transaction.Translate("ExchangeRate=" + exchangeRate);
            }

            string isTaxIncluded = request.GetValue("istaxincluded");
            if (HasRequestValue(isTaxIncluded))
            {
                // The input is normalised by StringUtil.ToBool with false as its fallback. String
                // concatenation then writes the bool as True or False.
                transaction.Translate("IsTaxIncluded=" + StringUtil.ToBool(isTaxIncluded, false));
            }

            // Item lines are applied before expense lines. The check below needs both to have run,
            // because it counts what remains of each kind.
            ApplyItemLines(request, transaction);
            ApplyExpenseLines(request, transaction);
            // In mode 1, a request that leaves the transaction with neither expense nor item lines
            // is refused. The exception is raised after both line methods have already changed the
            // transaction.
            if (GetQbXmlMode() == 1 && transaction.EntryCount() == 0 && transaction.ItemCount() == 0)
            {
                throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
            }
        }

        /// <summary>
        /// Works out how many item lines the request carries, then for each index k reads every
        /// item field at position k and writes it to one transaction line. Mode 0 empties the item
        /// lines and appends one line per index, so request line k becomes transaction line k. Mode
        /// 1 keeps the existing lines and picks each target by behavior and line id. Afterwards it
        /// writes back the saved group records and, if asked, removes lines the request did not
        /// mention.
        /// </summary>
        private void ApplyItemLines(IDocumentModel request, EntryProxy transaction)
        {
            // In any mode other than 0 or 1, lineCount stays 0, the main loop does nothing, and
            // the mode 1 tail is skipped, so no item line is changed.
            int lineCount = 0;
            string[] existingLineIds = null;
            LineItemList groupRecords = new LineItemList();
            if (GetQbXmlMode() == 1)
            {
                // Before anything changes, mode 1 takes a snapshot of every existing line id,
                // which GetItemName holds. The deleteabsentlines pass uses it later to find the
                // old lines this request never named.
                existingLineIds = new string[transaction.ItemCount()];
                for (int k = 0; k < transaction.ItemCount(); k++)
                {
                    existingLineIds[k] = transaction.GetItemName(k);
                    // A line with a group id keeps its child lines as XML under GetItemAlias. Each
                    // such line is parsed into a LineItemRecord, with the footer text as header
                    // and mode 0, so SyncLineItems can edit it and the pass after the loop can
                    // write it back.
                    if (!StringUtil.IsEmpty(transaction.GetItemBadge(k)))
                    {
                        LineItemRecord record = new LineItemRecord();
                        record.SetMode(0);
                        record.SetHeader(transaction.GetFooterText());
                        record.LoadXml(transaction.GetItemAlias(k));
                        groupRecords.Add(record);
                    }
                }

                // In mode 1 the number of lines is the number of item_behavior values. Every line
                // to be touched therefore needs a behavior, and values in other item fields beyond
                // that count are never read.
                lineCount = request.GetValueCount("item_behavior");
            }
            else
            {
                if (GetQbXmlMode() == 0)
                {
                    // In mode 0 the line count is the largest value count among all request
                    // properties whose names match item*. For example, itemname with 3 values and
                    // itemamount with 2 gives 3 lines, and the third line takes whatever
                    // GetValueAt returns for itemamount at index 2.
                    IPropertyMap properties = request.GetProperties();
                    string[] names = properties.FindNames("item*");
                    lineCount = 0;
                    for (int k = 0; k < names.Length; k++)
                    {
                        if (properties.GetValueCount(names[k]) > lineCount)
                        {
                            lineCount = properties.GetValueCount(names[k]);
                        }
                    }

                    // Existing item lines are cleared so the request replaces all of them.
                    transaction.ClearItems();
                }
            }

            // Collects, comma-joined, the ids of lines this request named for a non-ADD behavior,
            // plus the group line ids written back later. The deleteabsentlines pass is the only
            // reader.
            string processedLineIds = "";
            for (int k = 0; k < lineCount; k++)
            {
                string lineId = request.GetValueAt("itemlineid", k);
                string itemName = request.GetValueAt("itemname", k);
                string itemId = request.GetValueAt("itemid", k);
                string description = request.GetValueAt("itemdescription", k);
                string quantity = request.GetValueAt("itemquantity", k);
                string unitOfMeasure = request.GetValueAt("itemunitofmeasure", k);
                string cost = request.GetValueAt("itemcost", k);
                string amount = request.GetValueAt("itemamount", k);
                string customer = request.GetValueAt("itemcustomer", k);
                string customerId = request.GetValueAt("itemcustomerid", k);
                string className = request.GetValueAt("itemclass", k);
                string classId = request.GetValueAt("itemclassid", k);
                string taxCode = request.GetValueAt("itemtaxcode", k);
                string taxCodeId = request.GetValueAt("itemtaxcodeid", k);
                string billableStatus = request.GetValueAt("itembillablestatus", k);
                string overrideAccount = request.GetValueAt("itemoverrideaccount", k);
                string overrideAccountId = request.GetValueAt("itemoverrideaccountid", k);
                string group = request.GetValueAt("itemgroup", k);
                string groupId = request.GetValueAt("itemgroupid", k);
                string behavior = request.GetValueAt("item_behavior", k);
                // index starts as k. That is correct for mode 0, where line k was just appended in
                // order; mode 1 reassigns it to the appended or matched line.
                int index = k;
                if (GetQbXmlMode() == 1)
                {
                    // Mode 1 rejects a line without a behavior before changing anything for that
                    // line. Lines earlier in the request have already been applied to the
                    // transaction.
                    if (StringUtil.IsEmpty(behavior))
                    {
                        throw new QbxmlException("The item_behavior must be specified for Update items.");
                    }

                    // A line that names a group, a group id or a line id is first offered to
                    // SyncLineItems together with the group records loaded above. A true result
                    // skips all the remaining handling of that line here.
                    if (!StringUtil.IsEmpty(group) || !StringUtil.IsEmpty(groupId) || !StringUtil.IsEmpty(lineId))
                    {
                        if (SyncLineItems(groupRecords, 0, request, k))
                        {
                            continue;
                        }
                    }

                    // Behaviors are compared after ToUpper, so add and Add also match. ADD sets
                    // the line id to -1 and appends a line, and index is read before AddItem; with
                    // 3 existing lines, the new line gets index 3.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        index = transaction.ItemCount();
                        transaction.AddItem();
                    }
                    else
                    {
                        // Any behavior other than ADD needs a line id that matches an existing
                        // line. The id is recorded as processed before the search, so
                        // deleteabsentlines will not remove that line.
                        if (!StringUtil.IsEmpty(lineId))
                        {
                            processedLineIds = processedLineIds + lineId + ",";
                            int l;
                            for (l = 0; l < transaction.ItemCount(); l++)
                            {
                                if (lineId.Equals(transaction.GetItemName(l)))
                                {
                                    index = l;
                                    break;
                                }
                            }

                            // l equals ItemCount only when the search loop ended without finding a
                            // match.
                            if (l == transaction.ItemCount())
                            {
                                throw new QbxmlException("The line item of lineid " + lineId + " can not be found.");
                            }
                        }
                        else
                        {
                            throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
                        }
                    }

                    // DELETE removes the matched line and skips all field writes for it. Later
                    // lines are looked up by id on their own pass, so the shift in positions this
                    // causes does not misdirect them.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        transaction.RemoveItem(index);
                        continue;
                    }
                    else
                    {
                        // For UPDATE, any group, group id, item name or item id the request left
                        // null is filled from the stored line. When the request names neither, the
                        // group-or-item choice below therefore follows the line's current kind.
                        if (behavior.ToUpper().Equals("UPDATE"))
                        {
                            if (group == null)
                            {
                                group = transaction.GetItemFooter(index);
                            }

                            if (groupId == null)
                            {
                                groupId = transaction.GetItemBadge(index);
                            }

                            if (itemName == null)
                            {
                                itemName = transaction.GetItemOwner(index);
                            }

                            if (itemId == null)
                            {
                                itemId = transaction.GetItemGroup(index);
                            }
                        }
                    }

                    // Stores the line id on the target line; for ADD this writes -1.
                    transaction.SetItemName(index, lineId);
                }
                else
                {
                    // Mode 0 appends a fresh line for every index, which keeps index equal to k.
                    if (GetQbXmlMode() == 0)
                    {
                        transaction.AddItem();
                    }
                }

                // A line counts as a group line when it names a group or a group id; otherwise it
                // is treated as a plain item. Only the fields that match its kind are written
                // below.
                bool isGroup = false;
                if (!StringUtil.IsEmpty(group) || !StringUtil.IsEmpty(groupId))
                {
                    isGroup = true;
                }
                else
                {
                    if (!StringUtil.IsEmpty(itemName) || !StringUtil.IsEmpty(itemId))
                    {
                        isGroup = false;
                    }
                }

                // Quantity and unit of measure are written for both kinds of line.
                if (!StringUtil.IsEmpty(quantity))
                {
                    transaction.SetItemTier(index, quantity);
                }

                if (HasRequestValue(unitOfMeasure))
                {
                    transaction.SetItemStatus(index, unitOfMeasure);
                }

                // Group lines take only the group name and group id. Description, cost, amount,
                // customer, class, tax code, billable status and override account are written only
                // for plain items.
                if (isGroup)
                {
                    if (!StringUtil.IsEmpty(group))
                    {
                        transaction.SetItemFooter(index, group);
                    }

                    if (!StringUtil.IsEmpty(groupId))
                    {
                        transaction.SetItemBadge(index, groupId);
                    }
                }
                else
                {
                    if (!StringUtil.IsEmpty(itemName))
                    {
                        transaction.SetItemOwner(index, itemName);
                    }

                    if (!StringUtil.IsEmpty(itemId))
                    {
                        transaction.SetItemGroup(index, itemId);
                    }

                    if (HasRequestValue(description))
                    {
                        transaction.SetItemRegion(index, description);
                    }

                    if (!StringUtil.IsEmpty(cost))
                    {
                        transaction.SetItemColor(index, cost);
                    }

                    if (!StringUtil.IsEmpty(amount))
                    {
                        transaction.SetItemSize(index, amount);
                    }

                    if (HasRequestValue(customer))
                    {
                        transaction.SetItemStyle(index, customer);
                    }

                    if (HasRequestValue(customerId))
                    {
                        transaction.SetItemShape(index, customerId);
                    }

                    if (HasRequestValue(className))
                    {
                        transaction.SetItemMark(index, className);
                    }

                    if (HasRequestValue(classId))
                    {
                        transaction.SetItemLevel(index, classId);
                    }

                    if (HasRequestValue(taxCode))
                    {
                        transaction.SetItemWeight(index, taxCode);
                    }

                    if (HasRequestValue(taxCodeId))
                    {
                        transaction.SetItemWidth(index, taxCodeId);
                    }

                    // Billable status text is parsed by BillableStatusConverter before it is
                    // stored. FormatBillableStatus turns it back into text on output.
                    if (!StringUtil.IsEmpty(billableStatus))
                    {
                        transaction.SetItemPriority(index, BillableStatusConverter.ParseBillableStatus(billableStatus));
                    }

                    if (HasRequestValue(overrideAccount))
                    {
                        transaction.SetItemKey(index, overrideAccount);
                    }

                    if (HasRequestValue(overrideAccountId))
                    {
                        transaction.SetItemIcon(index, overrideAccountId);
                    }
                }

                // For a mode 1 UPDATE with no amount, the amount is recomputed from the stored
                // cost and quantity, which the steps above may have just changed. With cost 2.5
                // and quantity 4 the line gets FormatAmount(10); if either parses below zero, the
                // stored amount is kept. The mode check comes first, so behavior is upper-cased
                // only in mode 1, where it was already checked to be non-empty.
                if (GetQbXmlMode() == 1 && behavior.ToUpper().Equals("UPDATE") && StringUtil.IsEmpty(amount))
                {
                    double unitCost = 0;
                    double lineQuantity = 0;
                    unitCost = this.ParseAmountOrNegative(transaction.GetItemColor(index));
                    lineQuantity = this.ParseAmountOrNegative(transaction.GetItemTier(index));
                    if (unitCost >= 0 && lineQuantity >= 0)
                    {
                        transaction.SetItemSize(index, this.FormatAmount(unitCost * lineQuantity));
                    }
                }
            }

            // After the main pass, mode 1 writes each group record loaded at the start back to the
            // transaction as XML.
            if (GetQbXmlMode() == 1)
            {
                for (int k = 0; k < groupRecords.Size(); k++)
                {
                    // itemCount is taken before AddItem, so it equals the index of the line that
                    // AddItem appends.
                    int itemCount = transaction.ItemCount();
                    LineItemRecord record = (LineItemRecord)groupRecords.Get(k);
                    string groupLineId = record.GetGroupLineId();
                    // A record whose group line id is -1 becomes a new line. Any other id replaces
                    // the alias XML of the matching line and is added to processedLineIds, so that
                    // group line survives deleteabsentlines. An id with no matching line is passed
                    // over without error.
                    if (groupLineId.Equals("-1"))
                    {
                        transaction.AddItem();
                        transaction.SetItemAlias(itemCount, record.ToXml());
                    }
                    else
                    {
                        processedLineIds = processedLineIds + groupLineId + ",";
                        for (int l = 0; l < itemCount; l++)
                        {
                            if (groupLineId.Equals(transaction.GetItemName(l)))
                            {
                                transaction.SetItemAlias(l, record.ToXml());
                                break;
                            }
                        }
                    }
                }

                // deleteabsentlines is lower-cased and searched as a substring. Old lines the
                // request did not name are removed only when the value mentions
                // creditcardchargelineitems.
                if (GetQbXmlMode() == 1 && !StringUtil.IsEmpty(request.GetValue("deleteabsentlines")))
                {
                    string deleteAbsentLines = request.GetValue("deleteabsentlines").ToLower();
                    if (deleteAbsentLines.Contains("creditcardchargelineitems"))
                    {
                        for (int k = 0; k < existingLineIds.Length; k++)
                        {
                            string existingLineId = existingLineIds[k];
                            // An old id missing from the processed list is searched for again by
                            // id, because earlier removals shift positions. If it no longer
                            // exists, the inner loop finds nothing and no line is removed.
                            if (processedLineIds.IndexOf(existingLineId) == -1)
                            {
                                for (int l = 0; l < transaction.ItemCount(); l++)
                                {
                                    if (existingLineId.Equals(transaction.GetItemName(l)))
                                    {
                                        transaction.RemoveItem(l);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // If the request carried lines but none remain, ClearItemLinesFlag=True is set
                // through Translate to mark that this request emptied the item lines.
                if (GetQbXmlMode() == 1 && lineCount > 0 && transaction.ItemCount() == 0)
                {
                    transaction.Translate("ClearItemLinesFlag=True");
                }
            }
        }

        /// <summary>
        /// Mirrors ApplyItemLines for expense lines: line ids are kept by GetEntryDetail, and the
        /// count comes from expensebehavior in mode 1 or from the widest expense* property in mode
        /// 0. There are no group lines, no SyncLineItems step, no null-filling on UPDATE and no
        /// amount recomputation. Any non-ADD, non-DELETE behavior just writes the fields the
        /// request supplies.
        /// </summary>
        private void ApplyExpenseLines(IDocumentModel request, EntryProxy transaction)
        {
            int lineCount = 0;
            string[] existingLineIds = null;
            if (GetQbXmlMode() == 1)
            {
                // Snapshot of the existing expense line ids, taken before any change, for the
                // deleteabsentlines pass at the end.
                existingLineIds = new string[transaction.EntryCount()];
                for (int k = 0; k < transaction.EntryCount(); k++)
                {
                    existingLineIds[k] = transaction.GetEntryDetail(k);
                }

                // Only as many expense lines are handled as there are expensebehavior values.
                lineCount = request.GetValueCount("expensebehavior");
            }
            else
            {
                if (GetQbXmlMode() == 0)
                {
                    // Line count is the largest value count among properties matching expense*.
                    // For example, expenseaccount with 2 values and expensememo with 1 gives 2
                    // lines.
                    IPropertyMap properties = request.GetProperties();
                    string[] names = properties.FindNames("expense*");
                    lineCount = 0;
                    for (int k = 0; k < names.Length; k++)
                    {
                        if (properties.GetValueCount(names[k]) > lineCount)
                        {
                            lineCount = properties.GetValueCount(names[k]);
                        }
                    }

                    // Existing expense lines are cleared so the request replaces all of them.
                    transaction.ClearEntries();
                }
            }

            string processedLineIds = "";
            for (int k = 0; k < lineCount; k++)
            {
                string account = request.GetValueAt("expenseaccount", k);
                string accountId = request.GetValueAt("expenseaccountid", k);
                string memo = request.GetValueAt("expensememo", k);
                string amount = request.GetValueAt("expenseamount", k);
                string billableStatus = request.GetValueAt("expensebillablestatus", k);
                string customer = request.GetValueAt("expensecustomer", k);
                string customerId = request.GetValueAt("expensecustomerid", k);
                string className = request.GetValueAt("expenseclass", k);
                string classId = request.GetValueAt("expenseclassid", k);
                string taxCode = request.GetValueAt("expensetaxcode", k);
                string taxCodeId = request.GetValueAt("expensetaxcodeid", k);
                string lineId = request.GetValueAt("expenselineid", k);
                string behavior = request.GetValueAt("expensebehavior", k);
                int index = k;
                if (GetQbXmlMode() == 1)
                {
                    // An expense line without a behavior is rejected, while earlier lines stay
                    // applied.
                    if (StringUtil.IsEmpty(behavior))
                    {
                        throw new QbxmlException("The expensebehavior must be specified for Update items.");
                    }

                    // ADD appends a line and targets it by the count read before AddEntry; with 2
                    // existing entries the new one is index 2, and its line id becomes -1.
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        lineId = "-1";
                        index = transaction.EntryCount();
                        transaction.AddEntry();
                    }
                    else
                    {
                        if (!StringUtil.IsEmpty(lineId))
                        {
                            // The id is recorded as processed before the search, so
                            // deleteabsentlines keeps this line even when it is deleted or updated
                            // here.
                            processedLineIds = processedLineIds + lineId + ",";
                            int l;
                            for (l = 0; l < transaction.EntryCount(); l++)
                            {
                                if (lineId.Equals(transaction.GetEntryDetail(l)))
                                {
                                    index = l;
                                    break;
                                }
                            }

                            // l equals EntryCount only when no stored line carried this id.
                            if (l == transaction.EntryCount())
                            {
                                throw new QbxmlException("The expense item of lineid " + lineId + " can not be found.");
                            }
                        }
                        else
                        {
                            throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
                        }
                    }

                    // DELETE removes the matched entry and skips the field writes for it.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        transaction.RemoveEntry(index);
                        continue;
                    }

                    // Stores the line id on the target entry, which is -1 for ADD.
                    transaction.SetEntryDetail(index, lineId);
                }
                else
                {
                    // Mode 0 appends an entry per index, so entry k holds request line k.
                    if (GetQbXmlMode() == 0)
                    {
                        transaction.AddEntry();
                    }
                }

                // Each field is written only when the request supplied it, so an UPDATE keeps the
                // stored value of every field it leaves out.
                if (!StringUtil.IsEmpty(account))
                {
                    transaction.SetEntryValue(index, account);
                }

                if (!StringUtil.IsEmpty(accountId))
                {
                    transaction.SetEntryName(index, accountId);
                }

                if (HasRequestValue(memo))
                {
                    transaction.SetEntryHint(index, memo);
                }

                if (!StringUtil.IsEmpty(amount))
                {
                    transaction.SetEntryKind(index, amount);
                }

                if (!StringUtil.IsEmpty(billableStatus))
                {
                    transaction.SetEntryRank(index, BillableStatusConverter.ParseBillableStatus(billableStatus));
                }

                if (HasRequestValue(customer))
                {
                    transaction.SetEntryLabel(index, customer);
                }

                if (HasRequestValue(customerId))
                {
                    transaction.SetEntryCode(index, customerId);
                }

                if (HasRequestValue(className))
                {
                    transaction.SetEntryTag(index, className);
                }

                if (HasRequestValue(classId))
                {
                    transaction.SetEntryNote(index, classId);
                }

                if (HasRequestValue(taxCode))
                {
                    transaction.SetEntryTarget(index, taxCode);
                }

                if (HasRequestValue(taxCodeId))
                {
                    transaction.SetEntrySource(index, taxCodeId);
                }
            }

            if (GetQbXmlMode() == 1)
            {
                if (GetQbXmlMode() == 1 && !StringUtil.IsEmpty(request.GetValue("deleteabsentlines")))
                {
                    string deleteAbsentLines = request.GetValue("deleteabsentlines").ToLower();
                    // Only the creditcardchargeexpenseitems keyword triggers removal of unnamed
                    // expense lines; item lines are removed under their own keyword in
                    // ApplyItemLines.
                    if (deleteAbsentLines.Contains("creditcardchargeexpenseitems"))
                    {
                        for (int k = 0; k < existingLineIds.Length; k++)
                        {
                            string existingLineId = existingLineIds[k];
                            // Ids not named in this request are found again by id, because earlier
                            // removals shift positions.
                            if (processedLineIds.IndexOf(existingLineId) == -1)
                            {
                                for (int l = 0; l < transaction.EntryCount(); l++)
                                {
                                    if (existingLineId.Equals(transaction.GetEntryDetail(l)))
                                    {
                                        transaction.RemoveEntry(l);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // If the request carried expense lines but none remain, ClearExpenseLinesFlag=True
                // marks that this request emptied them.
                if (GetQbXmlMode() == 1 && lineCount > 0 && transaction.EntryCount() == 0)
                {
                    transaction.Translate("ClearExpenseLinesFlag=True");
                }
            }
        }

        /// <summary>
        /// Asks for TxnID, EditSequence and DataExtRet among the returned elements, then sets
        /// custom field pairs by position, so customfield_name at j pairs with customfield_value at
        /// j. An empty name skips that pair, and a null value is sent as an empty string.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel request, EntryProxy transaction)
        {
            int fieldCount = request.GetValueCount("customfield_name");
            bool fieldsSet = false;
            transaction.Translate("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (fieldCount > 0)
            {
                // When the request has any customfield_name values, ApplyChange is called with the
                // transaction id, the same value written as the id output, before the pairs are
                // set. It is called again afterwards only if at least one pair was set.
                transaction.ApplyChange(transaction.GetTitleText());
            }

            for (int j = 0; j < fieldCount; j++)
            {
                string name = request.GetValueAt("customfield_name", j);
                if (!StringUtil.IsEmpty(name))
                {
                    string value = request.GetValueAt("customfield_value", j);
                    value = value != null ? value : "";
                    transaction.SetPair(name, value);
                    fieldsSet = true;
                }
            }

            if (fieldsSet)
            {
                transaction.ApplyChange(transaction.GetTitleText());
            }

            // The inherited credit-card-charge custom field step runs last, whatever fieldCount
            // was.
            AddCreditCardChargeCustomFields(request, transaction);
        }

        /// <summary>
        /// Writes every output with an empty row continuation value and an empty field set. An
        /// empty set makes WriteHeaderOutputs emit every header output.
        /// </summary>
        protected internal void WriteAllOutputs(IDocumentModel request, EntryProxy transaction)
        {
            this.WriteOutputs(request, transaction, "", new FieldSet<string>());
        }

        /// <summary>
        /// Logs the response first, then shapes the rows by outputitem. lineitem gives one row per
        /// item line and per group child, and expenseitem gives one row per expense line, each with
        /// the header repeated. Any other value, or none, gives a single row with the header and
        /// all item and expense values. The comparison is case-sensitive, and nextRow is written as
        /// rows@next on every row produced.
        /// </summary>
        protected internal void WriteOutputs(IDocumentModel request, EntryProxy transaction, string nextRow, FieldSet<string> fields)
        {
            LogResponse(request, transaction);
            string outputItem = request.GetValue("outputitem");
            if (!StringUtil.IsEmpty(outputItem) && outputItem.Equals("lineitem"))
            {
                WriteItemOutputs(request, transaction, true, nextRow, fields);
            }
            else if (!StringUtil.IsEmpty(outputItem) && outputItem.Equals("expenseitem"))
            {
                this.WriteExpenseOutputs(request, transaction, true, nextRow, fields);
            }
            else
            {
                // In the single-row case, the header, items and expenses are all written before
                // the one NextRow call, so rowPerLine is false for both line writers.
                WriteHeaderOutputs(request, transaction, fields);
                WriteItemOutputs(request, transaction, false, nextRow, fields);
                this.WriteExpenseOutputs(request, transaction, false, nextRow, fields);
                request.SetOutput("rows@next", nextRow);
                request.NextRow();
            }
        }

        /// <summary>
        /// An empty field set means every header output. Otherwise each output is written only when
        /// its element name, such as AccountRef, TxnID or RefNumber, is in the set.
        /// </summary>
        private void WriteHeaderOutputs(IDocumentModel request, EntryProxy transaction, FieldSet<string> fields)
        {
            int fieldCount = fields.Size();
            if (fieldCount == 0 || fields.Contains("AccountRef"))
            {
                request.SetOutput("accountid", transaction.GetTitle());
                request.SetOutput("accountname", transaction.GetSubtitle());
            }

            if (fieldCount == 0 || fields.Contains("PayeeEntityRef"))
            {
                request.SetOutput("payeeid", transaction.GetCaption());
                request.SetOutput("payeename", transaction.GetHeader());
            }

            if (fieldCount == 0 || fields.Contains("TxnID"))
            {
                request.SetOutput("id", transaction.GetTitleText());
            }

            if (fieldCount == 0 || fields.Contains("Memo"))
            {
                request.SetOutput("memo", transaction.GetSubject());
            }

            if (fieldCount == 0 || fields.Contains("RefNumber"))
            {
                request.SetOutput("referencenumber", transaction.GetLabelText());
            }

            if (fieldCount == 0 || fields.Contains("ExchangeRate"))
            {
                request.SetOutput("exchangerate", transaction.Translate("ExchangeRate"));
            }

            if (fieldCount == 0 || fields.Contains("IsTaxIncluded"))
            {
                request.SetOutput("istaxincluded", transaction.Translate("IsTaxIncluded"));
            }

            // amount is written whatever the field set holds.
            request.SetOutput("amount", transaction.GetFooter());
            // date, timemodified and timecreated are written only when the stored value is
            // non-empty, even when the field set asks for them.
            if ((fieldCount == 0 || fields.Contains("TxnDate")) && !StringUtil.IsEmpty(transaction.GetNote()))
            {
                request.SetOutput("date", transaction.GetNote());
            }

            if ((fieldCount == 0 || fields.Contains("TimeModified")) && !StringUtil.IsEmpty(transaction.Translate("TimeModified")))
            {
                request.SetOutput("timemodified", transaction.Translate("TimeModified"));
            }

            if ((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringUtil.IsEmpty(transaction.Translate("TimeCreated")))
            {
                request.SetOutput("timecreated", transaction.Translate("TimeCreated"));
            }

            // The line counts come from the transaction as it stands now, after any ApplyItemLines
            // or ApplyExpenseLines changes.
            if (fieldCount == 0 || fields.Contains("ExpenseLineRet"))
            {
                int expenseCount = transaction.EntryCount();
                request.SetOutput("expenseitemcount", "" + expenseCount);
            }

            if (fieldCount == 0 || fields.Contains("ItemLineRet"))
            {
                int itemCount = transaction.ItemCount();
                request.SetOutput("itemcount", "" + itemCount);
            }

            // Custom field outputs are parsed from the same description text that LogResponse
            // logs, and are added regardless of the field set.
            AddCustomFieldsFromXml(request, transaction.GetDescriptionText());
        }

        /// <summary>
        /// Writes each stored expense line under '#' keys, in stored order. With rowPerLine, the
        /// header is written again and a row is closed after every line; without it no row is
        /// closed here, and WriteOutputs closes its single row.
        /// </summary>
        private void WriteExpenseOutputs(IDocumentModel request, EntryProxy transaction, bool rowPerLine, string nextRow, FieldSet<string> fields)
        {
            for (int u = 0; u < transaction.EntryCount(); u++)
            {
                request.SetOutput("expensememo#", transaction.GetEntryHint(u));
                request.SetOutput("expenseaccount#", transaction.GetEntryValue(u));
                request.SetOutput("expenseaccountid#", transaction.GetEntryName(u));
                request.SetOutput("expenseamount#", transaction.GetEntryKind(u));
                request.SetOutput("expensebillablestatus#", BillableStatusConverter.FormatBillableStatus(transaction.GetEntryRank(u)));
                request.SetOutput("expensecustomer#", transaction.GetEntryLabel(u));
                request.SetOutput("expensecustomerid#", transaction.GetEntryCode(u));
                request.SetOutput("expenseclass#", transaction.GetEntryTag(u));
                request.SetOutput("expenseclassid#", transaction.GetEntryNote(u));
                request.SetOutput("expensetaxcode#", transaction.GetEntryTarget(u));
                request.SetOutput("expensetaxcodeid#", transaction.GetEntrySource(u));
                request.SetOutput("expenselineid#", transaction.GetEntryDetail(u));
                if (rowPerLine)
                {
                    WriteHeaderOutputs(request, transaction, fields);
                    request.SetOutput("rows@next", nextRow);
                    request.NextRow();
                }
            }
        }

        /// <summary>
        /// Writes each item line's stored fields under '#' keys, then branches on whether the line
        /// has a group name.
        /// </summary>
        private void WriteItemOutputs(IDocumentModel request, EntryProxy transaction, bool rowPerLine, string nextRow, FieldSet<string> fields)
        {
            for (int u = 0; u < transaction.ItemCount(); u++)
            {
                request.SetOutput("itemname#", transaction.GetItemOwner(u));
                request.SetOutput("itemid#", transaction.GetItemGroup(u));
                request.SetOutput("itemlineid#", transaction.GetItemName(u));
                request.SetOutput("itemgroup#", transaction.GetItemFooter(u));
                request.SetOutput("itemgroupid#", transaction.GetItemBadge(u));
                request.SetOutput("itemdescription#", transaction.GetItemRegion(u));
                request.SetOutput("itemquantity#", transaction.GetItemTier(u));
                request.SetOutput("itemtaxcode#", transaction.GetItemWeight(u));
                request.SetOutput("itemtaxcodeid#", transaction.GetItemWidth(u));
                request.SetOutput("itemunitofmeasure#", transaction.GetItemStatus(u));
                request.SetOutput("itemoverrideaccount#", transaction.GetItemKey(u));
                request.SetOutput("itemoverrideaccountid#", transaction.GetItemIcon(u));
                request.SetOutput("itemcost#", transaction.GetItemColor(u));
                request.SetOutput("itemcustomer#", transaction.GetItemStyle(u));
                request.SetOutput("itemcustomerid#", transaction.GetItemShape(u));
                request.SetOutput("itemclass#", transaction.GetItemMark(u));
                request.SetOutput("itemclassid#", transaction.GetItemLevel(u));
                request.SetOutput("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(transaction.GetItemPriority(u)));
                // A line with a group name holds its children as XML. The record is parsed the
                // same way as in ApplyItemLines, and the group row's itemamount is the record
                // total, not the line's own stored amount.
                string group = transaction.GetItemFooter(u);
                if (!StringUtil.IsEmpty(group))
                {
                    LineItemRecord record = new LineItemRecord();
                    record.SetMode(0);
                    record.SetHeader(transaction.GetFooterText());
                    record.LoadXml(transaction.GetItemAlias(u));
                    request.SetOutput("itemamount#", record.GetTotalAmount());
                    if (rowPerLine)
                    {
                        WriteHeaderOutputs(request, transaction, fields);
                        request.SetOutput("rows@next", nextRow);
                        request.NextRow();
                    }

                    // Each child then writes the item '#' outputs again with its own values,
                    // keeping the record's group name and id. With rowPerLine, a group of 2
                    // children yields 3 rows: the group row and one row per child.
                    for (int q = 0; q < record.GetItemCount(); q++)
                    {
                        request.SetOutput("itemamount#", record.GetItemLabel(q));
                        request.SetOutput("itemname#", record.GetItemName(q));
                        request.SetOutput("itemid#", record.GetItemId(q));
                        request.SetOutput("itemlineid#", record.GetLineId(q));
                        request.SetOutput("itemgroup#", record.GetGroupName());
                        request.SetOutput("itemgroupid#", record.GetGroupId());
                        request.SetOutput("itemdescription#", record.GetItemHint(q));
                        request.SetOutput("itemquantity#", record.GetItemMarker(q));
                        request.SetOutput("itemtaxcode#", record.GetItemGroup(q));
                        request.SetOutput("itemtaxcodeid#", record.GetItemAlias(q));
                        request.SetOutput("itemunitofmeasure#", record.GetItemRank(q));
                        request.SetOutput("itemoverrideaccount#", record.GetItemColor(q));
                        request.SetOutput("itemoverrideaccountid#", record.GetItemStatus(q));
                        request.SetOutput("itemcost#", record.GetItemCaption(q));
                        request.SetOutput("itemcustomer#", record.GetItemFormat(q));
                        request.SetOutput("itemcustomerid#", record.GetItemTag(q));
                        request.SetOutput("itemclass#", record.GetItemUnit(q));
                        request.SetOutput("itemclassid#", record.GetItemKind(q));
                        request.SetOutput("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(record.GetItemSize(q)));
                        if (rowPerLine)
                        {
                            WriteHeaderOutputs(request, transaction, fields);
                            request.SetOutput("rows@next", nextRow);
                            request.NextRow();
                        }
                    }
                }
                else
                {
                    // A plain item's amount is the stored line amount.
                    request.SetOutput("itemamount#", transaction.GetItemSize(u));
                    if (rowPerLine)
                    {
                        WriteHeaderOutputs(request, transaction, fields);
                        request.SetOutput("rows@next", nextRow);
                        request.NextRow();
                    }
                }
            }
        }

        /// <summary>
        /// Logs only when a logfile input is set. Mode 1 is logged as an update and mode 0 as an
        /// add, each with GetDetailText; any other mode logs just the short type name. Both logging
        /// methods write at level 3 after a leading line break.
        /// </summary>
        protected internal void LogRequest(IDocumentModel request, EntryProxy transaction)
        {
            string logFile = request.GetValue("logfile");
            if (!StringUtil.IsEmpty(logFile))
            {
                string message = "";
                if (GetQbXmlMode() == 1)
                {
                    message = message + "Update request:\r\n" + transaction.GetDetailText() + "\r\n";
                }
                else
                {
                    if (GetQbXmlMode() == 0)
                    {
                        message = message + "Add request:\r\n" + transaction.GetDetailText() + "\r\n";
                    }
                    else
                    {
                        message = message + StringUtil.GetShortTypeName(this) + " request sent\r\n";
                    }
                }

                Logger.GetLogger(logFile).Log(3, "\r\n" + message);
            }
        }

        /// <summary>
        /// Logs the description text, which WriteHeaderOutputs also parses for custom fields, under
        /// the same logfile rule as LogRequest.
        /// </summary>
        protected internal void LogResponse(IDocumentModel request, EntryProxy transaction)
        {
            string logFile = request.GetValue("logfile");
            if (!StringUtil.IsEmpty(logFile))
            {
                Logger.GetLogger(logFile).Log(3, "\r\nResponse:\r\n" + transaction.GetDescriptionText());
            }
        }

        /// <summary>
        /// Describes the item outputs that WriteItemOutputs writes, plus the itemcount header
        /// output.
        /// </summary>
        public static readonly string ItemOutputFields = "<output name=itemcount                      desc='The count of line items.'/><output name=itemname#                      desc='The item name.'/><output name=itemid#                        desc='The item id.'/><output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemgroupid#                   desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemdescription#               desc='A description of the item.'/><output name=itemquantity#                  desc='The quantity of items or item group.'/><output name=itemtaxcode#                   desc='Sales tax information for this item.'/><output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/><output name=itemamount#                    desc='Total amount for this item.'/><output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/><output name=itemoverrideaccount#     \t\t\t desc='An account which will override the default account for the line item.' /><output name=itemoverrideaccountid#     \t\t desc='An account which will override the default account for the line item.' /><output name=itemcost#                      desc='Unit cost for item.'/><output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/><output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/><output name=itemclass#                     desc='The class name of the item.'/><output name=itemclassid#                   desc='The class name of the item.'/><output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/><output name=itembillablestatus#            desc='Billing status of this item.'/>";

        /// <summary>
        /// Describes the expense outputs that WriteExpenseOutputs writes, plus the expenseitemcount
        /// header output.
        /// </summary>
        public static readonly string ExpenseOutputFields = "<output name=expenseitemcount     \t           desc='The count of expense lines.'/><output name=expensememo#                   desc='A memo for this expense line.'/> <output name=expenseaccount#                desc='The account that this expense is being charged to.'/> <output name=expenseaccountid#              desc='The account that this expense is being charged to.'/> <output name=expenseamount#                 desc='The total amount of this expense line.'/> <output name=expensebillablestatus#         desc='The billing status of this expense line.'/> <output name=expensecustomer#               desc='The customer associated with this expense line.'/> <output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/> <output name=expenseclass#                  desc='The class name of this expense.'/> <output name=expenseclassid#                desc='The class name of this expense.'/> <output name=expensetaxcode#                desc='Sales tax information for this item.'/> <output name=expensetaxcodeid#              desc='Sales tax information for this item.'/> <output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> ";

        /// <summary>
        /// Static initializers run in textual order, so ExpenseOutputFields and ItemOutputFields
        /// are already set when this concatenation runs. If they were declared below it they would
        /// still be null here, and string.Concat would treat them as empty.
        /// </summary>
        public static readonly string TransactionOutputFields = string.Concat("<output name=id           \t\t            desc='The refId of the record.'/><output name=accountid                   desc='The account id, reference to the bank or credit card company.'/><output name=accountname                 desc='The account name, reference to the bank or credit card company.'/><output name=memo                        desc='Memo to appear on internal reports only.'/><output name=payeeid                     desc='The payee id, reference to entity from whom merchandise was purchased.'/><output name=payeename                   desc='The payee name, reference to entity from whom merchandise was purchased.'/><output name=referencenumber             desc='Reference number for the transaction.'/><output name=date                        desc='Date of transaction.'/><output name=amount                      desc='The amount of transaction.'/><output name=exchangerate                desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the &apos;home&apos; currency.'/><output name=istaxincluded               desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><output name=timemodified                desc='When the transaction was modified.'/><output name=timecreated                 desc='When the transaction was created.'/>", QbRequestWriter.CustomFieldOutputSpec, ExpenseOutputFields, ItemOutputFields);
    }
}
