/*
 * Turns flat request parameters into the header, item lines and expense lines of a
 * VendorCreditRequest, and later copies the values read back from it into output parameters.
 * GetQbXmlMode() picks the path. LogRequest labels mode 0 an Add request and mode 1 an Update
 * request, and only mode 1 matches request rows to existing lines by line id and takes ADD, DELETE
 * or UPDATE behaviors. SetHeaderFields drives input and calls SetItemLines and then
 * SetExpenseLines before checking that some line is left, while SetCustomFields sends the
 * name/value pairs. WriteOutputsByType drives output, either one row per item, expense or linked
 * transaction, or a single row holding every section. The spec strings list the accepted inputs
 * and the produced outputs, with '#' marking names that repeat once per line.
 */
namespace QuickBooksRequests
{
    using System;

    /// <summary>
    /// Declares no fields, so all state lives in the IDocumentModel and the VendorCreditRequest
    /// passed into each method. GetQbXmlMode, HasRequestValue, SyncLineItems, the date and amount
    /// helpers and the custom-field helpers are not declared here and come from QbRequestWriter.
    /// </summary>
    internal class VendorCreditRequestBuilder: QbRequestWriter
    {
// table parameters
    protected internal virtual string GetHeaderInputSpec()
    {   TextBuilder builder = new TextBuilder();
        // Each PL call adds one input element to the builder. The date input gets req=true only
        // when GetQbXmlMode() is 0, so only the add path declares the date as required.
        builder.PL("<input name=vendorname             desc='Reference to the vendor for this transaction.'/>");
        builder.PL("<input name=vendorid               desc='Reference to the vendor for this transaction.'/>");
        builder.PL("<input name=date                   desc='Date of transaction.'  "+(GetQbXmlMode()==0?"req=true":"")+"/>");
        builder.PL("<input name=referencenumber        desc='Reference number for the transaction.'/>");
        builder.PL("<input name=accountspayable        desc='Reference to the Accounts Payable account.'/>");
        builder.PL("<input name=accountspayableid      desc='Reference to the Accounts Payable account.'/>");
        builder.PL("<input name=includelinkedtxns      desc='Indicates whether to include linked transactions in the response.' />");
        builder.PL("<input name=memo                   desc='Memo of transaction.'/>");
        builder.PL("<input name=istaxincluded          desc='Determines if tax is included in the transaction amount.'/>");
        builder.PL("<input name=taxcode                desc='The type of sales tax that will be charged for this Vendor Credit.'/>");
        builder.PL("<input name=taxcodeid              desc='The type of sales tax that will be charged for this Vendor Credit.'/>");
        builder.PL("<input name=exchangerate           desc='Indicates the exchange rate for the transaction.'/>");
        builder.PL("<input name=memo                   desc='Memo of transaction.'/>");
        string result = builder.ToString();
        return result;
    }



// item parameters
    protected internal virtual string GetItemInputSpec()
    {
        // The itemlineid and item_behavior inputs are appended only in mode 1, the only mode in
        // which SetItemLines matches rows by line id and demands a behavior. The '#'-suffixed
        // names match the names that SetItemLines passes, without '#' and with a row index, to Ym.
        string spec="<input name=itemname#     \t\t\t\t      desc='The name of the kind of item.' />"+
        "<input name=itemid#     \t\t\t\t              desc='The id of the kind of item.' />"+
        "<input name=itemgroup#     \t\t\t\t          desc='The name of the group of line items.' />"+
        "<input name=itemgroupid#     \t\t\t\t        desc='The id of the group of line items.' />"+
        "<input name=itemdescription#     \t\t\t\t    desc='A description of the item.' />"+
        "<input name=itemquantity#     \t\t\t\t        desc='The quantity of items or item group.' />"+
        "<input name=itemtaxcode#     \t\t\t\t        desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />"+
        "<input name=itemtaxcodeid#      \t\t\t\t      desc='Sales tax information for this item. This requires QBXML Version 6.0 or higher.' />"+
        "<input name=itemamount#     \t\t\t\t          desc='The total amount of this item.' />"+
        "<input name=itemunitofmeasure#     \t\t\t\t  desc='Unit of measure describing the Quantity. This requires QBXML Version 7.0 or higher.' />"+
        "<input name=itemoverrideaccount#     \t\t\t\tdesc='An account which will override the default account for the line item.' />"+
        "<input name=itemcost#     \t\t\t\t            desc='Unit cost for an item.' />"+
        "<input name=itemcustomer#     \t\t\t\t        desc='The name of the customer who ordered the item. ' />"+
        "<input name=itemcustomerid#     \t\t\t\t      desc='The id of the customer who ordered the item. ' />"+
        "<input name=itemclass#     \t\t\t\t          desc='The class of item.' />"+
        "<input name=itemclassid#     \t\t\t\t        desc='The class of item.' />"+
        (GetQbXmlMode()==1?"<input name=itemlineid#     "+"desc='The line id of the item. This lineId used to update this item.' />":"")+
        (GetQbXmlMode()==1?"<input name=item_behavior#   "+"desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":"")+
        "<input name=itembillablestatus#     \t\t\t\t  desc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";
        return spec;
    }

// expense parameters
    protected internal virtual string GetExpenseInputSpec()
    {

    // Here expensebehavior is added only in mode 1. Expenselineid is always listed, but
    // SetExpenseLines reads it in both modes and uses it only in mode 1.
    string spec="<input name=expenseaccount#               desc='The account that this expense is being charged to.'/>"+
        "<input name=expenseaccountid#                  desc='The account that this expense is being charged to.'/>"+
        "<input name=expensememo#                       desc='A memo for this expense line.'/>"+
        "<input name=expenseamount#     \t              desc='The total amount of this expense line.' />"+
        "<input name=expensebillablestatus#     \t\t\t\tdesc='The billing status of this expense line. ' "+" values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />"+
        "<input name=expensecustomer#     \t\t\t\t      desc='The customer associated with this expense line.' />"+
        "<input name=expensecustomerid#     \t\t\t\t    desc='The customer associated with this expense line.' />"+
        "<input name=expenseclass#     \t\t\t\t          desc='The class name of this expense. ' />"+
        "<input name=expenseclassid#     \t\t\t\t        desc='The class id of this expense. ' />"+
        "<input name=expensetaxcode#     \t\t\t\t        desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />"+
        "<input name=expensetaxcodeid#      \t\t\t\t    desc='Sales tax information for this item. Needs QuickBooks 2007 or higher.' />"+
        (GetQbXmlMode()==1?"<input name=expensebehavior#"+"  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>":"")+
        "<input name=expenselineid#                     desc='The line id of this item. The lineId can be used to update this item.'/> ";
        return spec;
    }
// update the request xml with input
    protected internal void SetHeaderFields(IDocumentModel request, VendorCreditRequest credit)
    {
// vendor
        string referenceNumber = request.Yh("referencenumber");
        // Each header value is copied only when HasRequestValue accepts it, so an omitted
        // parameter leaves the credit's current value in place rather than clearing it.
        if(this.HasRequestValue(referenceNumber))
        {  credit.SetEntryListText05(referenceNumber);
        }

        string vendorName = request.Yh("vendorname");
        if(this.HasRequestValue(vendorName))
        {  credit.SetEntryListText08(vendorName);
        }

        string vendorId = request.Yh("vendorid");
        if(this.HasRequestValue(vendorId))
        {  credit.SetEntryListText07(vendorId);
        }

        string date = request.Yh("date");
        // The date goes through FormatIsoDate before it is stored, so callers may pass any form
        // that helper accepts.
        if(this.HasRequestValue(date))
        {  credit.SetEntryListText06(FormatIsoDate(date));
        }

         string accountsPayable =request.Yh("accountspayable");
        if(this.HasRequestValue(accountsPayable))
        {  credit.SetEntryText02(accountsPayable);
        }

        string accountsPayableId =request.Yh("accountspayableid");
        if(this.HasRequestValue(accountsPayableId))
        {  credit.SetEntryText01(accountsPayableId);
        }

        string memo=request.Yh("memo");
        if(this.HasRequestValue(memo))
        {  credit.SetEntryListText01(memo);
        }

        string flagValue =request.Yh("");
        if(this.HasRequestValue(flagValue))
        {  credit.SetEntryListFlag(BoolParser.I(flagValue));
        }

        string isTaxIncluded =request.Yh("istaxincluded");
        // Tax and exchange-rate settings reach nP as "Name=value" strings, e.g.
        // "ExchangeRate=1.25". WriteHeaderOutputs later passes the bare names IsTaxIncluded,
        // SalesTaxCodeName, SalesTaxCodeId and ExchangeRate to nP when writing them out.
        if(this.HasRequestValue(isTaxIncluded))
        {  credit.nP("IsTaxIncluded="+isTaxIncluded);
        }

        string taxCode =request.Yh("taxcode");
        if(this.HasRequestValue(taxCode))
        {  credit.nP("SalesTaxCodeName="+taxCode);
        }

        string taxCodeId =request.Yh("taxcodeid");
        if(this.HasRequestValue(taxCodeId))
        {  credit.nP("SalesTaxCodeId="+taxCodeId);
        }

        string exchangeRate =request.Yh("exchangerate");
        if(this.HasRequestValue(exchangeRate))
        {  credit.nP("ExchangeRate="+exchangeRate);
        }

// add the line items
         this.SetItemLines(request, credit);
         // Items are handled before expenses, and the empty-transaction check waits until both
         // have run, because in mode 1 either method can remove lines. The exception is thrown
         // only in mode 1 and only when x() and R() both return 0 after both passes.
         this.SetExpenseLines(request, credit);
         // cannot be empty line items
         if(GetQbXmlMode()==1 && credit.x()==0 && credit.R()==0)
         {  throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
         }
    }

    /// <summary>
    /// In mode 1 this snapshots the existing line ids and group records, then resolves each request
    /// row to a target index, either a new line for ADD or the line whose id matches. It deletes
    /// that line or writes the row's fields, writes the group records back, can drop lines the
    /// request never named, and flags a clear when rows were given but none remain. In mode 0 it
    /// clears the entries and adds one per row. In any other mode lineCount stays 0 and nothing is
    /// written.
    /// </summary>
    private void SetItemLines(IDocumentModel request, VendorCreditRequest credit)
    {
       // existingLineIds stays null outside mode 1. It is read only inside the mode 1 block after
       // the loop.
       string[] existingLineIds=null;
       LineItemList groupLines=new LineItemList();
       int lineCount=0;

       if(GetQbXmlMode()==1)
       {
         // The ids are captured before any row is applied, so deleteabsentlines compares against
         // the lines as they stood. Ids written later, such as "-1" on ADD rows, are not included.
         existingLineIds=new string[credit.R()];
         for(int j=0; j<credit.R(); j++)
         {
           existingLineIds[j]= credit.fi(j);
           // Every existing entry for which wG(fz(j)) is false yields a LineItemRecord built from
           // S(0), wh(AD()) and wV(GetExtEntryWrap(j)). These records are handed to SyncLineItems
           // row by row and written back after the loop.
           if(!StringUtil.wG(credit.fz(j)))
           {
             LineItemRecord group=new LineItemRecord();
             group.S(0);
             group.wh(credit.AD());
             group.wV(credit.GetExtEntryWrap(j));
             groupLines.Add(group);
           }
         }

         // In mode 1 the row count comes from Yd on item_behavior, the parameter that every update
         // row must carry or the loop throws.
         lineCount= request.Yd("item_behavior");
       }
       else if(GetQbXmlMode()==0)
       { IPropertyMap properties=request.Pg();
         // In mode 0 lineCount becomes the largest Pk value over the property names matching
         // item*. For example, Pk results of 2, 5 and 3 give five rows, j = 0 to 4.
         string[] names=properties.Pg("item*");
         lineCount=0;
         for(int j=0; j<names.Length; j++)
         {
             if(properties.Pk(names[j])>lineCount)
             { lineCount=properties.Pk(names[j]);
             }
         }
         // Clearing first lets index stay equal to j, since each row then makes exactly one N()
         // call.
         credit.ClearExtEntries();
       }

       // loop through the request to update
       string processedIds="";
       // processedIds gathers each matched or group line id followed by a comma, e.g.
       // "12-A,14-B,". The deleteabsentlines pass later searches it with IndexOf.
       for(int j=0; j<lineCount; j++)
       {
         string lineId= request.Ym("itemlineid",j);
         string itemName= request.Ym("itemname",j);
         string itemId= request.Ym("itemid",j);
         string description= request.Ym("itemdescription",j);
         string quantity= request.Ym("itemquantity",j);
         string unitOfMeasure= request.Ym("itemunitofmeasure",j);
         string cost= request.Ym("itemcost",j);
         string amount= request.Ym("itemamount",j);
         string customer= request.Ym("itemcustomer",j);
         string customerId= request.Ym("itemcustomerid",j);
         string itemClass= request.Ym("itemclass",j);
         string itemClassId= request.Ym("itemclassid",j);
         string taxCode= request.Ym("itemtaxcode",j);
         string taxCodeId= request.Ym("itemtaxcodeid",j);
         string billableStatus= request.Ym("itembillablestatus",j);
         string overrideAccount= request.Ym("itemoverrideaccount",j);
         string overrideAccountId= request.Ym("itemoverrideaccountid",j);

         string groupName= request.Ym("itemgroup",j);
         string groupId= request.Ym("itemgroupid",j);
         string behavior= request.Ym("item_behavior",j);
         // index starts as the row number, which is the mode 0 position; mode 1 replaces it with
         // the appended or matched position.
         int index=j;

        if(GetQbXmlMode()==1)
        {
          // In mode 1 a row whose behavior fails the wG check stops the whole request instead of
          // being skipped.
          if(StringUtil.wG(behavior))
          {
            throw new QbxmlException("The item_behavior must be specified for Update items.");
          }

          // Unless wG holds for all three of groupName, groupId and lineId, SyncLineItems may
          // consume the row against groupLines. A true result skips the rest of the row, including
          // the processedIds entry made below.
          if(!(StringUtil.wG(groupName) && StringUtil.wG(groupId) && StringUtil.wG(lineId)))
          {   if(this.SyncLineItems(groupLines, 0, request, j)==true)
              {  continue;
              }
          }

          // ADD ignores any supplied line id and marks the line "-1". Its index is R() read before
          // N(), so with three existing lines the row's fields are written at index 3.
          if(behavior.ToUpper().Equals("ADD"))
          { lineId="-1";
            index= credit.R();
            credit.N();
          }
          else if(!StringUtil.wG(lineId))
          {  processedIds=processedIds+lineId+",";
             // find the line id
             int position=0;
             // This is a linear scan of fi for the requested id. Ending at R() means no match, and
             // an unknown id aborts the request rather than being skipped.
             while(position < credit.R() && !lineId.Equals(credit.fi(position)))
             {  position++;
             }

             if(position==credit.R())
             {
                 throw new QbxmlException("The line item of lineid "+lineId+" can not be found.");
             }
             index=position;
          }
          else
          {  throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
          }

          // DELETE removes the entry and skips every field write. Its id was already added to
          // processedIds, so the deleteabsentlines pass does not look for it again.
          if( behavior.ToUpper().Equals("DELETE"))
          { credit.RemoveExtEntryAt(index);
            continue;
          }
          else if(behavior.ToUpper().Equals("UPDATE"))
          { // not specified.. get values
             // Only null references are filled from the stored line, so the group-or-item choice
             // below follows the existing line when the request omits them. A non-null empty value
             // is kept as given.
             if(groupName==null) {  groupName= credit.kJ(index);}
             if(groupId==null) {  groupId= credit.fz(index);}
             if(itemName==null) {  itemName= credit.GetExtEntryValue(index);}
             if(itemId==null) {  itemId= credit.GetExtEntryKind(index);}
          }

          // This stores "-1" for ADD rows and the matched id otherwise. That includes a behavior
          // other than ADD, DELETE or UPDATE, which still writes its fields.
          credit.SetExtEntryName(index, lineId);
       }
       else if (GetQbXmlMode()==0)
       {
          credit.N(); // add a new line item
       }

       // A row counts as a group when wG fails for groupName or groupId. A group row takes only
       // quantity, unit of measure and the group references, and skips the item, cost, amount,
       // customer, class, tax, billing and account fields.
       bool isGroup=false;
       if(!(StringUtil.wG(groupName) && StringUtil.wG(groupId)))
       {isGroup=true;}

       if(!StringUtil.wG(quantity))
       {
          // Quantity and unit of measure are written for group and plain rows alike, before the
          // branch.
          credit.SetExtEntryLabel(index, quantity);
       }

       if(this.HasRequestValue(unitOfMeasure))
       {
          credit.SetExtEntryTitle(index, unitOfMeasure);
       }

       if(isGroup)
       {
          if(!StringUtil.wG(groupName))
          {  credit.SetExtEntryUrl(index, groupName);
          }

          if(!StringUtil.wG(groupId))
          {  credit.SetExtEntryPath(index, groupId);
          }
       }
       else
       {
           if(!StringUtil.wG(itemName))
           {  credit.SetExtEntryValue(index, itemName);
           }

           if(!StringUtil.wG(itemId))
           {  credit.SetExtEntryKind(index, itemId);
           }

           if(this.HasRequestValue(description))
           {  credit.SetExtEntryNumber(index,description);
           }

           if(!StringUtil.wG(cost))
           {  credit.SetExtEntryNote(index, cost);
           }

           if(!StringUtil.wG(amount))
           {  credit.SetExtEntryTag(index, amount);
           }

           if(this.HasRequestValue(customer))
           {  credit.SetExtEntryAlias(index, customer);
           }

           if(this.HasRequestValue(customerId))
           {  credit.SetExtEntryDetail(index, customerId);
           }

           if(this.HasRequestValue(itemClass))
           { credit.SetExtEntryExtra(index, itemClass);
           }

           if(this.HasRequestValue(itemClassId))
           {  credit.SetExtEntryAux(index, itemClassId);
           }

           if(this.HasRequestValue(taxCode))
           {  credit.SetExtEntryMeta(index, taxCode);
           }

           if(this.HasRequestValue(taxCodeId))
           {  credit.SetExtEntryInfo(index, taxCodeId);
           }

           if(!StringUtil.wG(billableStatus))
           {  credit.SetExtEntryRank(index,BillableStatusConverter.ParseBillableStatus(billableStatus));
           }

           if(this.HasRequestValue(overrideAccount))
           { credit.SetExtEntryHint(index, overrideAccount);
           }

           if(this.HasRequestValue(overrideAccountId))
           {  credit.SetExtEntryRef(index, overrideAccountId);
           }
        }

        // For an UPDATE row with no amount, the amount is rebuilt from the stored cost and
        // quantity, which includes any values this row just wrote. Both pass through
        // ParseAmountOrNegative, and the product is written only when both are at least 0; cost
        // "2.50" and quantity "4" give 10.0, formatted by FormatAmount.
        if(GetQbXmlMode()==1 && behavior.ToUpper().Equals("UPDATE") && StringUtil.wG(amount))
        { // compute the amount
           double unitCost =0.0;
           double count=0.0;
           unitCost=ParseAmountOrNegative(credit.GetExtEntryNote(index));
           count=ParseAmountOrNegative(credit.GetExtEntryLabel(index));
           if(unitCost >= 0 && count >=0)
           { credit.SetExtEntryTag(index, FormatAmount(unitCost*count));
           }
        }
       }// end for loop request lines

       // Each saved group record is written back with SetExtEntryWrap and Q(). When F() is "-1",
       // N() adds an entry and the record goes to lineTotal, the R() value read before N(). Any
       // other id is added to processedIds and written onto the entry whose fi matches it, or
       // dropped if none matches.
       if(GetQbXmlMode()==1)
       {// remove absent lines
         for(int j=0; j<groupLines.U(); j++)
         {
           int lineTotal= credit.R();
           LineItemRecord group=(LineItemRecord)groupLines.t(j);
           string groupLineId=group.F();
            if(groupLineId.Equals("-1"))
            {
              credit.N();
              credit.SetExtEntryWrap(lineTotal, group.Q());
            }
            else
            {
               processedIds=processedIds+groupLineId+",";
               for(int i=0; i< lineTotal; i++)
               {
                  if(groupLineId.Equals(credit.fi(i)))
                  {
                   credit.SetExtEntryWrap(i, group.Q());
                   break;
                  }
               }
            }
         }

         if(GetQbXmlMode()==1)
         { if(StringUtil.wG(request.Yh("deleteabsentlines"))==false)
           {   string deleteAbsent =request.Yh("deleteabsentlines").ToLower();
               if(deleteAbsent.Contains("vendorcreditlineitems"))
               {
                   for(int j=0; j< existingLineIds.Length; j++)
                   {    string existingId =existingLineIds[j];
                        if(processedIds.IndexOf(existingId)==-1)
                        {
                            for(int i=0;i< credit.R(); i++)
                            {
                                if(existingId.Equals(credit.fi(i)))
                                {   credit.RemoveExtEntryAt(i);
                                    break;
                                }
                            }
                        }
                   }
               }
           }

           // If the request had rows but R() now returns 0, the string ClearItemLinesFlag=True is
           // passed to nP.
           if(lineCount > 0 && credit.R() ==0)
           {
                credit.nP("ClearItemLinesFlag=True");
           }
        }
       }
    }



   // change expense params into the TxnModify Request
    private void SetExpenseLines(IDocumentModel request, VendorCreditRequest credit)
    {
       // existingLineIds is filled only in mode 1 and read only in the mode 1 deletion pass.
       string[] existingLineIds=null;
       int lineCount=0;

       if(GetQbXmlMode()==1)
       { existingLineIds=new string[credit.x()];
         for(int j=0; j<credit.x(); j++)
         {
            existingLineIds[j]= credit.ff(j);
         }

         // In mode 1 the row count comes from Yd on expensebehavior, which every update row must
         // carry.
         lineCount= request.Yd("expensebehavior");
       }
       else if(GetQbXmlMode()==0)
       { IPropertyMap properties=request.Pg();
         // In mode 0 the row count is the largest Pk value over the names matching expense*. For
         // example, values 1 and 4 give rows 0 to 3.
         string[] names=properties.Pg("expense*");
         lineCount=0;
         for(int j=0; j<names.Length; j++)
         {
             if(properties.Pk(names[j])>lineCount)
             { lineCount=properties.Pk(names[j]);
             }
         }
         // ClearEntries keeps index equal to j, with one AddEntry per row.
         credit.ClearEntries();
       }

       // loop through the request to update
       string processedIds="";
       for(int j=0; j<lineCount; j++)
       {
         string account=request.Ym("expenseaccount",j);
         string accountId=request.Ym("expenseaccountid",j);
         string memo=request.Ym("expensememo",j);
         string amount=request.Ym("expenseamount",j);
         string billableStatus=request.Ym("expensebillablestatus",j);
         string customer=request.Ym("expensecustomer",j);
         string customerId=request.Ym("expensecustomerid",j);
         string expenseClass=request.Ym("expenseclass",j);
         string expenseClassId=request.Ym("expenseclassid",j);
         string taxCode=request.Ym("expensetaxcode",j);
         string taxCodeId =request.Ym("expensetaxcodeid",j);
         string lineId=request.Ym("expenselineid",j);
         string behavior=request.Ym("expensebehavior",j);
         int index=j;

        if(GetQbXmlMode()==1)
        {
          if(StringUtil.wG(behavior))
          {
            throw new QbxmlException("The expensebehavior must be specified for Update items.");
          }

          // ADD marks the line "-1" and targets x() read before AddEntry. With two existing
          // expense lines the new row is written at index 2.
          if( behavior.ToUpper().Equals("ADD"))
          { lineId="-1";
            index= credit.x();
            credit.AddEntry();
          }
          else if(!StringUtil.wG(lineId))
          {  processedIds=processedIds+lineId+",";
             // find the line id
             int position=0;
             // This scans ff for the requested id, and no match aborts the whole request.
             while(position < credit.x() && !lineId.Equals(credit.ff(position)))
             {  position++;
             }

             if(position==credit.x())
             {
                 throw new QbxmlException("The expense item of lineid "+lineId+" can not be found.");
             }
             index=position;
          }
          else
          {  throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
          }

          if( behavior.ToUpper().Equals("DELETE"))
          {  credit.RemoveEntryAt(index);
             continue;
          }

          // SetEntryAlias stores the line id, "-1" for ADD rows, before the fields are written.
          credit.SetEntryAlias(index,lineId);
       }
       else if( GetQbXmlMode()==0)
       {
          credit.AddEntry(); // add to the request
       }

        // These field writes run in both modes. Account, account id, amount and billable status
        // are guarded by wG, and the rest by HasRequestValue.
        if(StringUtil.wG(account)==false)
        {
          credit.SetEntryValue(index, account);
        }

        if(StringUtil.wG(accountId)==false)
        { credit.SetEntryName(index,accountId);
        }

        if(this.HasRequestValue(memo))
        {  credit.SetEntryDetail(index,memo);
        }

        if(StringUtil.wG(amount)==false)
        {  credit.SetEntryKind(index, amount);
        }

        if(StringUtil.wG(billableStatus)==false)
        {
          credit.SetEntryNumber(index, BillableStatusConverter.ParseBillableStatus(billableStatus));
        }

        if(this.HasRequestValue(customer))
        { credit.SetEntryTag(index, customer);
        }

        if(this.HasRequestValue(customerId))
        {  credit.SetEntryNote(index, customerId);
        }

        if(this.HasRequestValue(expenseClass))
        {  credit.SetEntryTitle(index, expenseClass);
        }

        if(this.HasRequestValue(expenseClassId))
        {  credit.SetEntryLabel(index, expenseClassId);
        }

        if(this.HasRequestValue(taxCode))
        {  credit.SetEntryAux(index, taxCode);
        }

        if(this.HasRequestValue(taxCodeId))
        {  credit.SetEntryExtra(index, taxCodeId);
        }

       }// end for loop request lines

       if(GetQbXmlMode()==1)
       {
         if(StringUtil.wG(request.Yh("deleteabsentlines"))==false)
         {
               string deleteAbsent =request.Yh("deleteabsentlines").ToLower();
               // The lower-cased deleteabsentlines value must contain vendorcreditexpenseitems.
               // Then each captured expense id not in processedIds is located again through ff and
               // removed.
               if(deleteAbsent.Contains("vendorcreditexpenseitems"))
               {
                   for(int j=0; j< existingLineIds.Length; j++)
                   {    string existingId =existingLineIds[j];
                        if(processedIds.IndexOf(existingId)==-1)
                        {
                            for(int i=0;i< credit.x(); i++)
                            {
                                if(existingId.Equals(credit.ff(i)))
                                {   credit.RemoveEntryAt(i);
                                    break;
                                }
                            }
                        }
                   }
               }
         }

         // When rows were given but x() now returns 0, the string ClearExpenseLinesFlag=True goes
         // to nP.
         if(lineCount > 0 && credit.x() ==0)
         {
             credit.nP("ClearExpenseLinesFlag=True");
         }
       }
    }


    // update the custom fields into the request
    protected internal void SetCustomFields(IDocumentModel request, VendorCreditRequest credit)
    {
       // fields is arranged in field name, field value pair
       int fields = request.Yd("customfield_name");
       // The pair count is Yd on customfield_name, and each name at index i pairs with
       // customfield_value at the same index. The IncludeRetElements string naming TxnID,
       // EditSequence and DataExtRet is always sent first. ny(AF()) runs before the loop when the
       // count is positive, and again afterward only if a pair was written.
       bool modified=false;

       // make sure that the idkeys is set
       credit.nP("IncludeRetElements=TxnID,EditSequence,DataExtRet");

       if(fields >0)
       {  credit.ny(credit.AF());
       }
       for(int i=0; i < fields; i++)
       { string fieldname = request.Ym("customfield_name",i);
         // Rows whose name fails the wG check are skipped entirely, so they neither write a pair
         // nor set modified.
         if(!StringUtil.wG(fieldname))
         {   string value= request.Ym("customfield_value",i);
             // A null value becomes an empty string, so a name given without a value still sends a
             // pair.
             value= value!=null ? value:"";
             credit.SetEntryListPair(fieldname, value);
             modified =true;
         }
       }
       if(modified)
       { credit.ny(credit.AF());
       }
       // AddVendorCreditCustomFields runs last, even when no pairs were written.
       AddVendorCreditCustomFields(request, credit);
    }

   // It adds the return parameters to the response
    protected internal void WriteOutputs(IDocumentModel request, VendorCreditRequest credit)
    {
       // This passes an empty FieldSet and an empty next-row value, which makes WriteHeaderOutputs
       // write every guarded header field if B() returns 0 for an empty set.
       WriteOutputsFiltered(request, credit, new FieldSet<string>());
    }

    protected internal void WriteOutputsFiltered(IDocumentModel request, VendorCreditRequest credit, FieldSet<string> fields)
    {
       this.WriteOutputsByType(request, credit, "", fields);
    }

    protected internal void WriteOutputsByType(IDocumentModel request, VendorCreditRequest credit, string nextRow, FieldSet<string> fields)
    {
      // The response is logged before any output is written. The outputitem values "lineitem",
      // "expenseitem" and "linkedtxn" are matched case-sensitively by Equals, and each selects
      // per-entry rows that repeat the header. Any other value or none writes the header, linked
      // transactions, expenses and items together, then rows@next, then calls Ps() once.
      LogResponse(request, credit); // log
    // a. return as item output
      string outputItem=request.Yh("outputitem");

      if(!StringUtil.wG(outputItem) && outputItem.Equals("lineitem"))
      { WriteItemOutputs(request, credit, true, nextRow, fields);
      }
      else if(!StringUtil.wG(outputItem) && outputItem.Equals("expenseitem"))
      {  WriteExpenseOutputs(request, credit, true, nextRow, fields);
      }
      else if(!StringUtil.wG(outputItem) && outputItem.Equals("linkedtxn"))
      { WriteLinkedTxnOutputs(request, credit, true, nextRow, fields);
      }
      else
      {
      // b. table output
        // primary
        WriteHeaderOutputs(request, credit, fields);
        // secondary
        WriteLinkedTxnOutputs(request, credit, false, nextRow, fields);
        WriteExpenseOutputs(request, credit, false, nextRow, fields);
        WriteItemOutputs(request, credit, false, nextRow, fields);
        // trim
        request.Yw("rows@next", nextRow);
        request.Ps();
      }
   }


    // add the return parameters to the response
    private void WriteHeaderOutputs(IDocumentModel request, VendorCreditRequest credit, FieldSet<string> fields)
    {
       // When B() returns 0 every guarded field is written; otherwise only fields whose key is in
       // the set are written. For example, a set holding just "Memo" writes memo plus the
       // unguarded includelinkedtxns, editsequence and custom fields.
       int count= fields.B();
       if(count==0 || fields.Contains("TxnIDListID"))
       { request.Yw("id",credit.AF());
       }

       if(count==0 || fields.Contains("RefNumber"))
       {request.Yw("referencenumber", credit.GetEntryListText07());
       }

       if(count==0 || fields.Contains("CreditAmount"))
       { request.Yw("amount",credit.GetEntryText01());
       }

       if(count==0 || fields.Contains("Memo"))
       {
          request.Yw("memo", credit.GetEntryListText01());
       }

       if(count==0 || fields.Contains("IsTaxIncluded"))
       { request.Yw("istaxincluded", credit.nP("IsTaxIncluded"));
       }

       if(count==0 || fields.Contains("ExchangeRate"))
       { request.Yw("exchangerate", credit.nP("ExchangeRate"));
        }

       // These two are written regardless of the filter. The bool concatenated with "" produces
       // "True" or "False".
       request.Yw("includelinkedtxns",credit.IsEntryListFlagged()+"");
       request.Yw("editsequence",credit.nP("EditSequence"));

       if(count==0 || fields.Contains("TxnNumber"))
       { request.Yw("txnnumber",credit.nP("TransactionNumber"));
       }

       if(count==0 || fields.Contains("VendorRef"))
       { request.Yw("vendorid", credit.GetEntryListText09());
         request.Yw("vendorname", credit.GetEntryListText10());
       }

       if(count==0 || fields.Contains("APAccountRef"))
       {  request.Yw("accountspayableid", credit.GetEntryText02());
          request.Yw("accountspayable", credit.GetEntryText03());
       }

       if(count==0 || fields.Contains("SalesTaxCodeRef"))
       { request.Yw("taxcodeid", credit.nP("SalesTaxCodeId"));
         request.Yw("taxcode",credit.nP("SalesTaxCodeName"));
       }

       // Date, timecreated and timemodified are skipped when wG holds for the stored value, as
       // well as when the filter excludes them.
       if((count==0 || fields.Contains("TxnDate")) && StringUtil.wG(credit.GetEntryListText08())==false)
       { request.Yw("date", credit.GetEntryListText08());
       }

       if((count==0 || fields.Contains("TimeCreated")) && StringUtil.wG(credit.nP("TimeCreated"))==false)
       { request.Yw("timecreated", credit.nP("TimeCreated"));
       }

       if((count==0 || fields.Contains("TimeModified")) && StringUtil.wG(credit.nP("TimeModified"))==false)
       { request.Yw("timemodified", credit.nP("TimeModified"));
       }

       // transactioncount comes from z(), the same bound that WriteLinkedTxnOutputs loops over.
       if(count==0 || fields.Contains("LinkedTxn"))
       { int linkedCount=credit.z();
         request.Yw("transactioncount",linkedCount+"");
       }

       // retelements (custom fields)
       AddCustomFieldsFromXml(request, credit.GetEntryListText04());
    }

    /// <summary>
    /// Each linked transaction writes its '#' fields, and the date is written only when it fails
    /// the wG check. With rowPerItem, each transaction also repeats the header, sets rows@next and
    /// calls Ps().
    /// </summary>
    private void WriteLinkedTxnOutputs(IDocumentModel request, VendorCreditRequest credit, bool rowPerItem, string nextRow, FieldSet<string> fields)
    {
       for(int j=0; j< credit.z(); j++)
       {
         request.Yw("transactionid#",credit.GetItemLabel(j));
         if(StringUtil.wG(credit.GetItemValue(j))==false)
         {  request.Yw("transactiondate#", credit.GetItemValue(j));
         }
         request.Yw("transactionlinktype#", credit.GetItemKind(j));
         request.Yw("transactionreferencenumber#", credit.GetItemNumber(j));
         request.Yw("transactiontype#", credit.GetItemTitle(j));
         request.Yw("transactionamount#", credit.GetItemName(j));

         if(rowPerItem)
         { WriteHeaderOutputs(request, credit, fields);
           request.Yw("rows@next", nextRow);
           request.Ps();
         }
       }
    }

    // add expense lines to output
    private void WriteExpenseOutputs(IDocumentModel request, VendorCreditRequest credit, bool rowPerItem, string nextRow, FieldSet<string> fields)
    {
       // The count goes out before the per-line fields. The stored billable status is turned back
       // into text by BillableStatusConverter.FormatBillableStatus.
       int count=credit.x();
       request.Yw("expenseitemcount",count+"");

       for(int j=0; j < count; j++)
       {
          request.Yw("expensememo#",credit.GetEntryDetail(j));
          request.Yw("expenseaccount#",credit.GetEntryValue(j));
          request.Yw("expenseaccountid#",credit.GetEntryName(j));
          request.Yw("expenseamount#",credit.GetEntryKind(j));
          request.Yw("expensebillablestatus#",BillableStatusConverter.FormatBillableStatus(credit.GetEntryNumber(j)));
          request.Yw("expensecustomer#",credit.GetEntryTag(j));
          request.Yw("expensecustomerid#",credit.GetEntryNote(j));
          request.Yw("expenseclass#",credit.GetEntryTitle(j));
          request.Yw("expenseclassid#",credit.GetEntryLabel(j));
          request.Yw("expensetaxcode#",credit.GetEntryAux(j));
          request.Yw("expensetaxcodeid#",credit.GetEntryExtra(j));
          request.Yw("expenselineid#", credit.ff(j));

         if(rowPerItem)
         { WriteHeaderOutputs(request, credit, fields);
           request.Yw("rows@next", nextRow);
           request.Ps();
         }
       }
    }

    // add line items to output
    private void WriteItemOutputs(IDocumentModel request, VendorCreditRequest credit, bool rowPerItem, string nextRow, FieldSet<string> fields)
    {
       // itemcount is written first, then every entry writes its stored fields; only itemamount
       // depends on whether the entry is a group.
       int count=credit.R();
       request.Yw("itemcount",count+"");

       for(int j=0; j < count; j++)
       {
         request.Yw("itemname#",credit.GetExtEntryValue(j));
         request.Yw("itemid#",credit.GetExtEntryKind(j));
         request.Yw("itemlineid#", credit.fi(j));
         request.Yw("itemgroup#",credit.kJ(j));
         request.Yw("itemgroupid#",credit.fz(j));
         request.Yw("itemdescription#",credit.GetExtEntryNumber(j));
         request.Yw("itemquantity#", credit.GetExtEntryLabel(j));
         request.Yw("itemtaxcode#", credit.GetExtEntryMeta(j));
         request.Yw("itemtaxcodeid#", credit.GetExtEntryInfo(j));
         request.Yw("itemunitofmeasure#", credit.GetExtEntryTitle(j));
         request.Yw("itemoverrideaccount#", credit.GetExtEntryHint(j));
         request.Yw("itemoverrideaccountid#", credit.GetExtEntryRef(j));
         request.Yw("itemcost#",credit.GetExtEntryNote(j));
         request.Yw("itemcustomer#", credit.GetExtEntryAlias(j));
         request.Yw("itemcustomerid#", credit.GetExtEntryDetail(j));
         request.Yw("itemclass#", credit.GetExtEntryExtra(j));
         request.Yw("itemclassid#", credit.GetExtEntryAux(j));
         request.Yw("itembillablestatus#",BillableStatusConverter.FormatBillableStatus(credit.GetExtEntryRank(j)));

         string groupName= credit.kJ(j);

        // For a group entry, a LineItemRecord is built the same way SetItemLines builds one (S(0),
        // wh(AD()), wV(GetExtEntryWrap(j))) and its R() is written as the amount. Each of its l()
        // children is then written with the record's y() and N() as group name and id. With
        // rowPerItem the group and each child get separate rows.
        if(StringUtil.wG(groupName)==false)
        { // group item
          // compute amount
          LineItemRecord groupItem=new LineItemRecord();
          groupItem.S(0);
          groupItem.wh(credit.AD());
          groupItem.wV(credit.GetExtEntryWrap(j));

          request.Yw("itemamount#",groupItem.R());

          if(rowPerItem)
          {
            WriteHeaderOutputs(request, credit, fields);
            request.Yw("rows@next", nextRow);
            request.Ps();
          }

          for(int i=0; i < groupItem.l(); i++)
          {//grouped items
            request.Yw("itemamount#",groupItem.e(i));
            request.Yw("itemname#",groupItem.wm(i));
            request.Yw("itemid#",groupItem.ww(i));
            request.Yw("itemlineid#", groupItem.wb(i));
            request.Yw("itemgroup#",groupItem.y());
            request.Yw("itemgroupid#",groupItem.N());
            request.Yw("itemdescription#",groupItem.wf(i));
            request.Yw("itemquantity#", groupItem.wT(i));
            request.Yw("itemtaxcode#", groupItem.wa(i));
            request.Yw("itemtaxcodeid#", groupItem.wr(i));
            request.Yw("itemunitofmeasure#", groupItem.wG(i));
            request.Yw("itemoverrideaccount#", groupItem.wJ(i));
            request.Yw("itemoverrideaccountid#", groupItem.wI(i));
            request.Yw("itemcost#",groupItem.y(i));
            request.Yw("itemcustomer#", groupItem.O(i));
            request.Yw("itemcustomerid#", groupItem.K(i));
            request.Yw("itemclass#", groupItem.Q(i));
            request.Yw("itemclassid#", groupItem.G(i));
            request.Yw("itembillablestatus#",BillableStatusConverter.FormatBillableStatus(groupItem.a(i)));

            if(rowPerItem)
            {
              WriteHeaderOutputs(request, credit, fields);
              request.Yw("rows@next", nextRow);
              request.Ps();
            }
        }
        }
        else
        {
           // A plain entry writes the amount stored by SetExtEntryTag, which may be the value
           // recomputed from cost times quantity on update.
           request.Yw("itemamount#",credit.GetExtEntryTag(j));
           if(rowPerItem)
           { WriteHeaderOutputs(request, credit, fields);
             request.Yw("rows@next", nextRow);
             request.Ps();
           }

        }


       }
    }


    // log request
    protected internal void LogRequest(IDocumentModel request, VendorCreditRequest credit)
    {
       // Nothing is logged unless logfile is set. The request text from GetEntryListText03 is
       // labeled by mode, and any mode other than 0 or 1 logs only mL(this) and "request sent".
       // The message and 3 are passed to e on the logger for that file.
       string logFile=request.Yh("logfile");

       if(!StringUtil.wG(logFile))
       {
          string message="";
          if(GetQbXmlMode()==1)
          {
            message=message+"Update request:\r\n"+credit.GetEntryListText03()+"\r\n";
          }
          else if(GetQbXmlMode()==0)
          {
            message=message+"Add request:\r\n"+credit.GetEntryListText03()+"\r\n";
          }
          else
          {
            message=message+ StringUtil.mL(this)+" request sent\r\n";
          }

          Logger.I(logFile).e(3, "\r\n"+message);
       }
    }

    // log response
    protected internal void LogResponse(IDocumentModel request, VendorCreditRequest credit)
    {
       // The logged response text is GetEntryListText04, the same source WriteHeaderOutputs parses
       // for custom fields.
       string logFile=request.Yh("logfile");

       if(!StringUtil.wG(logFile))
       {
         Logger.I(logFile).e(3,"\r\nResponse:\r\n"+credit.GetEntryListText04());
     }

    }

    /// <summary>
    /// The CustomFieldOutputSpec appended at the end describes the fields that
    /// AddCustomFieldsFromXml writes.
    /// </summary>
    public static readonly string HeaderOutputSpec="<output name=id           \t\t              desc='The refId of the record.'/>"+
    "<output name=referencenumber             desc='Reference number for the transaction.'/>"+
    "<output name=vendorname                  desc='Vendor for this transaction'/>"+
    "<output name=vendorid                    desc='Vendor for this transaction'/>"+
    "<output name=date                        desc='Date of transaction.'/>"+
    "<output name=accountspayable             desc='Reference to the Accounts Payable account.'/>"+
    "<output name=accountspayableid           desc='Reference to the Accounts Payable account.'/>"+
    "<output name=amount                      desc='Amount of the transaction.'/>"+
    "<output name=includelinkedtxns           desc='Indicates whether to include linked transactions in the response.'/>"+
    "<output name=memo                        desc='Memo for the transaction.'/>"+
    "<output name=istaxincluded               desc='Determines if tax is included in the transaction amount.'/>"+
    "<output name=taxcode                     desc='The type of sales tax that will be charged for this Vendor Credit.'/>"+
    "<output name=taxcodeid                   desc='The type of sales tax that will be charged for this Vendor Credit.'/>"+
    "<output name=exchangerate                desc='Indicates the exchange rate for the transaction.'/>"+
    "<output name=txnnumber                   desc='The transaction number.'/>"+
    "<output name=timecreated                 desc='The time the transaction was created.'/>"+
    "<output name=timemodified                desc='The time the transaction was modified.'/>"+
    "<output name=editsequence                desc='An identifier for this copy of the object.'/>"+QbRequestWriter.CustomFieldOutputSpec;

    /// <summary>
    /// The names match the keys written by WriteItemOutputs, including itemoverrideaccountid, and
    /// group children reuse these same names.
    /// </summary>
    public static readonly string ItemOutputSpec="<output name=itemcount                        desc='The count of line items.'/>"+
    "<output name=itemname#                        desc='The item name.'/>"+
    "<output name=itemid#                          desc='The item id.'/>"+
    "<output name=itemgroup#                   desc='Item group name. Reference to a group of line items this item is part of.'/>"+
    "<output name=itemgroupid#                     desc='Item group id. Reference to a group of line items this item is part of.'/>"+
    "<output name=itemdescription#                        desc='A description of the item.'/>"+
    "<output name=itemquantity#                         desc='The quantity of items or item group.'/>"+
    "<output name=itemtaxcode#                 desc='Sales tax information for this item.'/>"+
    "<output name=itemtaxcodeid#                   desc='Sales tax information for this item.'/>"+
    "<output name=itemamount#                      desc='Total amount for this item.'/>"+
    "<output name=itemunitofmeasure#               desc='Unit of measure describing the Quantity.'/>"+
    "<output name=itemoverrideaccount#     \t\t\t\tdesc='An account which will override the default account for the line item.' />"+
    "<output name=itemoverrideaccountid#     \t\t\tdesc='An account which will override the default account for the line item.' />"+
    "<output name=itemcost#                        desc='Unit cost for item.'/>"+
    "<output name=itemcustomer#                desc='The name of the customer who ordered the item.'/>"+
    "<output name=itemcustomerid#                  desc='The id of the customer who ordered the item.'/>"+
    "<output name=itemclass#                   desc='The class name of the item.'/>"+
    "<output name=itemclassid#                     desc='The class id of the item.'/>"+
    "<output name=itemlineid#                      desc='The line id of the item. This lineId can be used to update this item.'/>"+
    "<output name=itembillablestatus#              desc='Billing status of this item.'/>";

    /// <summary>
    /// These names match the keys written by WriteExpenseOutputs, with expenseitemcount written
    /// once before the lines.
    /// </summary>
    public static readonly string ExpenseOutputSpec="<output name=expenseitemcount     \t            desc='The count of expense lines.'/>"+
        "<output name=expensememo#                      desc='A memo for this expense line.'/> "+
        "<output name=expenseaccount#                   desc='The account that this expense is being charged to.'/> "+
        "<output name=expenseaccountid#                 desc='The account that this expense is being charged to.'/> "+
        "<output name=expenseamount#                    desc='The total amount of this expense line.'/> "+
        "<output name=expensebillablestatus#            desc='The billing status of this expense line.'/> "+
        "<output name=expensecustomer#              desc='The customer associated with this expense line.'/> "+
        "<output name=expensecustomerid#                desc='The customer associated with this expense line.'/> "+
        "<output name=expenseclass#                 desc='The class name of this expense.'/> "+
        "<output name=expenseclassid#                   desc='The class id of this expense.'/> "+
        "<output name=expensetaxcode#               desc='Sales tax information for this item.'/> "+
        "<output name=expensetaxcodeid#                 desc='Sales tax information for this item.'/> "+
        "<output name=expenselineid#                    desc='The line id of this item. The lineId can be used to update this item.'/> ";

    /// <summary>
    /// These names match the '#' keys that WriteLinkedTxnOutputs writes for each entry counted by
    /// z().
    /// </summary>
    public static readonly string LinkedTxnOutputSpec="<output name=transactionid#                   desc='ID of a linked transaction.'/>"+
    "<output name=transactiontype#                 desc='Type of a linked transaction.'/>"+
    "<output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/>"+
    "<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>"+
    "<output name=transactionamount#               desc='Amount of a linked transaction.'/>"+
    "<output name=transactiondate#                 desc='Date of a linked transaction.'/>";

   public VendorCreditRequestBuilder(){
   }


}
}
