/*
 * Shared journal-entry logic on top of QbRequestWriter. ApplyHeaderFields and ApplyLineItems copy
 * request inputs into an ItemProxy, ApplyCustomFields attaches custom fields, and the WriteOutput
 * methods read the proxy back into request outputs. Behavior branches on GetQbXmlMode: mode 0
 * builds every line fresh, while mode 1 edits the proxy's existing lines through lineid and
 * linebehavior. Priority 0 marks a debit line and 1 a credit line, and output treats any non-zero
 * priority as credit. LogRequest and LogResponse return early when StringUtil.wG holds for the
 * logfile input.
 */
using System;

namespace QuickBooksRequests
{
  internal class JournalEntryBase : QbRequestWriter
  {
    /// <summary>
    /// Output field list for the info block. The '#' names are written once per line by
    /// WriteLineOutput, and QbRequestWriter's custom-field outputs are appended at the end.
    /// </summary>
    public static string OutputSpec = "<output name=id                         desc='The journal entry ID.'/><output name=referencenumber          desc='The reference number of the journal entry.'/><output name=date                     desc='The transaction date.'/><output name=adjustment               desc='Indicates whether this Journal Entry is an adjustment or not.'/><output name=debitlinecount           desc='Number of debit lines.'/><output name=creditlinecount          desc='Number of credit lines.'/><output name=lineid#                  desc='Line Id of a credit line or debit line.'/><output name=linetype#                desc='Type of line. Credit or Debit.'/><output name=lineaccount#             desc='Account name of a credit line or debit line.'/><output name=lineaccountid#           desc='Account id of a credit line or debit line.'/><output name=lineamount#              desc='Amount of a credit line or debit line.'/><output name=lineentityname#          desc='Entity name of a credit line or debit line.'/><output name=lineentityid#            desc='Entity id of a credit line or debit line.'/><output name=linememo#                desc='Memo for a credit line or debit line.'/><output name=lineclass#               desc='Class name of a credit line or debit line.'/><output name=lineclassid#             desc='Class id of a credit line or debit line.'/><output name=linetaxitem#             desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/><output name=linetaxitemid#           desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/><output name=linestatus#              desc='Billing status of a credit line or debit line.'/><output name=firstcreditaccount       desc='The first credit account in the JournalEntry lines.'/><output name=firstcreditamount        desc='The first credit amount in the JournalEntry lines.'/><output name=firstcreditmemo          desc='The first credit memo in the JournalEntry lines.'/><output name=firstcreditentityname    desc='The first credit entity name in the JournalEntry lines.'/><output name=firstcreditentityid      desc='The first credit entity Id in the JournalEntry lines.'/><output name=firstdebitaccount        desc='The first debit account in the JournalEntry lines.'/><output name=firstdebitamount         desc='The first debit account in the JournalEntry lines.'/><output name=firstdebitmemo           desc='The first debit memo in the JournalEntry lines.'/><output name=firstdebitentityname     desc='The first debit entity name in the JournalEntry lines.'/><output name=firstdebitentityid       desc='The first debit entity id in the JournalEntry lines.'/><output name=timecreated              desc='The time the JournalEntry was created.'/><output name=timemodified             desc='The time the JournalEntry was modified.'/><output name=currencyname             desc='The name of the type of currency being used.'/><output name=currencyid               desc='The unique id of the type of currency being used.'/><output name=exchangerate             desc='Indicates the exchange rate for the transaction.' /><output name=ishomecurrencyadjustment desc='Whether this Journal Entry is a home currency adjustment.' /><output name=txnnumber                desc='The transaction number.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" + QbRequestWriter.CustomFieldOutputSpec;

    /// <summary>
    /// Concatenates five spec fragments. Parts 1 and 3, the lineid# and linebehavior# inputs, are
    /// non-empty only when GetQbXmlMode returns 1, since only that mode acts on them to match, edit
    /// or delete existing lines.
    /// </summary>
    protected internal virtual string InputSpec()
    {
      string[] parts = new string[5]{ "<input name=date                desc='The transaction date.'/><input name=adjustment               desc='Indicates whether this Journal Entry is an adjustment or not.' values='NotSet,IsAdjustment,IsNotAdjustment'/><input name=referencenumber          desc='Reference number.'/><input name=currencyname             desc='The name of the type of currency being used.'/><input name=currencyid               desc='The unique id of the type of currency being used.'/><input name=exchangerate             desc='Indicates the exchange rate for the transaction.' /><input name=ishomecurrencyadjustment desc='Whether this Journal Entry is a home currency adjustment.' />", null, null, null, null };
      string lineIdSpec;
      if (this.GetQbXmlMode() != 1)
        lineIdSpec = "";
      else
        lineIdSpec = "<input name=lineid#            desc='Line Id of a credit line. This lineId can be used to update this item.'/>";
      parts[1] = lineIdSpec;
      parts[2] = "<input name=linetype#                desc='Type of line. Credit or Debit.' values='Credit,Debit' /><input name=lineaccount#             desc='Account name of a credit line or debit line. This must exist in QuickBooks (in Chart of Accounts).'/><input name=lineaccountid#           desc='Account id of a credit line or debit line. This must exist in QuickBooks (in Chart of Accounts).'/><input name=lineamount#              desc='Amount of a credit line or debit line. Total amount of the Debit lines should be equal to the total amount of the Credit lines. Enter in the form of dollars and cents (i.e. 1.00).' /><input name=lineentityname#          desc='Entity name of a credit line or debit line. This must exist in QuickBooks.'/><input name=lineentityid#            desc='Entity id of a credit line or debit line. This must exist in QuickBooks.'/><input name=linememo#                desc='Memo for a credit line or debit line.'/><input name=lineclass#               desc='Class name of a credit line or debit line.'/><input name=lineclassid#             desc='Class id of a credit line or debit line.'/><input name=linetaxitem#             desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/><input name=linetaxitemid#           desc='A sales-tax item is used to calculate a single sales tax that is collected at a specified rate and paid to a single agency.'/>";
      string lineBehaviorSpec;
      if (this.GetQbXmlMode() != 1)
        lineBehaviorSpec = "";
      else
        lineBehaviorSpec = "<input name=linebehavior#          desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>";
      parts[3] = lineBehaviorSpec;
      parts[4] = "<input name=linestatus#              desc='Billing status of a credit line or debit line.' values='EMPTY,BILLABLE,NOTBILLABLE,HASBEENBILLED' /><input name=firstcreditaccount       desc='The first credit account in the JournalEntry lines.'/><input name=firstcreditamount        desc='The first credit amount in the JournalEntry lines.'/><input name=firstcreditmemo          desc='The first credit memo in the JournalEntry lines.'/><input name=firstcreditentityname    desc='The first credit entity name in the JournalEntry lines.'/><input name=firstcreditentityid      desc='The first credit entity Id in the JournalEntry lines.'/><input name=firstdebitaccount        desc='The first debit account in the JournalEntry lines.'/><input name=firstdebitamount         desc='The first debit account in the JournalEntry lines.'/><input name=firstdebitmemo           desc='The first debit memo in the JournalEntry lines.'/><input name=firstdebitentityname     desc='The first debit entity name in the JournalEntry lines.'/><input name=firstdebitentityid       desc='The first debit entity id in the JournalEntry lines.'/>";
      return string.Concat(parts);
    }

    /// <summary>
    /// Each header input is applied only when Yh returns non-null for it, so an absent input leaves
    /// the proxy's value as it was. Any exception is rethrown wrapped in QbxmlException.
    /// </summary>
    protected internal void ApplyHeaderFields(IDocumentModel request, ItemProxy entry)
    {
      try
      {
        if (request.Yh("referencenumber") != null)
          entry.SetDefaultStatus(request.Yh("referencenumber"));
        if (request.Yh("date") != null)
          entry.SetDefaultKind(this.FormatIsoDate(request.Yh("date")));
        if (request.Yh("adjustment") != null)
        {
          // Matching is exact and case-sensitive: 'NotSet' gives revision 0, 'IsAdjustment' 1 and
          // 'IsNotAdjustment' 2. Any other text leaves the revision unset. WriteHeaderOutput maps
          // these numbers back to the same strings.
          if (request.Yh("adjustment").Equals("NotSet"))
            entry.SetRevision(0);
          else if (request.Yh("adjustment").Equals("IsAdjustment"))
            entry.SetRevision(1);
          else if (request.Yh("adjustment").Equals("IsNotAdjustment"))
            entry.SetRevision(2);
        }
        // When ishomecurrencyadjustment is given, the currencyid, currencyname and exchangerate
        // inputs are all skipped.
        if (request.Yh("ishomecurrencyadjustment") != null)
          entry.Translate("IsHomeCurrencyAdjustment=" + request.Yh("ishomecurrencyadjustment"));
        else
        {
          if (request.Yh("currencyid") != null)
            entry.Translate("CurrencyId=" + request.Yh("currencyid"));
          if (request.Yh("currencyname") != null)
            entry.Translate("CurrencyName=" + request.Yh("currencyname"));
          // This return only skips the exchange rate, which is the method's last step.
          if (request.Yh("exchangerate") == null)
            return;
          entry.Translate("ExchangeRate=" + request.Yh("exchangerate"));
        }
      }
      catch (Exception ex)
      {
        throw new QbxmlException(ex);
      }
    }

    /// <summary>
    /// First picks which request lines to apply and validates them, then applies them in one shared
    /// loop. lineIndexes holds the request indexes to apply and lineCount how many of them; the
    /// final loop walks only those entries. Indexed line inputs and the first* inputs must not be
    /// combined, and every rule breach throws QbxmlException.
    /// </summary>
    protected internal void ApplyLineItems(IDocumentModel request, ItemProxy entry)
    {
      int lineCount = 0;
      string[] existingLineIds = null;
      int requestedCount = 0;
      int[] lineIndexes = null;
      // This is true only when StringUtil.wG holds for every listed input. It is false as soon as
      // any one of them fails that test.
      bool firstInputsEmpty = StringUtil.wG(request.Yh("")) && StringUtil.wG(request.Yh("")) && StringUtil.wG(request.Yh("")) && StringUtil.wG(request.Yh("")) && StringUtil.wG(request.Yh("")) && StringUtil.wG(request.Yh("firstdebitentityid")) && StringUtil.wG(request.Yh("firstdebitaccount")) && StringUtil.wG(request.Yh("firstdebitamount")) && StringUtil.wG(request.Yh("firstdebitmemo")) && StringUtil.wG(request.Yh("firstdebitentityname"));
      // Indexed linebehavior inputs combined with first* inputs are rejected up front, in every
      // mode.
      if (request.Yd("linebehavior") > 0 && !firstInputsEmpty)
        throw new QbxmlException("Unable to process the request. Please specify either the LineAggregate or the FirstCredit and FirstDebit inputs, but not both.");
      if (this.GetQbXmlMode() == 1)
      {
        // In mode 1 the linebehavior count picks the path. Zero edits the existing first debit and
        // first credit lines from the first* inputs. Any other count validates each indexed line
        // against the proxy's current lines.
        requestedCount = request.Yd("linebehavior");
        // This path only changes existing lines, never adds or removes any. lineCount stays 0, so
        // the shared loop below does nothing.
        if (requestedCount == 0)
        {
          int creditIndex = -1;
          int debitIndex = -1;
          // Finds the first line with priority 0 (debit) and the first with priority 1 (credit),
          // stopping once both are found. A kind with no matching line keeps -1, and its first*
          // values are skipped.
          for (int index = 0; index < entry.GetItemCount() && (debitIndex <= -1 || creditIndex <= -1); ++index)
          {
            if (entry.GetItemPriority(index) == 0 && debitIndex == -1)
              debitIndex = index;
            else if (entry.GetItemPriority(index) == 1 && creditIndex == -1)
              creditIndex = index;
          }
          if (!StringUtil.wG(request.Yh("")) && creditIndex > -1)
            entry.SetItemValue(creditIndex, request.Yh(""));
          if (!StringUtil.wG(request.Yh("")) && creditIndex > -1)
          {
            string amount = request.Yh("");
            if (!StringUtil.wG(amount))
            {
              int dotIndex = amount.IndexOf(".");
              if (dotIndex < 0)
              {
                amount += ".00";
              }
              else
              {
                for (int digits = amount.Length - 1 - dotIndex; digits < 2; ++digits)
                  amount += "0";
              }
              entry.SetItemLabel(creditIndex, amount);
            }
          }
          if (!StringUtil.wG(request.Yh("firstdebitaccount")) && debitIndex > -1)
            entry.SetItemValue(debitIndex, request.Yh("firstdebitaccount"));
          if (!StringUtil.wG(request.Yh("firstdebitamount")) && debitIndex > -1)
          {
            string amount = request.Yh("firstdebitamount");
            if (!StringUtil.wG(amount))
            {
              // Pads to at least two decimals. '12' becomes '12.00'. For '12.5', the dot is at 2
              // and the length is 4, so 4 - 1 - 2 = 1 digit follows it; one '0' is added, giving
              // '12.50'. '12.345' is left unchanged.
              int dotIndex = amount.IndexOf(".");
              if (dotIndex < 0)
              {
                amount += ".00";
              }
              else
              {
                for (int digits = amount.Length - 1 - dotIndex; digits < 2; ++digits)
                  amount += "0";
              }
              entry.SetItemLabel(debitIndex, amount);
            }
          }
        }
        else
        {
          // existingLineIds snapshots the proxy's line aliases before anything changes. As a
          // result, each lineid is checked against the lines as they stood before this request,
          // and an unknown id fails before any line is modified.
          lineIndexes = new int[requestedCount];
          existingLineIds = new string[entry.GetItemCount()];
          for (int index = 0; index < entry.GetItemCount(); ++index)
            existingLineIds[index] = entry.GetItemAlias(index);
          for (int index = 0; index < requestedCount; ++index)
          {
            string behavior = request.Ym("linebehavior", index);
            // Behavior matching is case-insensitive. An ADD needs a linetype, and any other
            // behavior value needs a lineid that matches one of the snapshot aliases.
            if (behavior.ToUpper().Equals("ADD"))
            {
              string lineType = request.Ym("linetype", index);
              if (StringUtil.wG(lineType))
                throw new QbxmlException("The linetype must be specified to Add line items.");
              lineIndexes[lineCount++] = index;
            }
            else
            {
              string lineId = request.Ym("lineid", index);
              if (StringUtil.wG(lineId))
                throw new QbxmlException("The lineid must be specified to Update/Delete line items.");
              int position = 0;
              while (position < existingLineIds.Length)
              {
                if (existingLineIds[position].Equals(lineId))
                {
                  lineIndexes[lineCount++] = index;
                  // Clearing lineId marks it as found, so the check after the loop throws only for
                  // ids with no match.
                  lineId = "";
                  break;
                }
                else
                  ++position;
              }
              if (!lineId.Equals(""))
                throw new QbxmlException("The lineid of line item " + lineId + " can not be found.");
            }
          }
        }
      }
      else if (this.GetQbXmlMode() == 0)
      {
        // In mode 0 the linetype count picks the path. Zero, with some first* input present,
        // builds one credit line and one debit line from those inputs; otherwise indexed lines are
        // required.
        requestedCount = request.Yd("linetype");
        if (requestedCount == 0 && !firstInputsEmpty)
        {
          entry.AddItem();
          entry.AddItem();
          entry.SetItemPriority(0, 1);
          entry.SetItemPriority(1, 0);
          if (!StringUtil.wG(request.Yh("")))
            entry.SetItemValue(0, request.Yh(""));
          if (!StringUtil.wG(request.Yh("")))
            entry.SetItemDetail(0, request.Yh(""));
          if (!StringUtil.wG(request.Yh("")))
            entry.SetItemTag(0, request.Yh(""));
          if (!StringUtil.wG(request.Yh("")))
            entry.SetItemTitle(0, request.Yh(""));
          if (!StringUtil.wG(request.Yh("")))
          {
            string amount = request.Yh("");
            if (!StringUtil.wG(amount))
            {
              int dotIndex = amount.IndexOf(".");
              if (dotIndex < 0)
              {
                amount += ".00";
              }
              else
              {
                for (int digits = amount.Length - 1 - dotIndex; digits < 2; ++digits)
                  amount += "0";
              }
              entry.SetItemLabel(0, amount);
            }
          }
          if (!StringUtil.wG(request.Yh("firstdebitaccount")))
            entry.SetItemValue(1, request.Yh("firstdebitaccount"));
          if (!StringUtil.wG(request.Yh("firstdebitmemo")))
            entry.SetItemDetail(1, request.Yh("firstdebitmemo"));
          if (!StringUtil.wG(request.Yh("firstdebitentityid")))
            entry.SetItemTag(1, request.Yh("firstdebitentityid"));
          if (!StringUtil.wG(request.Yh("firstdebitentityname")))
            entry.SetItemTitle(1, request.Yh("firstdebitentityname"));
          if (!StringUtil.wG(request.Yh("firstdebitamount")))
          {
            string amount = request.Yh("firstdebitamount");
            if (!StringUtil.wG(amount))
            {
              int dotIndex = amount.IndexOf(".");
              if (dotIndex < 0)
              {
                amount += ".00";
              }
              else
              {
                for (int digits = amount.Length - 1 - dotIndex; digits < 2; ++digits)
                  amount += "0";
              }
              entry.SetItemLabel(1, amount);
            }
          }
        }
        else
        {
          // Execution reaches this point when the linetype count is non-zero or every first* input
          // is empty. Supplying both sources, or neither, is rejected.
          if (!firstInputsEmpty)
            throw new QbxmlException("Unable to support the insert. Please specify either the ItemAggregate column or the First* columns, but not both.");
          if (requestedCount == 0)
            throw new QbxmlException("The line items must be specified.");
          lineIndexes = new int[requestedCount];
          for (int index = 0; index < requestedCount; ++index)
          {
            string lineType = request.Ym("linetype", index);
            if (StringUtil.wG(lineType))
              throw new QbxmlException("The linetype must be specified to Add line items.");
            lineIndexes[lineCount++] = index;
            // Each indexed line needs a linetype and at least one of lineaccount or lineaccountid,
            // judged by StringUtil.wG. The first failing index throws before the proxy is touched.
            if (StringUtil.wG(request.Ym("lineaccount", index)) && StringUtil.wG(request.Ym("lineaccountid", index)))
              throw new QbxmlException("Either the lineaccount or the lineaccountid must be provided.");
          }
          // Existing lines are cleared only after every index has passed validation. The loop
          // below then appends one line per index, so position equals index.
          entry.ClearItems();
        }
      }
      for (int index = 0; index < lineCount; ++index)
      {
        string account = request.Ym("lineaccount", lineIndexes[index]);
        // Only 'debit' and 'credit' are recognized, in any case, giving 0 and 1. In mode 1 with no
        // linetype, -1 is used so the line keeps its current priority.
        int lineType = 0;
        if (!StringUtil.wG(request.Ym("linetype", lineIndexes[index])))
        {
          string type = request.Ym("linetype", lineIndexes[index]);
          if (type.ToLower().Equals("debit"))
            lineType = 0;
          else if (type.ToLower().Equals("credit"))
            lineType = 1;
        }
        else if (this.GetQbXmlMode() == 1)
          lineType = -1;
        string accountId = request.Ym("lineaccountid", lineIndexes[index]);
        string amount = request.Ym("lineamount", lineIndexes[index]);
        string memo = request.Ym("linememo", lineIndexes[index]);
        string className = request.Ym("lineclass", lineIndexes[index]);
        string classId = request.Ym("lineclassid", lineIndexes[index]);
        string entityName = request.Ym("lineentityname", lineIndexes[index]);
        string entityId = request.Ym("lineentityid", lineIndexes[index]);
        string taxItem = request.Ym("linetaxitem", lineIndexes[index]);
        string taxItemId = request.Ym("linetaxitemid", lineIndexes[index]);
        string lineId = request.Ym("lineid", lineIndexes[index]);
        string status = request.Ym("linestatus", lineIndexes[index]);
        string behavior = request.Ym("linebehavior", lineIndexes[index]);
        // position starts at index, which points at the line appended in mode 0. Mode 1 replaces
        // it for an ADD and for a matched lineid.
        int position = index;
        if (this.GetQbXmlMode() == 1)
        {
          // An ADD appends a new line at the end and gives it alias '-1'. For any other behavior,
          // the line is located by alias again on each pass, because an earlier DELETE shifts the
          // positions of later lines.
          if (behavior.ToUpper().Equals("ADD"))
          {
            lineId = "-1";
            position = entry.GetItemCount();
            entry.AddItem();
          }
          else if (!StringUtil.wG(lineId))
          {
            int existing = 0;
            while (existing < entry.GetItemCount())
            {
              if (lineId.Equals(entry.GetItemAlias(existing)))
              {
                position = existing;
                break;
              }
              else
                ++existing;
            }
          }
          if (behavior.ToUpper().Equals("DELETE"))
          {
            // A deleted line receives no further fields, and continue moves straight to the next
            // request line.
            entry.RemoveItem(position);
            continue;
          }
          else
            entry.SetItemAlias(position, lineId);
        }
        else if (this.GetQbXmlMode() == 0)
          entry.AddItem();
        if (!StringUtil.wG(account))
          entry.SetItemValue(position, account);
        if (!StringUtil.wG(accountId))
          entry.SetItemKey(position, accountId);
        if (this.HasRequestValue(memo))
          entry.SetItemDetail(position, memo);
        if (!StringUtil.wG(amount))
        {
          // This uses the same two-decimal padding as the first* amounts: '7' becomes '7.00' and
          // '7.5' becomes '7.50'.
          int dotIndex = amount.IndexOf(".");
          if (dotIndex < 0)
          {
            amount += ".00";
          }
          else
          {
            for (int digits = amount.Length - 1 - dotIndex; digits < 2; ++digits)
              amount += "0";
          }
          entry.SetItemLabel(position, amount);
        }
        // Status text is converted with BillableStatusConverter.ParseBillableStatus.
        // WriteLineOutput formats it back with FormatBillableStatus.
        if (!StringUtil.wG(status))
          entry.SetItemIndex(position, BillableStatusConverter.ParseBillableStatus(status));
        if (this.HasRequestValue(entityName))
          entry.SetItemTitle(position, entityName);
        if (this.HasRequestValue(entityId))
          entry.SetItemTag(position, entityId);
        if (this.HasRequestValue(className))
          entry.SetItemNote(position, className);
        if (this.HasRequestValue(classId))
          entry.SetItemOwner(position, classId);
        if (this.HasRequestValue(taxItem))
          entry.SetItemComment(position, taxItem);
        if (this.HasRequestValue(taxItemId))
          entry.SetItemRemark(position, taxItemId);
        // A value of -1 occurs only in mode 1 without a linetype; in that case the line's existing
        // priority is kept.
        if (lineType != -1)
          entry.SetItemPriority(position, lineType);
      }
      // This check runs after all mode-1 edits, including deletions, so a request that removes
      // every line is refused.
      if (this.GetQbXmlMode() == 1 && entry.GetItemCount() == 0)
        throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
    }

    /// <summary>
    /// IncludeRetElements is set first. When customfield_name inputs exist, Apply is called with
    /// GetDefaultFlag before the merges, and again after them if at least one name passed
    /// StringUtil.wG.
    /// </summary>
    protected internal void ApplyCustomFields(IDocumentModel request, ItemProxy entry)
    {
      int fieldCount = request.Yd("customfield_name");
      bool hasFields = false;
      entry.Translate("IncludeRetElements=TxnID,EditSequence,DataExtRet");
      if (fieldCount > 0)
        entry.Apply(entry.GetDefaultFlag());
      for (int index = 0; index < fieldCount; ++index)
      {
        string name = request.Ym("customfield_name", index);
        if (!StringUtil.wG(name))
        {
          string value = request.Ym("customfield_value", index);
          // A missing value is merged as an empty string rather than skipping the field.
          if (value == null)
            value = "";
          entry.Merge(name, value);
          hasFields = true;
        }
      }
      // If no name was usable, the second Apply call is skipped.
      if (!hasFields)
        return;
      entry.Apply(entry.GetDefaultFlag());
    }

    protected internal void WriteOutput(IDocumentModel request, ItemProxy entry)
    {
      this.WriteOutputWith(request, entry, new FieldSet<string>());
    }

    protected internal void WriteOutputWith(IDocumentModel request, ItemProxy entry, FieldSet<string> fields)
    {
      this.WriteOutputItems(request, entry, "", fields);
    }

    /// <summary>
    /// outputitem picks the output shape. Any value other than 'lineitem', including none, writes
    /// the header and all lines, logs the response, and then calls Yw for rows@next and Ps once.
    /// With 'lineitem', WriteLineOutput writes the header with each line and calls Ps after each
    /// one. Exceptions are wrapped in QbxmlException.
    /// </summary>
    protected internal void WriteOutputItems(IDocumentModel request, ItemProxy entry, string nextRows, FieldSet<string> fields)
    {
      try
      {
        string outputItem = request.Yh("outputitem");
        if (outputItem == null || !outputItem.Equals("lineitem"))
        {
          this.WriteHeaderOutput(request, entry, fields);
          this.WriteLineOutput(request, entry, false, nextRows, fields);
          this.LogResponse(request, entry);
          request.Yw("rows@next", nextRows);
          request.Ps();
        }
        else
          this.WriteLineOutput(request, entry, true, nextRows, fields);
      }
      catch (Exception ex)
      {
        throw new QbxmlException(ex);
      }
    }

    /// <summary>
    /// Each header value is written when fields.B() returns 0 or when fields contains its element
    /// name, such as TxnID or RefNumber. The adjustment value is written regardless of fields.
    /// </summary>
    private void WriteHeaderOutput(IDocumentModel request, ItemProxy entry, FieldSet<string> fields)
    {
      int fieldCount = fields.B();
      if (fieldCount == 0 || fields.Contains("TxnID"))
        request.Yw("id", entry.GetDefaultFlag());
      if (fieldCount == 0 || fields.Contains("RefNumber"))
        request.Yw("referencenumber", entry.GetDefaultStatus());
      if (fieldCount == 0 || fields.Contains("CurrencyRef"))
      {
        request.Yw("currencyid", entry.Translate("CurrencyId"));
        request.Yw("currencyname", entry.Translate("CurrencyName"));
      }
      if (fieldCount == 0 || fields.Contains("ExchangeRate"))
        request.Yw("exchangerate", entry.Translate("ExchangeRate"));
      if (fieldCount == 0 || fields.Contains("IsHomeCurrencyAdjustment"))
        request.Yw("ishomecurrencyadjustment", entry.Translate("IsHomeCurrencyAdjustment"));
      if (fieldCount == 0 || fields.Contains("TxnNumber"))
        request.Yw("txnnumber", entry.Translate("TransactionNumber"));
      if (fieldCount == 0 || fields.Contains("EditSequence"))
        request.Yw("editsequence", entry.Translate("EditSequence"));
      // Reverses the revision mapping in ApplyHeaderFields; a revision outside 0 to 2 writes no
      // adjustment.
      if (entry.GetRevision() == 0)
        request.Yw("adjustment", "NotSet");
      else if (entry.GetRevision() == 1)
        request.Yw("adjustment", "IsAdjustment");
      else if (entry.GetRevision() == 2)
        request.Yw("adjustment", "IsNotAdjustment");
      if (fieldCount == 0 || fields.Contains("JournalCreditLine") || fields.Contains("JournalDebitLine"))
      {
        int creditCount = 0;
        int debitCount = 0;
        // Priority 0 counts as a debit and every other value as a credit, the same split
        // DebitOrCredit uses.
        for (int index = 0; index < entry.GetItemCount(); ++index)
        {
          if (entry.GetItemPriority(index) == 0)
            ++debitCount;
          else
            ++creditCount;
        }
        request.Yw("creditlinecount", "" + creditCount);
        request.Yw("debitlinecount", "" + debitCount);
      }
      // The date and timestamps are skipped when StringUtil.wG holds for their values.
      if ((fieldCount == 0 || fields.Contains("TxnDate")) && !StringUtil.wG(entry.GetDefaultKind()))
        request.Yw("date", entry.GetDefaultKind());
      if ((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringUtil.wG(entry.Translate("TimeCreated")))
        request.Yw("timecreated", entry.Translate("TimeCreated"));
      if ((fieldCount == 0 || fields.Contains("TimeModified")) && !StringUtil.wG(entry.Translate("TimeModified")))
        request.Yw("timemodified", entry.Translate("TimeModified"));
      // Custom fields are read from entry.GetDefaultMode(), the same value LogResponse writes as
      // the response.
      this.AddCustomFieldsFromXml(request, entry.GetDefaultMode());
    }

    /// <summary>
    /// Walks every line. The first debit line and the first credit line also fill the first*
    /// outputs, and every line writes the '#' outputs. With rowPerLine, the header is written again
    /// and Ps is called after each line.
    /// </summary>
    private void WriteLineOutput(IDocumentModel request, ItemProxy entry, bool rowPerLine, string nextRows, FieldSet<string> fields)
    {
      bool firstDebit = true;
      bool firstCredit = true;
      for (int index = 0; index < entry.GetItemCount(); ++index)
      {
        // firstDebit and firstCredit turn false after their first match, so later lines of the
        // same kind fill only the '#' outputs.
        if (entry.GetItemPriority(index) == 0 && firstDebit)
        {
          request.Yw("firstdebitaccount", entry.GetItemValue(index));
          request.Yw("firstdebitamount", entry.GetItemLabel(index));
          request.Yw("firstdebitmemo", entry.GetItemDetail(index));
          request.Yw("firstdebitentityname", entry.GetItemTitle(index));
          request.Yw("firstdebitentityid", entry.GetItemTag(index));
          firstDebit = false;
        }
        else if (entry.GetItemPriority(index) == 1 && firstCredit)
        {
          request.Yw("firstcreditaccount", entry.GetItemValue(index));
          request.Yw("firstcreditamount", entry.GetItemLabel(index));
          request.Yw("firstcreditmemo", entry.GetItemDetail(index));
          request.Yw("firstcreditentityname", entry.GetItemTitle(index));
          request.Yw("firstcreditentityid", entry.GetItemTag(index));
          firstCredit = false;
        }
        request.Yw("linetype#", this.DebitOrCredit(entry.GetItemPriority(index)));
        request.Yw("lineid#", entry.GetItemAlias(index));
        request.Yw("lineentityname#", entry.GetItemTitle(index));
        request.Yw("lineentityid#", entry.GetItemTag(index));
        request.Yw("linememo#", entry.GetItemDetail(index));
        request.Yw("lineamount#", entry.GetItemLabel(index));
        request.Yw("lineaccount#", entry.GetItemValue(index));
        request.Yw("lineaccountid#", entry.GetItemKey(index));
        request.Yw("lineclass#", entry.GetItemNote(index));
        request.Yw("lineclassid#", entry.GetItemOwner(index));
        request.Yw("linetaxitem#", entry.GetItemComment(index));
        request.Yw("linetaxitemid#", entry.GetItemRemark(index));
        request.Yw("linestatus#", BillableStatusConverter.FormatBillableStatus(entry.GetItemIndex(index)));
        if (rowPerLine)
        {
          this.WriteHeaderOutput(request, entry, fields);
          request.Yw("rows@next", nextRows);
          request.Ps();
        }
      }
    }

    /// <summary>
    /// Priority 0 maps to 'Debit' and every other value to 'Credit'.
    /// </summary>
    protected internal string DebitOrCredit(int lineType)
    {
      if (lineType == 0)
        return "Debit";
      else
        return "Credit";
    }

    /// <summary>
    /// Returns without logging when StringUtil.wG holds for the logfile input. The label depends on
    /// GetQbXmlMode: 1 gives 'Update request' and 0 gives 'Add request', each followed by
    /// entry.GetDefaultTitle(). Any other mode logs StringUtil.mL(this) followed by 'request sent'.
    /// </summary>
    protected internal void LogRequest(IDocumentModel request, ItemProxy entry)
    {
      string logFile = request.Yh("logfile");
      if (StringUtil.wG(logFile))
        return;
      string message = "";
      if (this.GetQbXmlMode() == 1)
        message = message + "Update request:\r\n" + entry.GetDefaultTitle() + "\r\n";
      else if (this.GetQbXmlMode() == 0)
        message = message + "Add request\r\n" + entry.GetDefaultTitle() + "\r\n";
      else
        message = message + StringUtil.mL(this) + " request sent\r\n";
      Logger.I(logFile).e(3, "\r\n" + message);
    }

    /// <summary>
    /// Logs entry.GetDefaultMode() under a 'Response:' heading, with the same logfile condition as
    /// LogRequest.
    /// </summary>
    protected internal void LogResponse(IDocumentModel request, ItemProxy entry)
    {
      string logFile = request.Yh("logfile");
      if (StringUtil.wG(logFile))
        return;
      Logger.I(logFile).e(3, "\r\nResponse:\r\n" + entry.GetDefaultMode());
    }
  }
}
