/*
 * Converts between a flat, indexed parameter model and a CheckRequest. The Build*Inputs methods
 * and *OutputSpec strings list the accepted and produced parameters. ApplyCheckFields copies
 * header values and then item and expense lines onto the check, and ApplyOutputItems writes a
 * returned check back as one or more rows. GetQbXmlMode() steers both sides: in mode 1, which is
 * logged as an update, input rows match existing lines by line id and act as ADD, DELETE or
 * UPDATE. In mode 0, which is logged as an add, lines are cleared and rebuilt from the rows.
 * LogRequest and AddCheckCustomFields write to the file named by logfile.
 */
using System;

namespace QuickBooksRequests
{
   /// <summary> Class for add a Check. </summary>
   internal class CheckRequestHandler : QbRequestWriter
   {
/// <summary> Returns the input parameter information for the Check. </summary>
		/// <returns> Lists the input parameter information of Check. </returns>
      protected internal virtual string BuildItemInputs()
      {
         // The trailing # on each name marks a per-line parameter. ApplyItemLines reads the same
         // names without the # through model.Ym(name, i), and WriteItemLines writes them back with
         // the #. The itemlineid and item_behavior entries appear only when GetQbXmlMode() returns
         // 1, the only mode in which ApplyItemLines reads a behavior for each row and looks lines
         // up by id.
         string inputs = "" +
            "<input name=itemname#                    desc='The name of the kind of item.' />" +
            "<input name=itemid#                           desc='The id of the kind of item.' />" +
            "<input name=itemgroup#                        desc='The name of the group of line items.' />" +
            "<input name=itemgroupid#                      desc='The id of the group of line items.' />" +
            "<input name=itemdescription#                  desc='A description of the item.' />" +
            "<input name=itemquantity#                     desc='The quantity of items or item group.' />" +
            "<input name=itemtaxcode#                      desc='Sales tax information for this item. Needs QBXML Version 6.0 or higher.' />" +
            "<input name=itemtaxcodeid#                    desc='Sales tax information for this item. Needs QBXML Version 6.0 or higher.' />" +
            "<input name=itemamount#                       desc='The total amount of this item.' />" +
            "<input name=itemunitofmeasure#                desc='Unit of measure describing the Quantity. Needs QBXML Version 7.0 or higher' />" +
            "<input name=itemoverrideaccount#              desc='An account which will override the default account for the line item.' />" +
            "<input name=itemoverrideaccountid#            desc='An account which will override the default account for the line item.' />" +
            "<input name=itemcost#                         desc='Unit cost for an item.' />" +
            "<input name=itemcustomer#                     desc='The name of the customer who ordered the item. ' />" +
            "<input name=itemcustomerid#                   desc='The id of the customer who ordered the item. ' />" +
            "<input name=itemclass#                        desc='The class of item.' />" +
            "<input name=itemclassid#                      desc='The class of item.' />" +
            (GetQbXmlMode() == 1 ? "<input name=itemlineid#     desc='The line id of the item. This lineId used to update this item.' />" : "") +
            (GetQbXmlMode() == 1 ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
            "<input name=itembillablestatus#               desc='Billing status of this item.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />";
         return inputs;
      }

/// <summary> Returns the expense line item input parameter information
		/// for the Check. </summary>
		/// <returns> Lists the expense line item input parameter
		/// information of Check. </returns>
      protected internal virtual string BuildExpenseInputs()
      {
         // Mirrors BuildItemInputs for expense lines. expensebehavior is listed only in mode 1,
         // where ApplyExpenseLines takes its row count from model.Yd("expensebehavior"). A caller
         // in that mode must therefore give one behavior for each expense row it sends.
         string inputs = "" +
             "<input name=expenseaccount#               desc='The account that this expense line is being charged to.'/>" +
             "<input name=expenseaccountid#                  desc='The account that this expense line is being charged to.'/>" +
             "<input name=expensememo#                       desc='A memo for this expense line.'/>" +
             "<input name=expenseamount#                     desc='The total amount of this expense line.' />" +
             "<input name=expensebillablestatus#             desc='The billing status of this expense line. '  values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' />" +
             "<input name=expensecustomer#                   desc='The customer associated with this expense line.' />" +
             "<input name=expensecustomerid#                 desc='The customer associated with this expense line.' />" +
             "<input name=expenseclass#                      desc='The class name of this expense. ' />" +
             "<input name=expenseclassid#                    desc='The class id of this expense. ' />" +
             "<input name=expensetaxcode#                    desc='Sales tax information for this item. Only available in international editions of QuickBooks.' />" +
             "<input name=expensetaxcodeid#                  desc='Sales tax information for this item. Only available in international editions of QuickBooks.' />" +
             (GetQbXmlMode() == 1 ? "<input name=expensebehavior#  desc='The behavior for the expense. This is required for updating expenses. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
             "<input name=expenselineid#                     desc='The line id of this item. The lineId can be used to update this item.'/> ";
         return inputs;
      }

      /// <summary> Returns the input parameter information of an Check QBXML
      /// Request Function. </summary>
      /// <returns> Lists the input parameter information of a Check. </returns>
      protected internal virtual string BuildCheckInputs()
      {
         // Header-level parameters for a check. The address block comes from
         // BuildAddressInputDefault with an empty prefix, matching the empty prefix that
         // ApplyCheckFields hands to ComposeAddress, so the address parameter names stay
         // unprefixed. customFieldMode is read again in WriteItemLines when custom fields for
         // group lines are written.
         string inputs = "" +
            "<input name=account          desc='The name of the account funds are being drawn from.' />" +
            "<input name=accountid             desc='The id of the account funds are being drawn from.'/>" +
            "<input name=date                  desc='Date of transaction.' />" +
            "<input name=memo                  desc='Memo for the check.'/>" +
            "<input name=payee                 desc='The name of the payee of check.'/>" +
            "<input name=payeeid               desc='The id of the payee of check.'/>" +
            "<input name=referencenumber       desc='Reference number for the transaction.'/>" +
            "<input name=istobeprinted         desc='Boolean indicating whether or not the transaction is to be printed.' />" +
            "<input name=applychecktotxnid     desc='Identifies the transaction to be paid by this check.' />" +
            "<input name=applychecktotxnamount desc='The amount of the transaction to be paid by this check.' />" +
            "<input name=currencyname          desc='The name of the type of currency being used.'/>" +
            "<input name=currencyid            desc='The unique id of the type of currency being used.'/>" +
            "<input name=exchangerate          desc='Indicates the exchange rate for the transaction.' />" +
            "<input name=istaxincluded         desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
            "<input name=customFieldMode    desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" +
            QbRequestWriter.BuildAddressInputDefault("", "Check");
         return inputs;
      }

      /// <summary> Buildsthe Check QBXML request from the input parameters
		/// passed to the QBXML request function.</summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object
		/// of QBXML request string. </param >
      protected internal void ApplyCheckFields(IDocumentModel model, CheckRequest check)
      {
         // Passes null for fields, which the three-argument form forwards unchanged to
         // ApplyItemLines and ApplyExpenseLines.
         ApplyCheckFields(model, check, null);
      }

      /// <summary> Buildsthe Check QBXML request from the input parameters
		/// passed to the QBXML request function.</summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object
		/// of QBXML request string. </param >
      protected internal void ApplyCheckFields(IDocumentModel model, CheckRequest check, FieldSet<string> fields)
      {
         // bank account
         String account = model.Yh("account");
         // Each header value is copied only when HasRequestValue accepts it, so a parameter left
         // out of the request leaves whatever the check already holds. The account name goes to
         // SetAccountRef and the account id to SetAccountName, and WriteCheckFields reads them
         // back through the matching getters.
         if (HasRequestValue(account))
            check.SetAccountRef(account);

         String accountId = model.Yh("accountid");
         if (HasRequestValue(accountId))
            check.SetAccountName(accountId);

         // The address is rebuilt on every call. The check's current address goes into
         // ComposeAddress along with the model, under the same empty prefix used in
         // BuildCheckInputs, and the result replaces it even when no address parameters were
         // given.
         check.SetAddress(ComposeAddress(model, "", check.GetAddress()));

         // memo
         String memo = model.Yh("memo");
         if (HasRequestValue(memo))
            check.SetMemo(memo);

         // name of payee
         String payee = model.Yh("payee");
         if (HasRequestValue(payee))
            check.SetPayeeRef(payee);

         // reference number
         String referencenumber = model.Yh("referencenumber");
         if (HasRequestValue(referencenumber))
            check.SetRefNumber(referencenumber);

        // ID of payee
      String payeeId = model.Yh("payeeid");
      if (HasRequestValue(payeeId))
      {
        check.SetPayeeName(payeeId);
      }

      // IsToBePrinted = true/false
      string istobeprinted = model.Yh("istobeprinted");
      if (HasRequestValue(istobeprinted))
      {
        check.SetIsToBePrinted(BoolParser.I(istobeprinted));
      }

      string istaxincluded = model.Yh("istaxincluded");
      if (HasRequestValue(istaxincluded))
      {
        // Fields without a dedicated setter are passed to check.lw as Name=value text.
        // WriteCheckFields reads IsTaxIncluded, CurrencyName, CurrencyId and ExchangeRate back by
        // calling check.lw with the bare name, so each spelling here must match the one used
        // there. The tax flag is first run through StringUtil.kO with false as its second
        // argument.
        check.lw("IsTaxIncluded=" + StringUtil.kO(istaxincluded, false));
      }

      // Currency
      string currencyName = model.Yh("currencyname");
      if (HasRequestValue(currencyName))
      {
        check.lw("CurrencyName=" + currencyName);
      }

      // Currency ID
      string currencyId = model.Yh("currencyid");
      if (HasRequestValue(currencyId))
      {
        check.lw("CurrencyId=" + currencyId);
      }

      // Exchange rate
      string exchangeRate = model.Yh("exchangerate");
      if (HasRequestValue(exchangeRate))
      {
        check.lw("ExchangeRate=" + exchangeRate);
      }

      // Apply Check to Txn Id
      string applyChkToTxnId = model.Yh("applychecktotxnid");
      if (HasRequestValue(applyChkToTxnId))
      {
        check.lw("ApplyCheckToTxnId=" + applyChkToTxnId);
      }

      // Apply Check to Txn Amount
      string applyChkToTxnAmt = model.Yh("applychecktotxnamount");
      if (HasRequestValue(applyChkToTxnAmt))
      {
        // Unlike the other lw values, this amount is not passed as typed. It goes through
        // ParseAmountOrNegative and then FormatAmount, the same pair ApplyItemLines uses when it
        // recomputes an item amount.
        check.lw("ApplyCheckToTxnAmount=" + this.FormatAmount(this.ParseAmountOrNegative(applyChkToTxnAmt)));
      }

      // Date
      String date = model.Yh("date");
      if (HasRequestValue(date))
        check.SetTransactionDate(FormatIsoDate(date));

      // Item lines are applied before expense lines, and both run after every header field. The
      // order matters for the test that follows, which needs the line counts as they stand after
      // both passes have added, updated and removed lines.
      ApplyItemLines(model, check, fields);
      ApplyExpenseLines(model, check, fields);

      // In mode 1 the request is refused when check.p() and check.B() are both zero after both
      // passes. Because this test runs last, a request that empties one kind of line still
      // succeeds while the other kind remains. A pass that read rows and emptied its kind of line
      // will already have set ClearItemLinesFlag or ClearExpenseLinesFlag.
      if (GetQbXmlMode() == 1 && check.p() == 0 && check.B() == 0)
      {
        throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
      }
    }

    /// <summary>
    /// Copies indexed customfield_name and customfield_value pairs onto the check.
    /// IncludeRetElements is set on every call, before any field is looked at. check.lP(check.MK())
    /// runs once before the loop when fieldcount from model.Yd is above zero. It runs once more
    /// after the loop only if at least one name passed the StringUtil.wG test and was set. A name
    /// that fails that test is skipped along with its value.
    /// </summary>
    protected internal void ApplyCustomFields(IDocumentModel model, CheckRequest check)
    {

      int fieldcount = model.Yd("customfield_name");
      bool updateCustomFieldElem = false;
      check.lw("IncludeRetElements=TxnID,EditSequence,DataExtRet");
      if (fieldcount > 0)
      {
        check.lP(check.MK());
      }
      for (int i = 0; i < fieldcount; i++)
      {
        string sFieldName = model.Ym("customfield_name", i);
        if (!StringUtil.wG(sFieldName))
        {
          string sFieldValue = model.Ym("customfield_value", i);
          // A missing value becomes an empty string, so a named field is still set, with empty
          // text, rather than given null.
          sFieldValue = sFieldValue != null ? sFieldValue : "";
          check.SetCustomField(sFieldName, sFieldValue);
          updateCustomFieldElem = true;
        }
      }
      if (updateCustomFieldElem)
      {
        check.lP(check.MK());
      }

      // The base keyword makes this call the base class's AddCheckCustomFields, not the logging
      // method of the same name declared below in this class.
      base.AddCheckCustomFields(model, check);
    }
    
    protected internal void ApplyLines(IDocumentModel model, CheckRequest check)
    {
      // Passes an empty string as the rows@next value and a freshly created FieldSet for the
      // header field filter.
      this.ApplyOutputItems(model, check, "", new FieldSet<string>());
    }

    /// <summary>
    /// Logs the response first, then chooses the row layout from outputitem by exact,
    /// case-sensitive comparison. "expenseitem" gives one row per expense line, and "lineitem"
    /// gives one row per item line (more for groups), each repeating the header fields. Anything
    /// else, including a blank value or a different casing such as "LineItem", writes the header
    /// and then every line's values with writeRows false. That path closes a single row with
    /// model.Ps.
    /// </summary>
    protected internal void ApplyOutputItems(IDocumentModel model, CheckRequest check, string nextRows, FieldSet<string> fields)
    {
      this.AddCheckCustomFields(model, check);
      string outputType = model.Yh("outputitem");

      // Only ExpenseLine items are selected
      if (!StringUtil.wG(outputType) && outputType.Equals("expenseitem"))
      {
        this.WriteExpenseLines(model, check, true, nextRows, fields);
      }
      else if (!StringUtil.wG(outputType) && outputType.Equals("lineitem"))
      {
        this.WriteItemLines(model, check, true, nextRows, fields);
      }
      else // ALL is selected (default)
      {
        this.WriteCheckFields(model, check, fields);

        this.WriteExpenseLines(model, check, false, nextRows, fields);
        this.WriteItemLines(model, check, false, nextRows, fields);

        // rows@next is set just before each model.Ps call, and every row-writing path in this
        // class repeats that pair in the same order.
        model.Yw("rows@next", nextRows);
        model.Ps();
      }
    }

    private void WriteCheckFields(IDocumentModel model, CheckRequest check, FieldSet<string> fields)
    {
      // count holds fields.B(). When it is zero, every group below is written. Otherwise a group
      // is written only if the set contains its QuickBooks element name, and one name can cover
      // several outputs. For example, a set holding just "AccountRef" and "Memo" writes account,
      // accountid and memo and skips the rest, except the custom fields at the end, which are
      // always added.
      int count = fields.B();
      if (count == 0 || fields.Contains("AccountRef"))
      {
        // accountid is read from GetAccountName and account from GetAccountRef, the inverse of the
        // setters used in ApplyCheckFields. A value given under either name therefore comes back
        // under the same name.
        model.Yw("accountid", check.GetAccountName());
        model.Yw("account", check.GetAccountRef());
      }
      if (count == 0 || fields.Contains("PayeeEntityRef"))
      {
        model.Yw("payeeid", check.GetPayeeName());
        model.Yw("payee", check.GetPayeeRef());
      }
      if (count == 0 || fields.Contains("CurrencyRef"))
      {
        // These values come from check.lw with the bare names; ApplyCheckFields sets them with
        // Name=value text through the same method.
        model.Yw("currencyid", check.lw("CurrencyId"));
        model.Yw("currencyname", check.lw("CurrencyName"));
      }
      if (count == 0 || fields.Contains("TxnID"))
      {
        model.Yw("id", check.MK());
      }
      if (count == 0 || fields.Contains("Address"))
      {
        this.ExtractAddressFields(model, "", check.GetAddress());
      }
      if (count == 0 || fields.Contains("Amount"))
      {
        model.Yw("amount", check.GetAmount());
      }
      if (count == 0 || fields.Contains("Memo"))
      {
        model.Yw("memo", check.GetMemo());
      }
      if (count == 0 || fields.Contains("RefNumber"))
      {
        model.Yw("referencenumber", check.GetRefNumber());
      }
      if (count == 0 || fields.Contains("IsToBePrinted"))
      {
        model.Yw("istobeprinted", check.GetIsToBePrinted() + "");
      }
      if (count == 0 || fields.Contains("IsTaxIncluded"))
      {
        // IsTaxIncluded and ExchangeRate fall back to an empty string when check.lw yields null,
        // while the currency outputs above are written as returned.
        model.Yw("istaxincluded", check.lw("IsTaxIncluded") ?? "");
      }
      if (count == 0 || fields.Contains("ExchangeRate"))
      {
        model.Yw("exchangerate", check.lw("ExchangeRate") ?? "");
      }
      // The date and the two timestamps are skipped, not written, when StringUtil.wG holds for
      // their text. The other header outputs are written whatever their value.
      if ((count == 0 || fields.Contains("TxnDate")) && !StringUtil.wG(check.GetTransactionDate()))
      {
        model.Yw("date", check.GetTransactionDate());
      }
      if (count == 0 || fields.Contains("TxnNumber"))
      {
        model.Yw("txnnumber", check.lw("TransactionNumber"));
      }
      if ((count == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(check.lw("TimeCreated")))
      {
        model.Yw("timecreated", check.lw("TimeCreated"));
      }
      if ((count == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(check.lw("TimeModified")))
      {
        model.Yw("timemodified", check.lw("TimeModified"));
      }

      // ItemLine elements
      int itemLineSize = check.B();
      // itemcount is the value of check.B(), the same bound that drives the outer loop in
      // WriteItemLines. Members of an item group are written as extra rows there but are not added
      // to this count.
      if (count == 0 || fields.Contains("ItemLineRet"))
      {
        model.Yw("itemcount", "" + itemLineSize);
      }

      // ExpenseLineItem elements
      int expenseLineSize = check.p();
      // expenseitemcount likewise uses check.p(), the bound of the loop in WriteExpenseLines.
      if (count == 0 || fields.Contains("ExpenseLineRet"))
      {
        model.Yw("expenseitemcount", "" + expenseLineSize);
      }

      // Custom fields from the response aggregate are added on every call, whatever the FieldSet
      // holds.
      AddCustomFieldsFromXml(model, check.GetResponseAggregate());
    }

    private void WriteExpenseLines(IDocumentModel model, CheckRequest check, bool writeRows, string nextRows, FieldSet<string> fields)
    {
      // Walks k from 0 up to check.p() and writes each expense line's values under the #-suffixed
      // names. With writeRows true, each line closes its own row and repeats the header fields
      // through WriteCheckFields. Three expense lines with outputitem set to expenseitem give
      // three rows sharing one header. With writeRows false, the values are written with no row
      // break, leaving row closing to ApplyOutputItems.
      for (int k = 0; k < check.p(); k++)
      {
        model.Yw("expensememo#", check.GetExpenseMemo(k));
        model.Yw("expenseaccount#", check.GetExpenseAccountName(k));
        model.Yw("expenseaccountid#", check.GetExpenseAccountId(k));
        model.Yw("expenseamount#", check.GetExpenseAmount(k));
        model.Yw("expensebillablestatus#", BillableStatusConverter.FormatBillableStatus(check.GetExpenseBillableStatus(k)));
        model.Yw("expensecustomer#", check.GetExpenseCustomerName(k));
        model.Yw("expensecustomerid#", check.GetExpenseCustomerId(k));
        model.Yw("expenseclass#", check.GetExpenseClassName(k));
        model.Yw("expenseclassid#", check.GetExpenseClassId(k));
        model.Yw("expensetaxcode#", check.GetExpenseTaxCodeName(k));
        model.Yw("expensetaxcodeid#", check.GetExpenseTaxCodeId(k));
        model.Yw("expenselineid#", check.O(k));
        // Expense custom fields come from the text check.lw returns for ExpenseLineAggregate[k],
        // for example ExpenseLineAggregate[2] for the third line.
        model.Yw("expensecustomfield#", this.GetCustomFieldXml(model, check.lw("ExpenseLineAggregate[" + k + "]")));

        if (writeRows)
        {
          this.WriteCheckFields(model, check, fields);

          model.Yw("rows@next", nextRows);
          model.Ps();
        }
      }
    }

    private void WriteItemLines(IDocumentModel model, CheckRequest check, bool writeRows, string nextRows, FieldSet<string> fields)
    {
      // Walks k up to check.B() and writes each item line. When check.Cv(k) is not blank, the line
      // is treated as a group and expanded through a LineItemRecord into one row for the group
      // plus one row per member. A group with two members and writeRows true yields three rows,
      // each repeating the header fields.
      for (int k = 0; k < check.B(); k++)
      {
        // These values are written for every line, group or not. For a group, the member rows
        // below write their own values under the same names.
        model.Yw("itemname#", check.GetItemName(k));
        model.Yw("itemid#", check.GetItemSerialNumber(k));
        model.Yw("itemlineid#", check.CC(k));
        model.Yw("itemgroup#", check.Cv(k));
        model.Yw("itemgroupid#", check.Cm(k));
        model.Yw("itemdescription#", check.GetItemDescription(k));
        model.Yw("itemquantity#", check.GetItemQuantity(k));
        model.Yw("itemtaxcode#", check.GetItemTaxCodeName(k));
        model.Yw("itemtaxcodeid#", check.GetItemTaxCodeId(k));
        model.Yw("itemunitofmeasure#", check.GetItemUnitOfMeasure(k));
        model.Yw("itemoverrideaccount#", check.GetItemOverrideAccountName(k));
        model.Yw("itemoverrideaccountid#", check.GetItemOverrideAccountId(k));
        model.Yw("itemcost#", check.GetItemCost(k));
        model.Yw("itemcustomer#", check.GetItemCustomerName(k));
        model.Yw("itemcustomerid#", check.GetItemCustomerId(k));
        model.Yw("itemclass#", check.GetItemClassName(k));
        model.Yw("itemclassid#", check.GetItemClassId(k));
        model.Yw("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(check.GetItemBillableStatus(k)));
        // A non-blank group name selects the group path. The amount and custom fields for the
        // group row then come from the LineItemRecord rather than from check.GetItemAmount.
        if (!StringUtil.wG(check.Cv(k)))
        {
          // Built with the same S(0), wh(check.MM()), wV(check.Cl(k)) sequence that ApplyItemLines
          // uses for its groupLines records.
          LineItemRecord groupItem = new LineItemRecord();
          groupItem.S(0);
          groupItem.wh(check.MM());
          groupItem.wV(check.Cl(k));
          model.Yw("itemamount#", groupItem.R());
          // The group row's custom fields go through ExtractDataExtXml with the request's
          // customFieldMode, while member rows and plain lines use GetCustomFieldXml.
          model.Yw("itemcustomfields#", this.ExtractDataExtXml(model, check.Cl(k), true, model.Yh("customFieldMode")));
          if (writeRows)
          {
            this.WriteCheckFields(model, check, fields);
            model.Yw("rows@next", nextRows);
            model.Ps();
          }
          // The loop bound is groupItem.l(). Every member row repeats the group's name and id from
          // groupItem.y() and groupItem.N(), so each member row names the group it belongs to.
          for (int l = 0; l < groupItem.l(); l++)
          {
            model.Yw("itemamount#", groupItem.e(l));
            model.Yw("itemname#", groupItem.wm(l));
            model.Yw("itemid#", groupItem.ww(l));
            model.Yw("itemlineid#", groupItem.wb(l));
            model.Yw("itemgroup#", groupItem.y());
            model.Yw("itemgroupid#", groupItem.N());
            model.Yw("itemdescription#", groupItem.wf(l));
            model.Yw("itemquantity#", groupItem.wT(l));
            model.Yw("itemtaxcode#", groupItem.wa(l));
            model.Yw("itemtaxcodeid#", groupItem.wr(l));
            model.Yw("itemunitofmeasure#", groupItem.wG(l));
            model.Yw("itemoverrideaccount#", groupItem.wJ(l));
            model.Yw("itemoverrideaccountid#", groupItem.wI(l));

            model.Yw("itemcost#", groupItem.y(l));
            model.Yw("itemcustomer#", groupItem.O(l));
            model.Yw("itemcustomerid#", groupItem.K(l));
            model.Yw("itemclass#", groupItem.Q(l));
            model.Yw("itemclassid#", groupItem.G(l));
            model.Yw("itembillablestatus#", BillableStatusConverter.FormatBillableStatus(groupItem.a(l)));
            model.Yw("itemcustomfields#", this.GetCustomFieldXml(model, groupItem.c(l)));
            if (writeRows)
            {
              this.WriteCheckFields(model, check, fields);
              model.Yw("rows@next", nextRows);
              model.Ps();
            }
          }
        }
        else
        {
          // Plain lines take their custom fields from check.Cl(k) and their amount directly from
          // the check.
          model.Yw("itemcustomfields#", this.GetCustomFieldXml(model, check.Cl(k)));
          model.Yw("itemamount#", check.GetItemAmount(k));
          if (writeRows)
          {
            this.WriteCheckFields(model, check, fields);

            model.Yw("rows@next", nextRows);
            model.Ps();
          }
        }
      }
    }

    /// <summary> Reads the Line Item input parameters and sets the Line Item
        /// parameters in the Check QBXML Request. </summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object
		/// for the QBXML request string. </param >
      private void ApplyItemLines(IDocumentModel model, CheckRequest check, FieldSet<string> fields)
      {
         // Get the behavior of each line for no merging
         string[] lineIds = null;
         // groupLines gathers, in mode 1 only, a LineItemRecord for each existing line whose
         // check.Cm(i) is not blank. Input rows for which SyncLineItems returns true are skipped
         // in the main loop. After that loop, every record is written back onto the check with
         // SetItemId.
         LineItemList groupLines = new LineItemList();
         int n = 0;   // number of Line items
         if (GetQbXmlMode() == 1)
         {
            // lineIds is a snapshot of check.CC(i) for the lines present before any row is
            // applied, and the deleteabsentlines step compares it with the ids the request
            // mentioned. Lines added by this request are not in the snapshot, so that step never
            // removes them.
            lineIds = new string[check.B()];
            for (int i = 0; i < check.B(); i++)
            {
               lineIds[i] = check.CC(i);
               if (!StringUtil.wG(check.Cm(i)))
               {
                  // Need to merge Grouped line item
                  LineItemRecord groupLine = new LineItemRecord();
                  groupLine.S(0);
                  groupLine.wh(check.MM());
                  groupLine.wV(check.Cl(i));
                  groupLines.Add(groupLine);
               }
            }
            // In mode 1 the number of rows read is model.Yd("item_behavior"). Other item
            // parameters are read only for indexes below it.
            n = model.Yd("item_behavior");
         }
         else if (GetQbXmlMode() == 0x0)
         {
            IPropertyMap props = model.Pg();
            // In mode 0 the row count is the largest props.Pk value over the keys matching item*.
            // The check's item lines are cleared first, so the rows rebuild them from index 0.
            string[] arrayOfString = props.Pg("item*");
            n = 0;
            for (int i = 0; i < arrayOfString.Length; i++)
            {
               if (props.Pk(arrayOfString[i]) > n)
                  n = props.Pk(arrayOfString[i]);
            }
            check.ClearItemLines();
         }

         // Check every line to see
         // make sure that the lineid of the line to be deleted or update does
         // not refer to a line that has a custom field explicitly set.
         string allLineIds = "";

         // Each row is read by index with model.Ym. lineIndex starts as the row index, which is
         // the target position in mode 0. In mode 1 it is replaced by the position found from the
         // line id or, for ADD, by check.B() taken before check.l() runs.
         for (int i = 0; i < n; i++)
         {
            string itemLineId = model.Ym("itemlineid", i);
            string itemName = model.Ym("itemname", i);
            string itemId = model.Ym("itemid", i);
            string itemDescription = model.Ym("itemdescription", i);
            string itemQuantity = model.Ym("itemquantity", i);
            string itemUnitOfMeasure = model.Ym("itemunitofmeasure", i);
            string itemCost = model.Ym("itemcost", i);
            string itemAmount = model.Ym("itemamount", i);
            string itemCustomer = model.Ym("itemcustomer", i);
            string itemCustomerId = model.Ym("itemcustomerid", i);
            string itemClass = model.Ym("itemclass", i);
            string itemClassId = model.Ym("itemclassid", i);
            string itemTaxCode = model.Ym("itemtaxcode", i);
            string itemTaxCodeId = model.Ym("itemtaxcodeid", i);
            string itemBillableStatus = model.Ym("itembillablestatus", i);
            string itemOverrideAccount = model.Ym("itemoverrideaccount", i);
            string itemOverrideAccountId = model.Ym("itemoverrideaccountid", i);
            string groupName = model.Ym("itemgroup", i);
            string groupId = model.Ym("itemgroupid", i);
            string behavior = model.Ym("item_behavior", i);

            int lineIndex = i;
            if (GetQbXmlMode() == 1)
            {
               int j = 0;
               // Every row read in mode 1 needs a behavior. The first row without one aborts the
               // pass with a QbxmlException, after earlier rows have already changed the check.
               if (StringUtil.wG(behavior))
               {
                  throw new QbxmlException("The item_behavior must be specified for Update items.");
               }

               // Rows naming a group, a group id or a line id are first offered to SyncLineItems
               // together with groupLines; when it returns true, the row gets no further handling
               // here. A row with all three blank never reaches that call.
               if (!(StringUtil.wG(groupName) && StringUtil.wG(groupId) && StringUtil.wG(itemLineId))
                  && this.SyncLineItems(groupLines, 0, model, i))
                  continue;

               // Behavior is compared after ToUpper, so add, Add and ADD match alike. An ADD row
               // is marked with line id "-1", the same marker checked when group records are
               // written back.
               if (behavior.ToUpper().Equals("ADD"))
               {
                  itemLineId = "-1";
                  lineIndex = check.B();
                  check.l();
               }
               else
               {
                  // For any behavior other than ADD, a line id is required and must equal
                  // check.CC(j) for some existing line. The id is also appended to allLineIds with
                  // a trailing comma, so ids A1 then B2 give "A1,B2,".
                  if (!StringUtil.wG(itemLineId))
                  {
                     // Save each lineid of line items in case we need to clear the extra line items
                     allLineIds = allLineIds + itemLineId + ",";

                     // Locate the line item through its line id
                     for (j = 0; j < check.B(); j++)
                     {
                        if (itemLineId.Equals(check.CC(j)))
                        {
                           lineIndex = j;
                           break;
                        }
                     }

                     // The search stops early on a match, so j equals check.B() only when no line
                     // had this id.
                     if (j == check.B())
                     {
                        throw new QbxmlException("The line item of lineid " + itemLineId + " can not be found.");
                     }
                  }
                  else
                  {
                     throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
                  }
               }
               // A DELETE row removes the located line and ignores every other value on the row.
               // Its id is already in allLineIds, so the deleteabsentlines step will not try to
               // remove it again.
               if (behavior.ToUpper().Equals("DELETE"))
               {
                  check.RemoveItemLine(lineIndex);
                  continue;
               }

               if (behavior.ToUpper().Equals("UPDATE"))
               {
                  // Use line item details to replace line item in QuickBooks
                  // Use original value if the new value is null or empty

                  if (groupName == null)
                     groupName = check.Cv(lineIndex);
                  // Only a null group name, group id, item name or item id falls back to the
                  // line's current value. Any other value, including an empty string, is kept as
                  // given.
                  if (groupId == null)
                     groupId = check.Cm(lineIndex);

                  if (itemName == null)
                     itemName = check.GetItemName(lineIndex);
                  if (itemId == null)
                     itemId = check.GetItemSerialNumber(lineIndex);
               }
               // Reached by ADD (with "-1"), by UPDATE, and by any other behavior text whose line
               // id was found. Such other text is applied like UPDATE, but without the null
               // fallbacks above or the amount recalculation below.
               check.SetItemLineId(lineIndex, itemLineId);
            }
            else if (GetQbXmlMode() == 0x0)
            {
               // In mode 0, one check.l() call is made per row, with lineIndex left equal to the
               // row index after ClearItemLines.
               check.l();
            }

            // populate the line item info from data
            bool lineIsGrouped = false;
            // A row naming a group, by name or id, is treated as a group line. Only quantity, unit
            // of measure, and the group name and id are applied, and every other item value on the
            // row is ignored.
            if (!StringUtil.wG(groupName) || !StringUtil.wG(groupId))
            {
               lineIsGrouped = true;
            }
            else if (!StringUtil.wG(itemName) || !StringUtil.wG(itemId))
            {
               lineIsGrouped = false;
            }

            if (!StringUtil.wG(itemQuantity))
            {
               check.SetItemQuantity(lineIndex, itemQuantity);
            }
            if (this.HasRequestValue(itemUnitOfMeasure))
            {
               check.SetItemUnitOfMeasure(lineIndex, itemUnitOfMeasure);
            }
            if (lineIsGrouped)
            {
               if (!StringUtil.wG(groupName))
               {
                  check.SetItemGroupName(lineIndex, groupName);
               }

               if (!StringUtil.wG(groupId))
               {
                  check.SetItemGroupId(lineIndex, groupId);
               }
            }
            else
            {
               if (!StringUtil.wG(itemName))
               {
                  check.SetItemName(lineIndex, itemName);
               }

               if (!StringUtil.wG(itemId))
               {
                  check.SetItemSerialNumber(lineIndex, itemId);
               }
               if (this.HasRequestValue(itemDescription))
               {
                  check.SetItemDescription(lineIndex, itemDescription);
               }
               if (!StringUtil.wG(itemCost))
               {
                  check.SetItemCost(lineIndex, itemCost);
               }
               if (!StringUtil.wG(itemAmount))
               {
                  check.SetItemAmount(lineIndex, itemAmount);
               }
               if (this.HasRequestValue(itemCustomer))
               {
                  check.SetItemCustomerName(lineIndex, itemCustomer);
               }
               if (this.HasRequestValue(itemCustomerId))
               {
                  check.SetItemCustomerId(lineIndex, itemCustomerId);
               }
               if (this.HasRequestValue(itemClass))
               {
                  check.SetItemClassName(lineIndex, itemClass);
               }
               if (this.HasRequestValue(itemClassId))
               {
                  check.SetItemClassId(lineIndex, itemClassId);
               }
               if (this.HasRequestValue(itemTaxCode))
               {
                  check.SetItemTaxCodeName(lineIndex, itemTaxCode);
               }
               if (this.HasRequestValue(itemTaxCodeId))
               {
                  check.SetItemTaxCodeId(lineIndex, itemTaxCodeId);
               }
               if (!StringUtil.wG(itemBillableStatus))
               {
                  check.SetItemBillableStatus(lineIndex, BillableStatusConverter.ParseBillableStatus(itemBillableStatus));
               }
               if (this.HasRequestValue(itemOverrideAccount))
               {
                  check.SetItemOverrideAccountName(lineIndex, itemOverrideAccount);
               }
               if (this.HasRequestValue(itemOverrideAccountId))
               {
                  check.SetItemOverrideAccountId(lineIndex, itemOverrideAccountId);
               }
            }
            // An UPDATE row with no itemamount gets an amount recomputed from the cost and
            // quantity now on the line, after this row's changes. If either parses below zero, the
            // amount is left as is. A cost of 2.5 and a quantity of 4 give FormatAmount(10.0).
            if (GetQbXmlMode() == 1 && behavior.ToUpper().Equals("UPDATE") && StringUtil.wG(itemAmount))
            {
               double itemcost = 0.0;
               double itemquantity = 0.0;
               itemcost = this.ParseAmountOrNegative(check.GetItemCost(lineIndex));
               itemquantity = this.ParseAmountOrNegative(check.GetItemQuantity(lineIndex));
               if (itemcost >= 0.0 && itemquantity >= 0.0)
               {
                  check.SetItemAmount(lineIndex, this.FormatAmount(itemcost * itemquantity));
               }
            }
         }

         if (GetQbXmlMode() == 1)
         {
            // Writes each group record back. A record whose mergedLine.F() is "-1" gets a new line
            // via check.l() and SetItemId at the index taken from check.B() before that call. Any
            // other id is added to allLineIds and applied to the line with the same check.CC
            // value; nothing happens if no line matches.
            for (int k = 0; k < groupLines.U(); k++)
            {
               // add to check line items
               int count = check.B();
               LineItemRecord mergedLine = (LineItemRecord)groupLines.t(k);
               String refLineId = mergedLine.F();
               if (refLineId.Equals("-1"))
               {
                  check.l();
                  check.SetItemId(count, mergedLine.Q());
               }
               else
               {
                  allLineIds = allLineIds + refLineId + ",";
                  int j = 0;
                  for (j = 0; j < count; j++)
                  {
                     if (refLineId.Equals(check.CC(j)))
                     {
                        check.SetItemId(j, mergedLine.Q());
                        break;
                     }
                  }
               }
            }

            // deleteabsentlines is lowercased and searched for checklineitems, so a value such as
            // CheckLineItems,CheckExpenseLines enables both this step and the expense one in
            // ApplyExpenseLines. Each snapshot id not found in allLineIds is then removed from the
            // check, first match only.
            if (GetQbXmlMode() == 1 && !StringUtil.wG(model.Yh("deleteabsentlines")))
            {
               // Users want to delete the line items that are not specified in this update
               String deleteabsentlines = model.Yh("deleteabsentlines").ToLower();
               if (deleteabsentlines.Contains("checklineitems"))
               {
                  for (int i = 0; i < lineIds.Length; i++)
                  {
                     String lineId = lineIds[i];
                     if (((allLineIds.IndexOf(lineId) == -1)))
                     {
                        for (int j = 0; j < check.B(); j++)
                        {
                           if (lineId.Equals(check.CC(j)))
                           {
                              check.RemoveItemLine(j);
                              break;
                           }
                        }
                     }
                  }
               }
            }

            // When rows were read but no item line remains, ClearItemLinesFlag=True is passed to
            // check.lw. ApplyCheckFields still refuses the request if no expense line remains
            // either.
            if (n > 0 && check.B() == 0)
            {
               check.lw("ClearItemLinesFlag=True");
            }
         }
      }

      /// <summary> Reads the Expense Line Item input parameters and sets the Expense 
        /// Line Item parameters in the Check QBXML Request. </summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object
		/// for the QBXML request string. </param >
      private void ApplyExpenseLines(IDocumentModel model, CheckRequest check, FieldSet<string> fields)
      {
         // Get the behavior of each line for no merging
         string[] lineIds = null;
         // Uses the same two-mode scheme as ApplyItemLines, but without group lines or
         // SyncLineItems. In mode 1 the row count is model.Yd("expensebehavior") and the existing
         // line ids are snapshotted. In mode 0 the count is the largest props.Pk value over the
         // expense* keys, and the lines are cleared.
         int n = 0;      // Number of Expense Line items
         if (GetQbXmlMode() == 1)
         {
            lineIds = new string[check.p()];
            for (int i = 0; i < check.p(); i++)
            {
               lineIds[i] = check.O(i);
            }
            n = model.Yd("expensebehavior");
         }
         else if (GetQbXmlMode() == 0x0)
         {
            IPropertyMap props = model.Pg();
            string[] arrayOfString = props.Pg("expense*");
            n = 0;
            for (int i = 0; i < arrayOfString.Length; i++)
            {
               if (props.Pk(arrayOfString[i]) > n)
                  n = props.Pk(arrayOfString[i]);
            }
            check.ClearExpenseLines();
         }

         // Check every line to see
         // make sure that the lineid of the line to be deleted or update does
         // not refer to a line that has a custom field explicitly set.
         string allLineIds = "";

         // Each row is read by index. lineIndex is the row index in mode 0. In mode 1 it is the
         // position found from the expense line id or, for ADD, check.p() taken before
         // AddExpenseLine runs.
         for (int i = 0; i < n; i++)
         {
            string expAccount = model.Ym("expenseaccount", i);
            string expAccountId = model.Ym("expenseaccountid", i);
            string expMemo = model.Ym("expensememo", i);
            string expAmount = model.Ym("expenseamount", i);
            string expBillableStatus = model.Ym("expensebillablestatus", i);
            string expCustomer = model.Ym("expensecustomer", i);
            string expCustomerId = model.Ym("expensecustomerid", i);
            string expClass = model.Ym("expenseclass", i);
            string expClassId = model.Ym("expenseclassid", i);
            string expTaxCode = model.Ym("expensetaxcode", i);
            string expTaxCodeId = model.Ym("expensetaxcodeid", i);
            string expLineId = model.Ym("expenselineid", i);
            string expBehavior = model.Ym("expensebehavior", i);

            int lineIndex = i;
            if (GetQbXmlMode() == 1)
            {
               // A missing behavior aborts the pass in mode 1, and rows before it have already
               // been applied.
               if (StringUtil.wG(expBehavior))
               {
                  throw new QbxmlException("The expensebehavior must be specified for Update items.");
               }

               // ADD rows get line id "-1", and the ToUpper comparison makes the behavior
               // case-insensitive.
               if (expBehavior.ToUpper().Equals("ADD"))
               {
                  expLineId = "-1";
                  lineIndex = check.p();
                  check.AddExpenseLine();
               }
               else
               {
                  // Update and delete rows need an id that equals check.O(j) for an existing line.
                  // The id is recorded in allLineIds, comma-terminated, for the deleteabsentlines
                  // step.
                  if (!StringUtil.wG(expLineId))
                  {
                     // Save each lineid of Expense line items in case we need to clear the extra Expense line items
                     allLineIds = allLineIds + expLineId + ",";

                     // Locate the line item through its line id
                     int j = 0;
                     for (j = 0; j < check.p(); j++)
                     {
                        if (expLineId.Equals(check.O(j)))
                        {
                           lineIndex = j;
                           break;
                        }
                     }

                     if (j == check.p())
                     {
                        throw new QbxmlException("The expense item of lineid " + expLineId + " can not be found.");
                     }
                  }
                  else
                  {
                     throw new QbxmlException("The expenselineid must be specified for update or delete line items.");
                  }
               }
               // DELETE removes the line and ignores the row's values. Every other behavior stores
               // the line id and falls through to the field updates, with no null-fallback step
               // like the item UPDATE path.
               if (expBehavior.ToUpper().Equals("DELETE"))
               {
                  check.RemoveExpenseLine(lineIndex);
                  continue;
               }
               else
               {
                  check.SetExpenseLineId(lineIndex, expLineId);
               }
            }
            else if (GetQbXmlMode() == 0x0)
            {
               check.AddExpenseLine();
            }

            // populate the line item info from data

            if (!StringUtil.wG(expAccount))
            {
               // Each expense field is set only when StringUtil.wG is false for its input or
               // HasRequestValue accepts it, so omitted values leave the line's current ones.
               check.SetExpenseAccountName(lineIndex, expAccount);
            }
            if (!StringUtil.wG(expAccountId))
            {
               check.SetExpenseAccountId(lineIndex, expAccountId);
            }
            if (this.HasRequestValue(expMemo))
            {
               check.SetExpenseMemo(lineIndex, expMemo);
            }
            if (!StringUtil.wG(expAmount))
            {
               check.SetExpenseAmount(lineIndex, expAmount);
            }
            if (!StringUtil.wG(expBillableStatus))
            {
               check.SetExpenseBillableStatus(lineIndex, BillableStatusConverter.ParseBillableStatus(expBillableStatus));
            }
            if (this.HasRequestValue(expCustomer))
            {
               check.SetExpenseCustomerName(lineIndex, expCustomer);
            }
            if (this.HasRequestValue(expCustomerId))
            {
               check.SetExpenseCustomerId(lineIndex, expCustomerId);
            }
            if (this.HasRequestValue(expClass))
            {
               check.SetExpenseClassName(lineIndex, expClass);
            }
            if (this.HasRequestValue(expClassId))
            {
               check.SetExpenseClassId(lineIndex, expClassId);
            }
            if (this.HasRequestValue(expTaxCode))
            {
               check.SetExpenseTaxCodeName(lineIndex, expTaxCode);
            }
            if (this.HasRequestValue(expTaxCodeId))
            {
               check.SetExpenseTaxCodeId(lineIndex, expTaxCodeId);
            }
         }

         // When the lowercased deleteabsentlines contains checkexpenselines, each snapshot expense
         // line whose id the request did not mention is removed. Ids of DELETE rows are already in
         // allLineIds, so those lines are not removed twice.
         if (GetQbXmlMode() == 1 && !StringUtil.wG(model.Yh("deleteabsentlines")))
         {
            // Users want to delete the Expense line items that are not specified in this update
            String deleteabsentlines = model.Yh("deleteabsentlines").ToLower();
            if (deleteabsentlines.Contains("checkexpenselines"))
            {
               for (int i = 0; i < lineIds.Length; i++)
               {
                  String lineId = lineIds[i];
                  if (((allLineIds.IndexOf(lineId) == -1)))
                  {
                     for (int j = 0; j < check.p(); j++)
                     {
                        if (lineId.Equals(check.O(j)))
                        {
                           check.RemoveExpenseLine(j);
                           break;
                        }
                     }
                  }
               }
            }
         }

         // The mode test is repeated here because this block sits outside any mode branch. With
         // rows read and no expense line left, ClearExpenseLinesFlag=True goes to check.lw.
         if (GetQbXmlMode() == 1 && n > 0 && check.p() == 0)
         {
            check.lw("ClearExpenseLinesFlag=True");
         }
      }

      /// <summary> Writes qbXML contents to file if log file parameter for this
		/// action is defined. </summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object 
		/// for the QBXML request string. </param >
      protected internal void LogRequest(IDocumentModel model, CheckRequest check)
      {
         // Logging happens only when StringUtil.wG is false for logfile. The request aggregate is
         // labelled by mode: mode 1 as an update and mode 0 as an add. Any other mode logs
         // StringUtil.mL(this) followed by "request sent" instead of the aggregate. The entry goes
         // out through Logger.I(logfile).e with 3 as its first argument.
         String logfile = model.Yh("logfile");
         if (!StringUtil.wG(logfile))
         {
            String addUpdate = "";
            if (GetQbXmlMode() == 1)
            {
               addUpdate = addUpdate + "Update request:\r\n" + check.GetRequestAggregate() + "\r\n";
            }
            else if (GetQbXmlMode() == 0)
            {
               addUpdate = addUpdate + "Add request:\r\n" + check.GetRequestAggregate() + "\r\n";
           }
            else
            {
               addUpdate = addUpdate + StringUtil.mL(this) + " request sent\r\n";
            }
            Logger.I(logfile).e(3, "\r\n" + addUpdate);
         }
      }

      /// <summary> Writes QuickBooks response to log file if log file parameter 
        /// for this action is defined. </summary>
		/// <param name="model">The data base object of the input parameters
		/// of this request function. </param >
		/// <param name="check">The qbXMLMsgs object
		/// for the QBXML request string. </param >
      protected internal void AddCheckCustomFields(IDocumentModel model, CheckRequest check)
      {
         // Only writes the response aggregate to the logfile, when one is given. ApplyOutputItems
         // calls this method before writing rows, while ApplyCustomFields calls the base class's
         // method instead.
         String logfile = model.Yh("logfile");
         if (!StringUtil.wG(logfile))
         {
            Logger.I(logfile).e(3, "\r\nResponse:\r\n" + check.GetResponseAggregate());
         }
      }

      /// <summary>
      /// Output names written by WriteCheckFields. The address entries use the same empty prefix
      /// that WriteCheckFields passes to ExtractAddressFields, and the custom field entries are
      /// appended from QbRequestWriter.CustomFieldOutputSpec.
      /// </summary>
      public static readonly string CheckOutputSpec = "" +
         "<output name=id                                 desc='ID of the Check.'/>" +
         "<output name=account                          desc='The name of the account that funds are being drawn from.'/>" +
         "<output name=accountid                        desc='The id of the account that funds are being drawn from.'/>" +
         "<output name=amount                           desc='Amount of the transaction.'/>" +
         "<output name=memo                             desc='Date when payment is due.'/>" +
         "<output name=payee                            desc='The name of the payee for the Check.'/>" +
         "<output name=payeeid                          desc='The id of the payee for the Check.'/>" +
         "<output name=referencenumber                  desc='Reference number for the transaction.'/>" +
         "<output name=istobeprinted                    desc='Boolean indicating whether or not the transaction is to be printed.'/>" +
         "<output name=date                             desc='Date of the transaction.'/>" +
         "<output name=txnnumber                        desc='The transaction number.'/>" +
         "<output name=timecreated                      desc='The time the check was created.'/>" +
         "<output name=timemodified                     desc='The time the check was modified.'/>" +
         "<output name=currencyname                     desc='The name of the type of currency being used.'/>" +
         "<output name=currencyid                       desc='The unique id of the type of currency being used.'/>" +
         "<output name=exchangerate                     desc='Indicates the exchange rate for the transaction.' />" +
         "<output name=istaxincluded                    desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
         QbRequestWriter.BuildAddressOutputDefault("", "Check") +
         QbRequestWriter.CustomFieldOutputSpec;

      /// <summary>
      /// Output names written by WriteItemLines, plus itemcount, which WriteCheckFields writes.
      /// Group members reuse these names, so a group shows up as several rows rather than as extra
      /// fields.
      /// </summary>
      public static readonly string ItemOutputSpec = "" +
         "<output name=itemcount                         desc='The count of line items.'/>" +
         "<output name=itemname#                       desc='The item name.'/>" +
         "<output name=itemid#                         desc='The item id.'/>" +
         "<output name=itemgroup#                      desc='Item group name. Reference to a group of line items this item is part of.'/>" +
         "<output name=itemgroupid#                    desc='Item group id. Reference to a group of line items this item is part of.'/>" +
         "<output name=itemdescription#                desc='A description of the item.'/>" +
         "<output name=itemquantity#                   desc='The quantity of items or item group.'/>" +
         "<output name=itemtaxcode#                    desc='Sales tax information for this item.'/>" +
         "<output name=itemtaxcodeid#                  desc='Sales tax information for this item.'/>" +
         "<output name=itemamount#                     desc='Total amount for this item.'/>" +
         "<output name=itemunitofmeasure#              desc='Unit of measure describing the Quantity.'/>" +
         "<output name=itemcost#                       desc='Unit cost for item.'/>" +
         "<output name=itemcustomer#                   desc='The name of the customer who ordered the item.'/>" +
         "<output name=itemcustomerid#                 desc='The id of the customer who ordered the item.'/>" +
         "<output name=itemclass#                      desc='The class name of this item.'/>" +
         "<output name=itemclassid#                    desc='The class id of this item.'/>" +
         "<output name=itemoverrideaccount#            desc='An account which will override the default account for the line item.' />" +
         "<output name=itemoverrideaccountid#          desc='An account which will override the default account for the line item.' />" +
         "<output name=itemlineid#                     desc='The line id of the item. This lineId can be used to update this item.'/>" +
         "<output name=itembillablestatus#             desc='Billing status of this item.'/>" +
         QbRequestWriter.ItemCustomFieldsOutputSpec;

      /// <summary>
      /// Output names written by WriteExpenseLines, plus expenseitemcount, which comes from
      /// WriteCheckFields.
      /// </summary>
      public static readonly string ExpenseOutputSpec = "" +
         "<output name=expenseitemcount                   desc='The number of expense items associated with the Check.'/>" +
         "<output name=expensememo#                     desc='A memo for this expense line.'/> " +
         "<output name=expenseaccount#                  desc='The account that this expense line is being charged to.'/> " +
         "<output name=expenseaccountid#                desc='The account that this expense line is being charged to.'/> " +
         "<output name=expenseamount#                   desc='The total amount of this expense line.'/> " +
         "<output name=expensebillablestatus#           desc='The billing status of this expense line.'/> " +
         "<output name=expensecustomer#                 desc='The customer associated with this expense line.'/> " +
         "<output name=expensecustomerid#               desc='The customer associated with this expense line.'/> " +
         "<output name=expenseclass#                    desc='The class name of this expense.'/> " +
         "<output name=expenseclassid#                  desc='The class name of this expense.'/> " +
         "<output name=expensetaxcode#                  desc='Sales tax information for this item.'/> " +
         "<output name=expensetaxcodeid#                desc='Sales tax information for this item.'/> " +
         "<output name=expenselineid#                   desc='The line id of this item. The lineId can be used to update this item.'/> " +
         QbRequestWriter.ExpenseCustomFieldOutputSpec;
   }
}
