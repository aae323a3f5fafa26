/*
 * Describes, applies and reports the header, item-line and expense-line fields of a transaction
 * request. The input and output spec strings list the field names that ApplyAccountFields reads
 * through IDocumentModel.GetInput and that WriteResponseBody writes back through SetOutput.
 * ApplyAccountFields copies header inputs into an EntryProxyAlt, then runs ApplyItemLines and then
 * ApplyExpenseLines, and each of them branches on GetQbXmlMode(). In mode 0 the lines are cleared
 * and rebuilt from the indexed inputs, while mode 1 edits the lines already held by the
 * EntryProxyAlt by line id, one behavior per line. The response side reads the same EntryProxyAlt
 * getters back and emits one row, one row per item line or one row per expense line, depending on
 * the outputitem input.
 */
namespace QuickBooksRequests {
    using System;

    // This class is the common input/output parameters for the transaction group.
    internal class TransactionXmlBuilder : QbRequestWriter {
        /// <summary>
        /// Returns the item-line input spec. The names ending in # are the ones ApplyItemLines
        /// reads with a line index, so a name changed here must also change there and in
        /// WriteItemRows.
        /// </summary>
        protected internal virtual String ItemInputFields() {
            // The itemlineid and item_behavior entries are added only when GetQbXmlMode() returns
            // 1, the mode in which ApplyItemLines requires them; in any other mode each ternary
            // adds an empty string, so they are absent from the spec.
            String fields = (
                "<input name=itemname#     " + 
                "				desc='The name of the kind of item.' />" + 
                "<input name=itemid#     " + 
                "				desc='The id of the kind of item.' /> " + 
                "<input name=itemgroup#     " + 
                "			desc='The name of the group of line items.' />" + 
                "<input name=itemgroupid#     " + 
                "		desc='The id of the group of line items.' />" + 
                "<input name=itemdescription#     " + 
                "	desc='A description of the item.' /> " + 
                "<input name=itemquantity#     " + 
                "		desc='The quantity of items or item group.' />" + 
                "<input name=itemtaxcode#     " + 
                "    	  desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + 
                "<input name=itemtaxcodeid#     " + 
                "		desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />" + 
                "<input name=itemamount#     " + 
                "			desc='The total amount of this item.' />" + 
                "<input name=itemunitofmeasure#     " + 
                "	desc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />" + 
                "<input name=itemoverrideaccount#     " + 
                "desc='An account which will override the default account for the line item.' />" + 
                "<input name=itemoverrideaccountid#     " + 
                " desc='An account which will override the default account for the line item.' />" + 
                "<input name=itemcost#     " + 
                "			  desc='Unit cost for an item.' />" + 
                "<input name=itemcustomer#     " + 
                "		  desc='The name of the customer who ordered the item. ' />" + 
                "<input name=itemcustomerid#     " + 
                "		desc='The unique id of the customer who ordered the item. ' />" + 
                "<input name=itemclass#     " + 
                "	      desc='The class of item.' />" + 
                "<input name=itemclassid#     " + 
                "		  desc='Unique id for the class of item.' />" + 
                (GetQbXmlMode() == 1 ? "<input name=itemlineid#     " + 
                "desc='The line id of the item. This lineId used to update this item.' />" : "") + 
                (GetQbXmlMode() == 1 ? "<input name=item_behavior#   " + 
                "desc='The behavior for the item. This is required for updating items. " + 
                "There are three behaviors: Add, Delete and Update.' " + 
                "values='ADD,DELETE,UPDATE'/>" : "" ) + 
                "<input name=itembillablestatus#     " + 
                "			desc='Billing status of this item.' " + 
                "values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />");
            return fields;
        }

        /// <summary>
        /// Returns the expense-line input spec. Only expensebehavior depends on GetQbXmlMode() ==
        /// 1, while expenselineid is listed in every mode, which matches ApplyExpenseLines reading
        /// expenselineid for every line.
        /// </summary>
        protected internal virtual String ExpenseInputFields() {
            String fields = (
                "<input name=expenseaccount#            " + 
                "desc='The account that this expense is being charged to.'/>" + 
                "<input name=expenseaccountid#               " + 
                "desc='The account that this expense is being charged to.'/>" + 
                "<input name=expensememo#                    " + 
                "desc='A memo for this expense line.'/>" + 
                "<input name=expenseamount#     " + 
                "	           desc='The total amount of this expense line.' />" + 
                "<input name=expensebillablestatus#     " + 
                "		 desc='The billing status of this expense line. '  " + 
                "values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" + 
                "<input name=expensecustomer#     " + 
                "				   desc='The customer associated with this expense line.' />" + 
                "<input name=expensecustomerid#     " + 
                "				 desc='The unique id of the customer associated with this expense line.' />" + 
                "<input name=expenseclass#     " + 
                "				       desc='The class name of this expense. ' />" + 
                "<input name=expenseclassid#     " + 
                "				     desc='The class name of this expense. ' />" + 
                "<input name=expensetaxcode#     " + 
                "				     desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + 
                "<input name=expensetaxcodeid#     " + 
                "				   desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />" + 
                (GetQbXmlMode() == 1 ? "<input name=expensebehavior#  " + 
                "desc='The behavior for the expense. This is required for updating expenses. " + 
                "There are three behaviors: Add, Delete and Update.' " + 
                "values='ADD,DELETE,UPDATE'/>" : "" ) + 
                "<input name=expenselineid#                  " + 
                "desc='The line id of this item. The lineId can be used to update this item.'/> ");
            return fields;
        }
        
        /// <summary>
        /// Builds the full input spec: header inputs first, then the shared custom-field spec, the
        /// expense spec and the item spec. ExpenseInputFields and ItemInputFields are virtual, so a
        /// subclass that overrides either one also changes what this method returns.
        /// </summary>
        protected internal virtual String AccountInputFields() {
            String fields = (
                "<input name=accountid             " + 
                "desc='The account id, reference to the bank or credit card company.'/>" + 
                "<input name=accountname                " + 
                "desc='The account name, reference to the bank or credit card company.'/>" + 
                "<input name=memo                       " + 
                "desc='Memo to appear on internal reports only.'/>" + 
                "<input name=payeeid                    " + 
                "desc='The payee id, reference to entity from whom merchandise was purchased.'/>" + 
                "<input name=payeename                  " + 
                "desc='The payee name, reference to entity from whom merchandise was purchased.'/>" + 
                "<input name=referencenumber            " + 
                "desc='Reference number for the transaction.'/>" + 
                "<input name=date                       " + 
                "desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; " + 
                "i.e., September 2, 2002 is formatted as 2002-09-02.' />" + 
                "<input name=exchangerate               " + 
                "desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the &apos;home&apos; currency.'/>" + 
                "<input name=istaxincluded              " + 
                "desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
                QbRequestWriter.CustomFieldInputSpec + ExpenseInputFields() + this.ItemInputFields());
            return fields;
        }

        /// <summary>
        /// Copies each header input that is present into the EntryProxyAlt; an input that is absent
        /// leaves the existing value untouched, which is what lets mode 1 change just some fields.
        /// WriteHeaderFields reads the same slots back, so accountid goes to Title, accountname to
        /// Subtitle, memo to Subject, payeeid to Caption, payeename to Header and referencenumber
        /// to LabelText.
        /// </summary>
        protected internal void ApplyAccountFields(IDocumentModel iX, EntryProxyAlt b) {
            String accountId = iX.GetInput("accountid");
            if (this.HasRequestValue(accountId)) {
                b.SetTitle(accountId);
            }
            String accountName = iX.GetInput("accountname");
            if (this.HasRequestValue(accountName)) {
                b.SetSubtitle(accountName);
            }
            String memo = iX.GetInput("memo");
            if (this.HasRequestValue(memo)) {
                b.SetSubject(memo);
            }
            String payeeId = iX.GetInput("payeeid");
            if (this.HasRequestValue(payeeId)) {
                b.SetCaption(payeeId);
            }
            String payeeName = iX.GetInput("payeename");
            if (this.HasRequestValue(payeeName)) {
                b.SetHeader(payeeName);
            }
            String referenceNumber = iX.GetInput("referencenumber");
            if (this.HasRequestValue(referenceNumber)) {
                b.SetLabelText(referenceNumber);
            }
            String date = iX.GetInput("date");
            if (this.HasRequestValue(date)) {
                // The date is passed through FormatIsoDate before it is stored in Note, and
                // WriteHeaderFields outputs Note as the date field.
                b.SetNote(FormatIsoDate(date));
            }
            // Values without a dedicated setter are passed to Translate as "Name=value" strings.
            // WriteHeaderFields reads ExchangeRate and IsTaxIncluded back by calling Translate
            // with the bare name.
            String tax1Total = iX.GetInput("tax1total");
            if (this.HasRequestValue(tax1Total)) {
                b.Translate("Tax1Total=" + tax1Total);
            }
            String tax2Total = iX.GetInput("tax2total");
            if (this.HasRequestValue(tax2Total)) {
                b.Translate("Tax2Total=" + tax2Total);
            }
            String exchangeRate = iX.GetInput("exchangerate");
            if (this.HasRequestValue(exchangeRate)) {
                b.Translate("ExchangeRate=" + exchangeRate);
            }
            String isTaxIncluded = iX.GetInput("istaxincluded");
            if (this.HasRequestValue(isTaxIncluded)) {
                // ParseBool falls back to false, and concatenating a C# bool gives "True" or
                // "False", so the input "yes" is sent as "IsTaxIncluded=True" only if ParseBool
                // accepts it, and an unparsable value is sent as "IsTaxIncluded=False".
                b.Translate("IsTaxIncluded=" + StringUtil.ParseBool(isTaxIncluded, false));
            }
            // Items are applied before expenses, and both must finish before the check below,
            // because that check counts the lines left after all adds and deletes.
            this.ApplyItemLines(iX, b);
            this.ApplyExpenseLines(iX, b);
            // In mode 1 a request whose deletes leave no item and no expense line fails. For
            // example, a transaction with one item and no expenses, sent with item_behavior DELETE
            // for that item, throws here instead of ending up with no lines.
            if (GetQbXmlMode() == 1 && b.EntryCount() == 0 && b.ItemCount() == 0) {
                throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
            }
        }

        /// <summary>
        /// Applies the indexed item inputs to the item lines of the EntryProxyAlt. Mode 0 clears
        /// the items and appends one item per input index. Mode 1 matches each input to an existing
        /// item by line id and adds, deletes or updates it according to item_behavior, then handles
        /// group lines and deleteabsentlines.
        /// </summary>
        private void ApplyItemLines(IDocumentModel iX, EntryProxyAlt b) {
            // Locate item line id's to Add lines
            String[] lineIds = null;
            // groupLines gets one LineItemRecord for each existing item that has a non-empty badge
            // (group id). Each record is built from GetFooterText and that item's alias, so
            // SyncLineItems and the pass after the loop can work on grouped lines.
            LineItemList groupLines = new LineItemList();
            int lineCount = 0;
            if (GetQbXmlMode() == 1) {
                // lineIds is a snapshot of the existing line ids, taken before any add or delete.
                // The deleteabsentlines pass later compares this snapshot with the ids the request
                // touched.
                lineIds = new String[b.ItemCount()];
                for (int i = 0; i < b.ItemCount(); i++) {
                    lineIds[i] = b.GetItemName(i);
                    if (!StringUtil.IsEmpty(b.GetItemBadge(i))) {
                        LineItemRecord groupLine = new LineItemRecord();
                        groupLine.SetIndex(0);
                        groupLine.SetHeader(b.GetFooterText());
                        groupLine.SetSummary(b.GetItemAlias(i));
                        groupLines.Add(groupLine);
                    }
                }
                // In mode 1 the loop runs once per item_behavior value, so indexed item inputs
                // beyond that count are never read.
                lineCount = iX.GetInputCount("item_behavior");
            } else if (GetQbXmlMode() == 0) {
                // In mode 0 lineCount is the largest index count among all input keys that match
                // "item*". For example, three itemname values and two itemquantity values give
                // lineCount 3, and the third line then reads no itemquantity.
                IPropertyMap properties = iX.GetPropertyMap();
                String[] names = properties.FindKeys("item*");
                lineCount = 0;
                for (int i = 0; i < names.Length; i++) {
                    if (properties.GetIndexCount(names[i]) > lineCount) {
                        lineCount = properties.GetIndexCount(names[i]);
                    }
                }
                // Clearing first means each pass of the loop appends exactly one item, so row i is
                // always the i-th new item in mode 0.
                b.ClearItems();
            }
            // Comma-joined ids of the lines that this request updated, deleted or synced through a
            // group; the deleteabsentlines pass uses them to decide which lines to keep.
            String usedLineIds = "";
            for (int i = 0; i < lineCount; i++) {
                String lineId = iX.GetInput("itemlineid", i);
                String itemName = iX.GetInput("itemname", i);
                String itemId = iX.GetInput("itemid", i);
                String description = iX.GetInput("itemdescription", i);
                String quantity = iX.GetInput("itemquantity", i);
                String unitOfMeasure = iX.GetInput("itemunitofmeasure", i);
                String cost = iX.GetInput("itemcost", i);
                String amount = iX.GetInput("itemamount", i);
                String customer = iX.GetInput("itemcustomer", i);
                String customerId = iX.GetInput("itemcustomerid", i);
                String itemClass = iX.GetInput("itemclass", i);
                String classId = iX.GetInput("itemclassid", i);
                String taxCode = iX.GetInput("itemtaxcode", i);
                String taxCodeId = iX.GetInput("itemtaxcodeid", i);
                String billableStatus = iX.GetInput("itembillablestatus", i);
                String overrideAccount = iX.GetInput("itemoverrideaccount", i);
                String overrideAccountId = iX.GetInput("itemoverrideaccountid", i);
                String group = iX.GetInput("itemgroup", i);
                String groupId = iX.GetInput("itemgroupid", i);
                String behavior = iX.GetInput("item_behavior", i);
                // row starts as i, which is correct for mode 0. Mode 1 reassigns it either to the
                // appended item or to the matched existing item.
                int row = i;
                if(GetQbXmlMode() == 1) {
                    // Mode 1 requires a behavior on every line, so a blank value at any index
                    // stops the whole request.
                    if (StringUtil.IsEmpty(behavior)) throw new QbxmlException("The item_behavior must be specified for Update items.");
                    // When a group, group id or line id is supplied, SyncLineItems gets the line
                    // first. A true result means the line was handled against groupLines, and the
                    // rest of this pass, including the line id lookup, is skipped.
                    if(!(StringUtil.IsEmpty(group) && StringUtil.IsEmpty(groupId) && StringUtil.IsEmpty(lineId))) {
                        if(this.SyncLineItems(groupLines, 0, iX, i)) continue;
                    }
                    // The behavior is compared after ToUpper, so "add" and "Add" also match. For
                    // ADD, row is read before AddItem, so with 3 existing items row becomes 3, the
                    // index of the appended item, and the line id is set to "-1".
                    if(behavior.ToUpper().Equals("ADD")) {
                        lineId = "-1";
                        row = b.ItemCount();
                        b.AddItem();
                    } else if(!StringUtil.IsEmpty(lineId)) {
                        usedLineIds += lineId + ",";
                        int j;
                        for(j = 0; j < b.ItemCount(); j++) {
                            if(lineId.Equals(b.GetItemName(j)))
                            {
                                row = j;
                                break;
                            }
                        }
                        if(j == b.ItemCount()) throw new QbxmlException("The line item of lineid " + lineId + " can not be found.");
                    } else throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
                    // A deleted line takes no further inputs. Later lines still find their targets
                    // after the indices shift, because the lookup above is by id and not by
                    // position.
                    if(behavior.ToUpper().Equals("DELETE")){
                        b.RemoveItem(row);
                        continue;
                    }
                    // For UPDATE, only null inputs are filled from the existing item, so the
                    // group-or-item decision below sees the item's current group and name. An
                    // empty string that was supplied is kept as given.
                    if(behavior.ToUpper().Equals("UPDATE")){
                        if (group == null) group = b.GetItemFooter(row);
                        if (groupId == null) groupId = b.GetItemBadge(row);
                        if (itemName == null) itemName = b.GetItemOwner(row);
                        if (itemId == null) itemId = b.GetItemGroup(row);
                    }
                    // The line id is stored in the item's Name slot. The id lookups above and the
                    // itemlineid# output in WriteItemRows both read it from there, and appended
                    // items carry "-1".
                    b.SetItemName(row, lineId);
                } else if(GetQbXmlMode() == 0) b.AddItem();
                // A line counts as a group when group or groupId is non-empty, and otherwise as a
                // plain item. A group line only takes its group name and id, while cost, amount,
                // customer, class, tax and account fields are set only on plain items. Quantity
                // and unit of measure are set on both kinds.
                bool isGroup = false;
                if(!(StringUtil.IsEmpty(group) && StringUtil.IsEmpty(groupId)))
                    isGroup = true;
                else if(!(StringUtil.IsEmpty(itemName) && StringUtil.IsEmpty(itemId)))
                        isGroup = false;
                if(!StringUtil.IsEmpty(quantity)) b.SetItemTier(row, quantity);
                if(this.HasRequestValue(unitOfMeasure)) b.SetItemStatus(row, unitOfMeasure);
                if(isGroup) {
                    if(!StringUtil.IsEmpty(group)) b.SetItemFooter(row, group);
                    if(!StringUtil.IsEmpty(groupId)) b.SetItemBadge(row, groupId);
                } else {
                    if(!StringUtil.IsEmpty(itemName)) b.SetItemOwner(row, itemName);
                    if(!StringUtil.IsEmpty(itemId)) b.SetItemGroup(row, itemId);
                    if(this.HasRequestValue(description)) b.SetItemRegion(row, description);
                    if(!StringUtil.IsEmpty(cost)) b.SetItemColor(row, cost);
                    if(!StringUtil.IsEmpty(amount)) b.SetItemSize(row, amount);
                    if(this.HasRequestValue(customer)) b.SetItemStyle(row, customer);
                    if(this.HasRequestValue(customerId)) b.SetItemShape(row, customerId);
                    if(this.HasRequestValue(itemClass)) b.SetItemMark(row, itemClass);
                    if(this.HasRequestValue(classId)) b.SetItemLevel(row, classId);
                    if(this.HasRequestValue(taxCode)) b.SetItemWeight(row, taxCode);
                    if(this.HasRequestValue(taxCodeId)) b.SetItemWidth(row, taxCodeId);
                    // The billable-status text, one of the values listed in the input spec, is
                    // converted by BillableStatusConverter before it is stored; WriteItemRows
                    // converts it back with FormatBillableStatus.
                    if(!StringUtil.IsEmpty(billableStatus)) b.SetItemPriority(row, BillableStatusConverter.ParseBillableStatus(billableStatus));
                    if(this.HasRequestValue(overrideAccount)) b.SetItemKey(row, overrideAccount);
                    if(this.HasRequestValue(overrideAccountId)) b.SetItemIcon(row, overrideAccountId);
                }
                // For an update that gives no amount, the amount is recomputed from the stored
                // cost and quantity, including any values just set above. For example, cost "2.50"
                // and quantity "4" store FormatAmount(10.0). If ParseAmountOrNegative returns a
                // negative for either value, the existing amount is left as it is.
                if(GetQbXmlMode() == 1 && behavior.ToUpper().Equals("UPDATE") && StringUtil.IsEmpty(amount)) {
                    double unitCost = 0; double unitQuantity = 0;
                    unitCost = this.ParseAmountOrNegative(b.GetItemColor(row));
                    unitQuantity = this.ParseAmountOrNegative(b.GetItemTier(row));
                    if (unitCost >= 0 && unitQuantity >= 0) {
                        b.SetItemSize(row, this.FormatAmount(unitCost * unitQuantity));
                    }
                }
            }
            // Writes each group record back after the loop. A record whose group line id is "-1"
            // becomes a new appended item carrying the group XML as its alias. Any other id is
            // marked used and its XML is put on the item with that id; if no item matches, the
            // record is dropped.
            if(GetQbXmlMode() == 1) {
                for(int i = 0; i < groupLines.GetCount(); ++i) {
                    int itemCount = b.ItemCount(); LineItemRecord groupLine = (LineItemRecord)groupLines.GetAt(i);
                    String groupLineId = groupLine.GetGroupLineId();
                    if(groupLineId.Equals("-1")) { b.AddItem(); b.SetItemAlias(itemCount, groupLine.GetGroupXml());
                    } else {
                        usedLineIds += groupLineId + ",";
                        for(int j = 0; j < itemCount; j++) if(groupLineId.Equals(b.GetItemName(j))) { b.SetItemAlias(j, groupLine.GetGroupXml()); break; }
                    }
                }
                // The deleteabsentlines input is lower-cased and searched for
                // "creditcardcreditlineitems". If found, each id from the snapshot that is not in
                // usedLineIds is removed. For example, with existing lines A, B and C and a
                // request that updates only B, lines A and C are removed.
                if (GetQbXmlMode() == 1 && !StringUtil.IsEmpty(iX.GetInput("deleteabsentlines"))) {
                    String deleteAbsentLines = iX.GetInput("deleteabsentlines").ToLower();
                    if (deleteAbsentLines.Contains("creditcardcreditlineitems")) {
                        for(int i = 0; i < lineIds.Length; i++) {
                            String existingId = lineIds[i];
                            if (usedLineIds.IndexOf(existingId) == -1) { for(int j = 0; j < b.ItemCount(); j++) { if (existingId.Equals(b.GetItemName(j))) { b.RemoveItem(j); break; } } }
                        }
                    }
                }
                // When lines were processed but none remain, ClearItemLinesFlag=True is set
                // through Translate, so an empty item list is sent explicitly.
                if (lineCount > 0 && b.ItemCount() == 0) b.Translate("ClearItemLinesFlag=True");
            }
        }

        /// <summary>
        /// Sets IncludeRetElements on every call, then adds one name/value pair for each
        /// customfield_name input that is not blank. ApplyChange is called with GetTitleText before
        /// the pairs when any names were supplied, and again after them when at least one pair was
        /// added. AddCreditCardCreditCustomFields runs last in all cases.
        /// </summary>
        protected internal void ApplyCustomFields(IDocumentModel iX, EntryProxyAlt b) {
            int fieldCount = iX.GetInputCount("customfield_name");
            bool hasFields = false;
            b.Translate("IncludeRetElements=TxnID,EditSequence,DataExtRet");
            if (fieldCount > 0) b.ApplyChange(b.GetTitleText());
            for (int i = 0; i < fieldCount; i++) {
                String name = iX.GetInput("customfield_name", i);
                if (!StringUtil.IsEmpty(name)) {
                    String value = iX.GetInput("customfield_value", i);
                    // A missing value is sent as an empty string, so a named field with no value
                    // is still added as a pair.
                    value = value != null ? value : "";
                    b.SetPair(name, value);
                    hasFields = true;
                }
            }
            if (hasFields) b.ApplyChange(b.GetTitleText());
            this.AddCreditCardCreditCustomFields(iX, b);
        }

        /// <summary>
        /// Applies the indexed expense inputs the same way ApplyItemLines applies item inputs, but
        /// without group handling or amount recomputation. The line id is held in each entry's
        /// Detail slot, and EntryCount, AddEntry and RemoveEntry take the place of the item calls.
        /// </summary>
        private void ApplyExpenseLines(IDocumentModel iX, EntryProxyAlt b) {
            // Locate item line id's to Add lines
            String[] lineIds = null;
            int lineCount = 0;
            if (GetQbXmlMode() == 1) {
                lineIds = new String[b.EntryCount()];
                // Snapshot of the existing expense line ids, taken before any add or delete, for
                // the deleteabsentlines pass.
                for (int i = 0; i < b.EntryCount(); i++) lineIds[i] = b.GetEntryDetail(i);
                // In mode 1 one line is processed per expensebehavior value.
                lineCount = iX.GetInputCount("expensebehavior");
            } else if (GetQbXmlMode() == 0) {
                IPropertyMap properties = iX.GetPropertyMap();
                // In mode 0 lineCount is the largest index count among the "expense*" keys, worked
                // out the same way as for items.
                String[] names = properties.FindKeys("expense*");
                lineCount = 0;
                for (int i = 0; i < names.Length; i++) {
                    if (properties.GetIndexCount(names[i]) > lineCount) {
                        lineCount = properties.GetIndexCount(names[i]);
                    }
                }
                b.ClearEntries();
            }
            String usedLineIds = "";
            for (int i = 0; i < lineCount; i++) {
                String account = iX.GetInput("expenseaccount", i);
                String accountId = iX.GetInput("expenseaccountid", i);
                String memo = iX.GetInput("expensememo", i);
                String amount = iX.GetInput("expenseamount", i);
                String billableStatus = iX.GetInput("expensebillablestatus", i);
                String customer = iX.GetInput("expensecustomer", i);
                String customerId = iX.GetInput("expensecustomerid", i);
                String expenseClass = iX.GetInput("expenseclass", i);
                String classId = iX.GetInput("expenseclassid", i);
                String taxCode = iX.GetInput("expensetaxcode", i);
                String taxCodeId = iX.GetInput("expensetaxcodeid", i);
                String lineId = iX.GetInput("expenselineid", i);
                String behavior = iX.GetInput("expensebehavior", i);
                int row = i;
                if(GetQbXmlMode() == 1) {
                    if (StringUtil.IsEmpty(behavior)) throw new QbxmlException("The expensebehavior must be specified for Update items.");
                    // For ADD, row is taken before AddEntry so that it indexes the new entry, and
                    // the id becomes "-1".
                    if(behavior.ToUpper().Equals("ADD")) {
                        lineId = "-1";
                        row = b.EntryCount();
                        b.AddEntry();
                    } else if(!StringUtil.IsEmpty(lineId)) {
                        usedLineIds += lineId + ",";
                        int j;
                        for(j = 0; j < b.EntryCount(); j++) {
                            if(lineId.Equals(b.GetEntryDetail(j)))
                            {
                                row = j;
                                break;
                            }
                        }
                        if(j == b.EntryCount()) throw new QbxmlException("The expense item of lineid " + lineId + " can not be found.");
                    } else throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
                    // A deleted entry takes no more inputs. Later lines are still found by id even
                    // though the positions shift.
                    if(behavior.ToUpper().Equals("DELETE")){
                        b.RemoveEntry(row);
                        continue;
                    }                    
                    // The id goes back into the Detail slot, which is where the lookup above and
                    // the expenselineid# output read it from.
                    b.SetEntryDetail(row, lineId);
                } else if(GetQbXmlMode() == 0) b.AddEntry();
                // Each field is written only when it is supplied, so in mode 1 an update keeps the
                // entry's existing values for every field left out.
                if(!StringUtil.IsEmpty(account)) b.SetEntryValue(row, account);
                if(!StringUtil.IsEmpty(accountId)) b.SetEntryName(row, accountId);
                if(this.HasRequestValue(memo)) b.SetEntryHint(row, memo);
                if(!StringUtil.IsEmpty(amount)) b.SetEntryKind(row, amount);
                if(!StringUtil.IsEmpty(billableStatus)) b.SetEntryRank(row, BillableStatusConverter.ParseBillableStatus(billableStatus));
                if(this.HasRequestValue(customer)) b.SetEntryLabel(row, customer);
                if(this.HasRequestValue(customerId)) b.SetEntryCode(row, customerId);
                if(this.HasRequestValue(expenseClass)) b.SetEntryTag(row, expenseClass);
                if(this.HasRequestValue(classId)) b.SetEntryNote(row, classId);
                if(this.HasRequestValue(taxCode)) b.SetEntryTarget(row, taxCode);
                if(this.HasRequestValue(taxCodeId)) b.SetEntrySource(row, taxCodeId);
            }
            // This is the same absent-line removal as for items, triggered by
            // "creditcardcreditexpenseitems". A single deleteabsentlines value that contains both
            // tokens clears unmentioned lines from both lists.
            if (GetQbXmlMode() == 1 && !StringUtil.IsEmpty(iX.GetInput("deleteabsentlines"))) {
                String deleteAbsentLines = iX.GetInput("deleteabsentlines").ToLower();
                if (deleteAbsentLines.Contains("creditcardcreditexpenseitems")) {
                    for (int i = 0; i < lineIds.Length; i++) {
                        String existingId = lineIds[i];
                        if (usedLineIds.IndexOf(existingId) == -1) { for (int j = 0; j < b.EntryCount(); j++) if (existingId.Equals(b.GetEntryDetail(j))) { b.RemoveEntry(j); break; } }
                    }
                }
            }
            // The same explicit clear as for items: set when expense lines were processed and none
            // remain.
            if (GetQbXmlMode() == 1 && lineCount > 0 && b.EntryCount() == 0) b.Translate("ClearExpenseLinesFlag=True");
        }

        /// <summary>
        /// Passes an empty FieldSet. WriteHeaderFields treats a count of 0 as "write every field",
        /// so this response includes all header outputs.
        /// </summary>
        protected internal void WriteDefaultResponse(IDocumentModel iX, EntryProxyAlt b) {
            this.WriteAccountResponse(iX, b, new FieldSet<string>());
        }

        /// <summary>
        /// Uses an empty string as the rows@next value for every emitted row.
        /// </summary>
        protected internal void WriteAccountResponse(IDocumentModel iX, EntryProxyAlt b, FieldSet<string> fields) {
            WriteResponseBody(iX, b, "", fields);
        }

        /// <summary>
        /// Logs the response, then picks a layout from outputitem by exact, case-sensitive match.
        /// "lineitem" emits one row per item line, "expenseitem" emits one row per expense line,
        /// and any other value emits a single row with the header and all lines.
        /// </summary>
        protected internal void WriteResponseBody(IDocumentModel iX, EntryProxyAlt b, String nextRow, FieldSet<string> fields) {
            LogResponse(iX, b);
            String outputItem = iX.GetInput("outputitem");
            // In this layout only item rows are emitted. WriteItemRows repeats the header fields
            // on each row, and no expense outputs are written.
            if (!StringUtil.IsEmpty(outputItem) && outputItem.Equals("lineitem")) {
                this.WriteItemRows(iX, b, true, nextRow, fields);
            } else if (!StringUtil.IsEmpty(outputItem) && outputItem.Equals("expenseitem")) {
                WriteExpenseRows(iX, b, true, nextRow, fields);
            } else {
                // The header is written first, then both line lists are written into the same row
                // with rowPerLine false, so neither list emits anything itself. rows@next and
                // EmitRow below then produce the single row.
                this.WriteHeaderFields(iX, b, fields);
                WriteExpenseRows(iX, b, false, nextRow, fields);
                this.WriteItemRows(iX, b, false, nextRow, fields);
                iX.SetOutput("rows@next", nextRow);
                iX.EmitRow();
            }
        }

        /// <summary>
        /// Writes header outputs filtered by fields. An empty set allows every field; otherwise
        /// each block is gated by an element name such as TxnID, AccountRef or RefNumber. The id
        /// output comes from GetTitleText, while accountid comes from GetTitle, the slot
        /// ApplyAccountFields set.
        /// </summary>
        private void WriteHeaderFields(IDocumentModel iX, EntryProxyAlt b, FieldSet<string> fields) {
            int fieldCount = fields.GetCount();
            if (fieldCount == 0 || fields.Contains("TxnID")) {
                iX.SetOutput("id", b.GetTitleText());
            }
            if (fieldCount == 0 || fields.Contains("AccountRef")) {
                iX.SetOutput("accountid", b.GetTitle());
                iX.SetOutput("accountname", b.GetSubtitle());
            }
            if (fieldCount == 0 || fields.Contains("Memo")) {
                iX.SetOutput("memo", b.GetSubject());
            }
            if (fieldCount == 0 || fields.Contains("PayeeEntityRef")) {
                iX.SetOutput("payeename", b.GetHeader());
                iX.SetOutput("payeeid", b.GetCaption());
            }
            if (fieldCount == 0 || fields.Contains("RefNumber")) {
                iX.SetOutput("referencenumber", b.GetLabelText());
            }
            // The date is written only when a Note value exists, so an empty date never replaces
            // an earlier output.
            if (!StringUtil.IsEmpty(b.GetNote())) {
                if (fieldCount == 0 || fields.Contains("TxnDate")) {
                    iX.SetOutput("date", b.GetNote());
                }
            }
            // The amount is written on every call, even when the filter names other fields only.
            iX.SetOutput("amount", b.GetFooter());
            if (fieldCount == 0 || fields.Contains("ExchangeRate")) {
                iX.SetOutput("exchangerate", b.Translate("ExchangeRate"));
            }
            if (fieldCount == 0 || fields.Contains("IsTaxIncluded")) {
                iX.SetOutput("istaxincluded", b.Translate("IsTaxIncluded"));
            }
            // The timestamps are read through Translate and are written only when they are
            // non-empty and the filter allows them.
            if (!StringUtil.IsEmpty(b.Translate("TimeModified"))) {
                if (fieldCount == 0 || fields.Contains("TimeModified")) {
                    iX.SetOutput("timemodified", b.Translate("TimeModified"));
                }
            }
            if (!StringUtil.IsEmpty(b.Translate("TimeCreated"))) {
                if (fieldCount == 0 || fields.Contains("TimeCreated")) {
                    iX.SetOutput("timecreated", b.Translate("TimeCreated"));
                }
            }
            // The counts are those of the current item and expense lists, so after an update they
            // reflect the adds and deletes that were applied.
            int itemCount = b.ItemCount();
            if (fieldCount == 0 || fields.Contains("ItemLineRet")) {
                iX.SetOutput("itemcount", itemCount.ToString());
            }
            int expenseCount = b.EntryCount();
            if (fieldCount == 0 || fields.Contains("ExpenseLineRet")) {
                iX.SetOutput("expenseitemcount", expenseCount.ToString());
            }
            // Custom fields are parsed from the EntryProxyAlt's description text on every call,
            // without regard to the filter; LogResponse logs the same text.
            AddCustomFieldsFromXml(iX, b.GetDescriptionText());
        }

        /// <summary>
        /// Sets the expense-line outputs for each entry in turn. With rowPerLine each entry also
        /// repeats the header and emits its own row; without it nothing is emitted here, and the
        /// caller emits.
        /// </summary>
        private void WriteExpenseRows(IDocumentModel iX, EntryProxyAlt b, bool rowPerLine, String nextRow, FieldSet<string> fields) {
            for (int i = 0; i < b.EntryCount(); i++) {
                iX.SetOutput("expensememo#", b.GetEntryHint(i));
                iX.SetOutput("expenseaccount#", b.GetEntryValue(i));
                iX.SetOutput("expenseaccountid#", b.GetEntryName(i));
                iX.SetOutput("expenseamount#", b.GetEntryKind(i));
                iX.SetOutput("expensebillablestatus#", BillableStatusConverter.FormatBillableStatus(b.GetEntryRank(i)));
                iX.SetOutput("expensecustomer#", b.GetEntryLabel(i));
                iX.SetOutput("expensecustomerid#", b.GetEntryCode(i));
                iX.SetOutput("expenseclass#", b.GetEntryTag(i));
                iX.SetOutput("expenseclassid#", b.GetEntryNote(i));
                iX.SetOutput("expensetaxcode#", b.GetEntryTarget(i));
                iX.SetOutput("expensetaxcodeid#", b.GetEntrySource(i));
                iX.SetOutput("expenselineid#", b.GetEntryDetail(i));
                if (rowPerLine) {
                    this.WriteHeaderFields(iX, b, fields);
                    iX.SetOutput("rows@next", nextRow);
                    iX.EmitRow();
                }
            }
        }

        /// <summary>
        /// Sets the item-line outputs for each item. A plain item gets its own amount. A group item
        /// is expanded into its group total followed by each child line, and with rowPerLine every
        /// one of these emits a row that carries the header fields.
        /// </summary>
        private void WriteItemRows(IDocumentModel iX, EntryProxyAlt b, bool rowPerLine, String nextRow, FieldSet<string> fields) {
            for (int i = 0; i < b.ItemCount(); i++) {
                iX.SetOutput("itemname#", b.GetItemOwner(i));
                iX.SetOutput("itemid#", b.GetItemGroup(i));
                iX.SetOutput("itemlineid#", b.GetItemName(i));
                iX.SetOutput("itemgroup#", b.GetItemFooter(i));
                iX.SetOutput("itemgroupid#", b.GetItemBadge(i));
                iX.SetOutput("itemdescription#", b.GetItemRegion(i));
                iX.SetOutput("itemquantity#", b.GetItemTier(i));
                iX.SetOutput("itemtaxcode#", b.GetItemWeight(i));
                iX.SetOutput("itemtaxcodeid#", b.GetItemWidth(i));
                iX.SetOutput("itemunitofmeasure#", b.GetItemStatus(i));
                iX.SetOutput("itemoverrideaccount#", b.GetItemKey(i));
                iX.SetOutput("itemoverrideaccountid#", b.GetItemIcon(i));
                iX.SetOutput("itemcost#", b.GetItemColor(i));
                iX.SetOutput("itemcustomer#", b.GetItemStyle(i));
                iX.SetOutput("itemcustomerid#", b.GetItemShape(i));
                iX.SetOutput("itemclass#", b.GetItemMark(i));
                iX.SetOutput("itemclassid#", b.GetItemLevel(i));
                iX.SetOutput("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(b.GetItemPriority(i)));
                // A non-empty group name marks a group item. Its LineItemRecord is rebuilt the
                // same way ApplyItemLines builds one, with index 0, the footer text and the item's
                // alias, so the child lines can be read from it.
                String group = b.GetItemFooter(i);
                if (!StringUtil.IsEmpty(group)) {
                    LineItemRecord groupLine = new LineItemRecord();
                    groupLine.SetIndex(0);
                    groupLine.SetHeader(b.GetFooterText());
                    groupLine.SetSummary(b.GetItemAlias(i));
                    // The group total is written before the children. With rowPerLine the group
                    // therefore gets a row of its own, followed by one row per child.
                    iX.SetOutput("itemamount#", groupLine.GetTotalAmount());
                    if (rowPerLine) {
                        this.WriteHeaderFields(iX, b, fields);
                        iX.SetOutput("rows@next", nextRow);
                        iX.EmitRow();
                    }
                    // Each child sets the same item output names again, taking the group name and
                    // id from the record instead of from the item.
                    for (int j = 0; j < groupLine.GetLineCount(); j++) {
                        iX.SetOutput("itemamount#", groupLine.GetLineAmount(j));
                        iX.SetOutput("itemname#", groupLine.GetLineItemName(j));
                        iX.SetOutput("itemid#", groupLine.GetLineItemId(j));
                        iX.SetOutput("itemlineid#", groupLine.GetLineId(j));
                        iX.SetOutput("itemgroup#", groupLine.GetGroupName());
                        iX.SetOutput("itemgroupid#", groupLine.GetGroupId());
                        iX.SetOutput("itemdescription#", groupLine.GetLineDescription(j));
                        iX.SetOutput("itemquantity#", groupLine.GetLineQuantity(j));
                        iX.SetOutput("itemtaxcode#", groupLine.GetItemGroup(j));
                        iX.SetOutput("itemtaxcodeid#", groupLine.GetLineTaxCodeId(j));
                        iX.SetOutput("itemunitofmeasure#", groupLine.GetLineUnitOfMeasure(j));
                        iX.SetOutput("itemoverrideaccount#", groupLine.GetItemColor(j));
                        iX.SetOutput("itemoverrideaccountid#", groupLine.GetLineOverrideAccountId(j));
                        iX.SetOutput("itemcost#", groupLine.GetItemCaption(j));
                        iX.SetOutput("itemcustomer#", groupLine.GetItemFormat(j));
                        iX.SetOutput("itemcustomerid#", groupLine.GetItemTag(j));
                        iX.SetOutput("itemclass#", groupLine.GetLineClass(j));
                        iX.SetOutput("itemclassid#", groupLine.GetLineClassId(j));
                        iX.SetOutput("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(groupLine.GetItemSize(j)));
                        if (rowPerLine) {
                            this.WriteHeaderFields(iX, b, fields);
                            iX.SetOutput("rows@next", nextRow);
                            iX.EmitRow();
                        }
                    }
                } else {
                    // Plain items report the amount stored in Size, which ApplyItemLines set from
                    // itemamount or recomputed as cost times quantity.
                    iX.SetOutput("itemamount#", b.GetItemSize(i));
                    if (rowPerLine) {
                        this.WriteHeaderFields(iX, b, fields);
                        iX.SetOutput("rows@next", nextRow);
                        iX.EmitRow();
                    }
                }
            }
        }
   
        /// <summary>
        /// Logs only when a logfile input is given. The message comes from GetQbXmlMode(): 1 logs
        /// "Update request" and 0 logs "Add request", each followed by the detail text, and any
        /// other value logs only the type name.
        /// </summary>
        protected internal void LogRequest(IDocumentModel iX, EntryProxyAlt b) {
            String logFile = iX.GetInput("logfile");
            if (!StringUtil.IsEmpty(logFile)) {
                String message;
                if (GetQbXmlMode() == 1) message = "Update request:\r\n" + b.GetDetailText() + "\r\n";
                else if (GetQbXmlMode() == 0) message = "Add request\r\n" + b.GetDetailText() + "\r\n";
                else message = StringUtil.GetTypeName(this) + " request sent\r\n";
                Logger.ForFile(logFile).Write(3, "\r\n" + message);
            }
        }

        /// <summary>
        /// Appends the description text to the same logfile when one is given. WriteResponseBody
        /// calls this before it writes any output.
        /// </summary>
        protected internal void LogResponse(IDocumentModel iX, EntryProxyAlt b) {
            String logFile = iX.GetInput("logfile");
            if (!StringUtil.IsEmpty(logFile)) {
                Logger.ForFile(logFile).Write(3, "\r\nResponse:\r\n" + b.GetDescriptionText());
            }
        }

        /// <summary>
        /// Item output spec. The names match the outputs written by WriteItemRows, plus itemcount,
        /// which WriteHeaderFields writes.
        /// </summary>
        public static readonly String ItemOutputFields = ("<output name=itemcount                      desc='The count of line items.'/>" + 
                "<output name=itemname#                      desc='The item name.'/>" + 
                "<output name=itemid#                        desc='The item id.'/>" + 
                "<output name=itemgroup#                     desc='Item group name. Reference to a group of line items this item is part of.'/>" + 
                "<output name=itemgroupid#                   desc='Item group name. Reference to a group of line items this item is part of.'/>" + 
                "<output name=itemdescription#               desc='A description of the item.'/>" + 
                "<output name=itemquantity#                  desc='The quantity of items or item group.'/>" + 
                "<output name=itemtaxcode#                   desc='Sales tax information for this item.'/>" + 
                "<output name=itemtaxcodeid#                 desc='Sales tax information for this item.'/>" + 
                "<output name=itemamount#                    desc='Total amount for this item.'/>" + 
                "<output name=itemunitofmeasure#             desc='Unit of measure describing the Quantity.'/>" + 
                "<output name=itemoverrideaccount#           " +
                    "desc='An account which will override the default account for the line item.' />" +
                "<output name=itemoverrideaccountid#         " + 
                    "desc='An account which will override the default account for the line item.' />" +
                "<output name=itemcost#                      desc='Unit cost for item.'/>" + 
                "<output name=itemcustomer#                  desc='The name of the customer who ordered the item.'/>" + 
                "<output name=itemcustomerid#                desc='The unique id of the customer who ordered the item..'/>" + 
                "<output name=itemclass#                     desc='The class name of the item.'/>" + 
                "<output name=itemclassid#                   desc='The class name of the item.'/>" + 
                "<output name=itemlineid#                    desc='The line id of the item. This lineId can be used to update this item.'/>" + 
                "<output name=itembillablestatus#            desc='Billing status of this item.'/>");

        /// <summary>
        /// Expense output spec, matching WriteExpenseRows plus expenseitemcount from
        /// WriteHeaderFields.
        /// </summary>
        public static readonly String ExpenseOutputFields = ("<output name=expenseitemcount     	         desc='The count of expense lines.'/>" + 
                "<output name=expensememo#                   desc='A memo for this expense line.'/> " + 
                "<output name=expenseaccount#                desc='The account that this expense is being charged to.'/> " + 
                "<output name=expenseaccountid#              desc='The account that this expense is being charged to.'/> " + 
                "<output name=expenseamount#                 desc='The total amount of this expense line.'/> " + 
                "<output name=expensebillablestatus#         desc='The billing status of this expense line.'/> " + 
                "<output name=expensecustomer#               desc='The customer associated with this expense line.'/> " + 
                "<output name=expensecustomerid#             desc='The unique id of the customer associated with this expense line.'/> " + 
                "<output name=expenseclass#                  desc='The class name of this expense.'/> " + 
                "<output name=expenseclassid#                desc='The class name of this expense.'/> " + 
                "<output name=expensetaxcode#                desc='Sales tax information for this item.'/> " + 
                "<output name=expensetaxcodeid#              desc='Sales tax information for this item.'/> " + 
                "<output name=expenselineid#                 desc='The line id of this item. The lineId can be used to update this item.'/> " + 
                "");

        /// <summary>
        /// The full output spec reads ExpenseOutputFields and ItemOutputFields. C# runs static
        /// field initializers in textual order, so this field must stay declared after both; moved
        /// above them, it would concatenate two nulls as empty strings and lose every line field.
        /// </summary>
        public static readonly String HeaderOutputFields = ("<output name=id           " + 
                "	            desc='The refId of the record.'/>" + 
                "<output name=accountid                   desc='The account id, reference to the bank or credit card company.'/>" + 
                "<output name=accountname                 desc='The account name, reference to the bank or credit card company.'/>" + 
                "<output name=memo                        desc='Memo to appear on internal reports only.'/>" + 
                "<output name=payeeid                     desc='The payee id, reference to entity from whom merchandise was purchased.'/>" + 
                "<output name=payeename                   desc='The payee name, reference to entity from whom merchandise was purchased.'/>" + 
                "<output name=referencenumber             desc='Reference number for the transaction.'/>" + 
                "<output name=date                        desc='Date of transaction.'/>" + 
                "<output name=amount                      desc='The amount of transaction.'/>" + 
                "<output name=istaxincluded               " + 
                "desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" + 
                "<output name=exchangerate                desc='Exchange Rate is the market price for which this currency can be exchanged for the currency used by the QuickBooks company file as the &apos;home&apos; currency.'/>" + 
                "<output name=timemodified                desc='When the transaction was modified.'/>" + 
                    "<output name=timecreated                 desc='When the transaction was created.'/>" + QbRequestWriter.CustomFieldOutputSpec + TransactionXmlBuilder.ExpenseOutputFields + TransactionXmlBuilder.ItemOutputFields);

    }
}
