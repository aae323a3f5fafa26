/*
 * Maps sales order data in both directions between a document model of named and indexed values
 * and a SettingsFacade order. On the read side, WriteRecords logs the response and then uses the
 * outputitem value to pick a layout: one row per line item, one row per linked transaction, or a
 * single row. The single row holds the header fields together with the indexed item and link
 * values, filled by WriteTransactionFields, WriteLinkedTransactions and WriteLineItems and
 * committed by AddRow. On the write side, ApplyRequestFields copies header inputs onto the order,
 * and ApplyLineItemChanges builds the line items. When GetQbXmlMode returns 0 it appends fresh
 * lines; when it returns 1 it applies ADD, DELETE and UPDATE behaviors by line id.
 * OutputDescriptions and GetInputDescriptions list the names that are written and read, and the
 * input list varies with the same mode.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using System.Collections.Generic;

namespace QuickBooksRequests
{
  /// <summary>
  /// Members it calls through this without declaring them, such as GetQbXmlMode, FormatIsoDate,
  /// ExtractAddressFields, SyncLineItems and the custom field helpers, come from QbRequestWriter or
  /// its own base types, so their behavior is defined there.
  /// </summary>
  class SalesOrderMapper : QbRequestWriter
  {
    /// <summary>
    /// Built once, when the type is initialized, from literal tag runs and the base type's builders
    /// for billing, shipping and custom fields. Names ending in # stand for per-line values that
    /// WriteLineItems and WriteLinkedTransactions set for each item or link, such as itemname# or
    /// transactionid#. The other names are single per-transaction values written by
    /// WriteTransactionFields.
    /// </summary>
    public static string OutputDescriptions = @"<output name=referencenumber           desc='Transaction reference number.'/><output name=id                      desc='Transaction ID.'/><output name=customername            desc='Customer name this transaction is recorded under.'/><output name=customerid              desc='Customer id this transaction is recorded under.'/><output name=date                    desc='Transaction date.'/><output name=shipmethod                 desc='Shipping method.'/><output name=shipmethodid               desc='Shipping method.'/><output name=shipdate                desc='Shipping date.'/><output name=memo                    desc='Memo regarding this transaction.'/><output name=fob                     desc='Freight on board.' /><output name=totalamount             desc='Total amount for this transaction.'/><output name=message                 desc='A reference to a predefined message that will appear to the customer.'/><output name=messageid               desc='A reference to a predefined message that will appear to the customer.'/><output name=salesrep            desc='Reference to (initials of) sales rep.'/><output name=salesrepid              desc='Reference to (initials of) sales rep.'/><output name=class                   desc='A reference to the class of transaction.'/><output name=classid                 desc='A reference to the class of transaction.'/>"
    + QbRequestWriter.BuildAddressOutputTags("billing", "SalesOrder", "billing ")
    + QbRequestWriter.BuildAddressOutputTags("shipping", "SalesOrder", "shipping ")
    + @"<output name=subtotal                desc='Gross subtotal. This doesnt include tax/amount already paid.'/><output name=tax                     desc='Total sales tax applied to this transaction.'/><output name=taxitem                 desc='The agency or group sales tax is paid to.'/><output name=taxitemid               desc='The agency or group sales tax is paid to.'/><output name=taxpercent              desc='Percentage charged for sales tax.'/><output name=itemcount               desc='The count of line items.'/><output name=itemid#                 desc='Item id.'/><output name=itemname#               desc='Item name.'/><output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/><output name=itemratepercent#        desc='A markup or discount percentage.'/><output name=itemclass#              desc='Reference to the class of the item.'/><output name=itemclassid#            desc='Reference to the class of the item.'/><output name=iteminvoicedamount#     desc='The amount of this sales order line that has been invoiced.'/><output name=itemmanuallyclosed#     desc='Manually closed of the item.'/><output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/><output name=itemgroup#              desc='Item group name. Reference to a group of line items this item is part of.'/><output name=itemgroupid#            desc='Item group id. Reference to a group of line items this item is part of.'/><output name=itemdescription#        desc='Item description.'/><output name=itemquantity#           desc='Item quantity.'/><output name=itemrate#               desc='Item rate.'/><output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/><output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/><output name=itemtaxcode#            desc='Sales tax information for this item (taxable or non-taxable).'/><output name=itemtaxcodeid#          desc='Sales tax information for this item (taxable or non-taxable).'/><output name=iteminventorysiteid#    desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><output name=iteminventorysitename#  desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><output name=itemserialnumber#       desc='The serial number of this item. This needs QBXML version at least 11.0.'/><output name=itemlotnumber#          desc='The lot number of this item. This needs QBXML version at least 11.0.'/>"
    + QbRequestWriter.ItemCustomFieldsOutputSpec
    + @"<output name=itemamount#             desc='Total amount for this item.'/><output name=transactionid#          desc='ID of a linked transaction.'/><output name=transactiontype#        desc='Type of a linked transaction.'/><output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/><output name=transactionlinktype#     desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/><output name=transactionamount#       desc='Amount of a linked transaction.'/><output name=transactiondate#         desc='Date of a linked transaction.'/><output name=template                 desc='Template used by this transaction.'/><output name=templateid               desc='Template used by this transaction.'/><output name=ponumber                 desc='Purchase Order number.'/><output name=txnnumber                desc='The transaction number.'/><output name=terms                    desc='Payment terms.'/><output name=termsid                  desc='Payment terms.'/><output name=other                    desc='Pre-defined QuickBooks Custom Field.' /><output name=duedate                  desc='Date when payment is due.'/><output name=includelinkedtxns        desc='Indicates whether to include linked transactions in the response.'/><output name=customertaxcode          desc='The tax code specific to this customer.'/><output name=customertaxcodeid        desc='The tax code specific to this customer.'/><output name=istobeprinted            desc='Whether this invoice is to be printed.'/><output name=istobeemailed            desc='Whether this invoice is to be emailed.'/><output name=ismanuallyclosed         desc='Whether this Sales Order is manually closed.'/><output name=isfullyinvoiced          desc='Whether this Sales Order is fully invoiced.'/><output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><output name=timecreated              desc='The time the Sales Order was created.'/><output name=timemodified             desc='The time the Sales Order was modified.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>"
    + QbRequestWriter.CustomFieldOutputSpec;

    /// <summary>
    /// Builds the input list on each call rather than once, because four entries depend on
    /// GetQbXmlMode. Mode 1 adds ismanuallyclosed, itemlineid#, item_behavior# and
    /// itemmanuallyclosed#, the inputs that ApplyRequestFields and the update path of
    /// ApplyLineItemChanges read. Any other mode leaves them out of the list.
    /// </summary>
    protected internal virtual string GetInputDescriptions()
    {
      string _genAuto = "";

      // Each mode-dependent piece contributes an empty string when its test fails, so the
      // remaining tags still join in order: header inputs first, then addresses, memo and
      // references, then the per-item inputs ending with customFieldMode.
      _genAuto = @"<input name=ponumber                  desc='Purchase Order number.'/><input name=terms                     desc='Terms of payment, predefined within QuickBooks (Terms List).'/><input name=termsid                   desc='Terms of payment, predefined within QuickBooks (Terms List).'/><input name=duedate                   desc='Date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/><input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.'/><input name=istobeprinted             desc='Whether this invoice is to be printed.' /><input name=istobeemailed             desc='Whether this invoice is to be emailed.'/><input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/><input name=other                     desc='Pre-defined QuickBooks Custom Field.' /><input name=fob                       desc='Freight on board.' /><input name=taxitem                   desc='The agency or group sales tax is paid to.'/><input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>"
        + (this.GetQbXmlMode() == 1 ? @"<input name=ismanuallyclosed          desc='Whether this Sales Order is manually closed.' />" : "")
        + @"<input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/><input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/><input name=shipmethodid                 desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/><input name=shipdate                  desc='Shipping date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>"
        + QbRequestWriter.BuildAddressInputTags("billing", "SalesOrder", "billing ")
        + QbRequestWriter.BuildAddressInputTags("shipping", "SalesOrder", "shipping ")
        + @"<input name=memo                      desc='Memo regarding this transaction.'/><input name=message                   desc='Message to customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/><input name=messageid                 desc='Message to customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/><input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/><input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/><input name=class                     desc='A reference to the class of transaction.'/><input name=classid                   desc='A reference to the class of transaction.'/><input name=template                  desc='Template used by this transaction.'/><input name=templateid                desc='Template used by this transaction.'/><input name=itemname#                 desc='The name of the item. The item must exist in QuickBooks (in Item list).'/>"
        + (this.GetQbXmlMode() == 1 ? @"<input name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" : "")
        + (this.GetQbXmlMode() == 1 ? @"<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "")
        + @"<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QBXML Version 7.0 or higher.'/><input name=itemratepercent#          desc='A markup or discount percentage.'/><input name=itemclass#                desc='Reference to the class of the item.'/><input name=itemclassid#              desc='Reference to the class of the item.'/>"
        + (this.GetQbXmlMode() == 1 ? @"<input name=itemmanuallyclosed#      desc='Manually closed of the item.' />" : "")
        + @"<input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/><input name=itemgroupid#              desc='Item group id. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/><input name=itemdescription#          desc='Item description.'/><input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/><input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/><input name=itemrate#                 desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/><input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/><input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/><input name=itemserialnumber#         desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/><input name=itemlotnumber#            desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/><input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/><input name=itemtaxcodeid#            desc='Item tax code id.'/><input name=itempricelevel#           desc='Item price level name. This must exist in QuickBooks (Price Level list).'/><input name=itempricelevelid#         desc='Item price level id. This must exist in QuickBooks (Price Level list).'/><input name=itemquantity#             desc='Item quantity.'/><input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";

      return _genAuto;
    }

    /// <summary>
    /// Pushes indexed customfield_name and customfield_value pairs onto the order, then hands off
    /// to AddSalesOrderCustomFields whatever happened before. For example, with two names where the
    /// second is empty, only the first pair is written, b becomes true and a second Refresh follows
    /// it.
    /// </summary>
    protected internal void AddCustomFields(IDocumentModel model, SettingsFacade order)
    {
      // The number of indexed names bounds the loop; zero skips both the first Refresh and the
      // loop, leaving b false.
      int firstSpot = model.GetValueCount("customfield_name");
      bool b = false;

      // Sets IncludeRetElements through Transform's name=value form before either Refresh below
      // can run, so the setting is in place for them.
      order.Transform("IncludeRetElements=TxnID,EditSequence,DataExtRet");

      // Refresh is given the order's current prefix and only runs when at least one name index
      // exists.
      if (firstSpot > 0)
        order.Refresh(order.GetPrefix());

      for (int i = 0; i < firstSpot; i++)
      {
        string field_name = model.GetIndexedValue("customfield_name", i);

        // An index with a null or empty name is skipped entirely, so its value is never read and
        // nothing is replaced.
        if (!StringUtil.IsNullOrEmpty(field_name))
        {
          string field_value = model.GetIndexedValue("customfield_value", i);

          // A missing value becomes an empty string, so ReplaceValue always receives a non-null
          // argument for a named field.
          field_value = (field_value != null) ? field_value : "";

          order.ReplaceValue(field_name, field_value);
          b = true;
        }
      }

      // The second Refresh follows only when at least one pair was actually written in the loop.
      if (b)
        order.Refresh(order.GetPrefix());

      this.AddSalesOrderCustomFields(model, order);
    }

    /// <summary>
    /// Passes an empty FieldSet, which WriteTransactionFields treats as a request for every header
    /// field because its count is zero.
    /// </summary>
    protected internal void ProcessSalesOrders(IDocumentModel model, SettingsFacade order)
    {
      this.ProcessWithFields(model, order, new FieldSet<string>());
    }

    /// <summary>
    /// Uses an empty nextRows marker, so every row written below gets an empty rows@next value.
    /// </summary>
    protected internal void ProcessWithFields(IDocumentModel model, SettingsFacade order, FieldSet<string> fields)
    {
      this.WriteRecords(model, order, "", fields);
    }

    /// <summary>
    /// Chooses the row layout from outputitem: lineitem writes one row per line and per group
    /// member, and linkedtxn writes one row per linked transaction, each repeating the header
    /// fields. Any other or missing value writes a single row. Every exception, including one
    /// raised by the logging call, is rethrown wrapped in QbxmlException.
    /// </summary>
    protected internal void WriteRecords(IDocumentModel model, SettingsFacade order, string nextRows, FieldSet<string> fields)
    {
      try
      {
        // The response is logged before any field is read; LogResponse writes nothing unless a
        // logfile value is set.
        this.LogResponse(model, order);
        string outputitem = model.GetValue("outputitem");

        // Equals is case sensitive, so a value such as LineItem does not match here and falls
        // through to the single-row branch.
        if (!StringUtil.IsNullOrEmpty(outputitem) && outputitem.Equals("lineitem"))
        {
          this.WriteLineItems(model, order, true, nextRows, fields);
        }
        else if (!StringUtil.IsNullOrEmpty(outputitem) && outputitem.Equals("linkedtxn"))
        {
          this.WriteLinkedTransactions(model, order, true, nextRows, fields);
        }
        else
        {
          // Header fields are set first, then links and items with rowPerItem false, so those two
          // methods only set indexed values and add no rows of their own.
          this.WriteTransactionFields(model, order, fields);
          this.WriteLinkedTransactions(model, order, false, nextRows, fields);
          this.WriteLineItems(model, order, false, nextRows, fields);

          // The rows@next value and this one AddRow close the single row that collects everything
          // set above.
          model.SetValue("rows@next", nextRows);
          model.AddRow();
        }
      }
      catch (Exception e)
      {
        throw new QbxmlException(e);
      }
    }

    /// <summary>
    /// Copies header values from the order into the model. Each block runs when fields is empty
    /// (lvl 0) or contains that element's name. For example, a set holding only RefNumber and Memo
    /// writes referencenumber and memo, plus the two values written with no check:
    /// includelinkedtxns and the custom fields from AddCustomFieldsFromXml. Several blocks set an
    /// id and a name from one element, such as customerid and customername from CustomerRef.
    /// </summary>
    private void WriteTransactionFields(IDocumentModel model, SettingsFacade order, FieldSet<string> fields)
    {
      // A count of zero means no filter, so every conditional block below runs.
      int lvl = fields.GetCount();

      if (lvl == 0 || fields.Contains("TxnID"))
        model.SetValue("id", order.GetPrefix());
      if (lvl == 0 || fields.Contains("RefNumber"))
        model.SetValue("referencenumber", order.GetSuffix());
      if (lvl == 0 || fields.Contains("CustomerRef"))
      {
        model.SetValue("customerid", order.GetOwner());
        model.SetValue("customername", order.GetAuthor());
      }
      // Date, ship date and due date are also skipped when the order's value is null or empty,
      // even if the element is requested.
      if ((lvl == 0 || fields.Contains("TxnDate")) && (!StringUtil.IsNullOrEmpty(order.GetBadge())))
        model.SetValue("date", order.GetBadge());

      if ((lvl == 0 || fields.Contains("ShipDate")) && (!StringUtil.IsNullOrEmpty(order.GetContext())))
        model.SetValue("shipdate", order.GetContext());

      if ((lvl == 0 || fields.Contains("DueDate")) && (!StringUtil.IsNullOrEmpty(order.GetHost())))
        model.SetValue("duedate", order.GetHost());

      if (lvl == 0 || fields.Contains("Other"))
        model.SetValue("other", order.GetSelection());

      // includelinkedtxns is written on every call regardless of the filter, from IsEnabled
      // formatted by StringUtil.FormatBool.
      model.SetValue("includelinkedtxns", StringUtil.FormatBool(order.IsEnabled()));

      if (lvl == 0 || fields.Contains("ShipMethodRef"))
      {
        model.SetValue("shipmethodid", order.GetScript());
        model.SetValue("shipmethod", order.GetLocale());
      }
      if (lvl == 0 || fields.Contains("Memo"))
        model.SetValue("memo", order.GetCurrentName());

      // fob is keyed to the BillAddress element name in the filter, so it is only written when
      // BillAddress is requested or the filter is empty.
      if (lvl == 0 || fields.Contains("BillAddress"))
        model.SetValue("fob", order.Transform("FOB"));

      if (lvl == 0 || fields.Contains("SalesRepRef"))
      {
        model.SetValue("salesrepid", order.GetSeparator());
        model.SetValue("salesrep", order.GetTemplate());
      }
      if (lvl == 0 || fields.Contains("ClassRef"))
      {
        model.SetValue("classid", order.Transform("ClassId"));
        model.SetValue("class", order.Transform("ClassName"));
      }
      if (lvl == 0 || fields.Contains("PONumber"))
        model.SetValue("ponumber", order.GetFilter());

      if (lvl == 0 || fields.Contains("TermsRef"))
      {
        model.SetValue("termsid", order.GetBanner());
        model.SetValue("terms", order.GetIcon());
      }
      if (lvl == 0 || fields.Contains("TemplateRef"))
      {
        model.SetValue("templateid", order.Transform("TemplateId"));
        model.SetValue("template", order.Transform("TemplateName"));
      }

      // Values read through Transform pass a bare setting name, while ApplyRequestFields writes
      // the same settings as name=value strings.
      if (lvl == 0 || fields.Contains("CurrencyRef"))
      {
        model.SetValue("currencyid", order.Transform("CurrencyId"));
        model.SetValue("currencyname", order.Transform("CurrencyName"));
      }
      if (lvl == 0 || fields.Contains("ExchangeRate"))
        model.SetValue("exchangerate", order.Transform("ExchangeRate"));

      if (lvl == 0 || fields.Contains("IsTaxIncluded"))
        model.SetValue("istaxincluded", order.Transform("IsTaxIncluded"));

      if (lvl == 0 || fields.Contains("IsToBeEmailed"))
        model.SetValue("istobeemailed", order.Transform("IsToBeEmailed"));

      if (lvl == 0 || fields.Contains("TotalAmountInHomeCurrency"))
        model.SetValue("totalamountinhomecurrency", order.Transform("TotalAmountInHomeCurrency"));

      if (lvl == 0 || fields.Contains("SalesTaxTotal"))
        model.SetValue("tax", order.GetSignature());

      if (lvl == 0 || fields.Contains("ItemSalesTaxRef"))
      {
        model.SetValue("taxitemid", order.GetFooter());
        model.SetValue("taxitem", order.GetTrailer());
      }
      if (lvl == 0 || fields.Contains("SalesTaxPercentage"))
        model.SetValue("taxpercent", order.Transform("SalesTaxPercentage"));

      if (lvl == 0 || fields.Contains("CustomerSalesTaxCodeRef"))
      {
        model.SetValue("customertaxcodeid", order.Transform("CustomerSalesTaxId"));
        model.SetValue("customertaxcode", order.Transform("CustomerSalesTaxName"));
      }
      if (lvl == 0 || fields.Contains("TxnNumber"))
        model.SetValue("txnnumber", order.Transform("TransactionNumber"));

      // Transform is called twice for each time stamp, once for the emptiness test and once for
      // the value that is stored.
      if ((lvl == 0 || fields.Contains("TimeCreated")) && (!StringUtil.IsNullOrEmpty(order.Transform("TimeCreated"))))
        model.SetValue("timecreated", order.Transform("TimeCreated"));

      if ((lvl == 0 || fields.Contains("TimeModified")) && (!StringUtil.IsNullOrEmpty(order.Transform("TimeModified"))))
        model.SetValue("timemodified", order.Transform("TimeModified"));

      // isfullyinvoiced and istobeprinted use the bool's ToString, giving True or False, unlike
      // includelinkedtxns, which goes through FormatBool.
      if (lvl == 0 || fields.Contains("IsFullyInvoiced"))
        model.SetValue("isfullyinvoiced", order.IsLoaded().ToString());

      if (lvl == 0 || fields.Contains("IsManuallyClosed"))
      {
        // Maps the selected index to text: 0 gives Not Set, 1 True, 2 False, and 3 its digit. Any
        // other index leaves ismanuallyclosed unset. ApplyRequestFields stores 1 or 2 through
        // SelectIndex for the same setting.
        switch (order.GetSelectedIndex())
        {
          case 0:
            model.SetValue("ismanuallyclosed", "Not Set");
            break;

          case 1:
            model.SetValue("ismanuallyclosed", "True");
            break;

          case 2:
            model.SetValue("ismanuallyclosed", "False");
            break;

          case 3:
            model.SetValue("ismanuallyclosed", order.GetSelectedIndex().ToString());
            break;
        }
      }
      if (lvl == 0 || fields.Contains("IsToBePrinted"))
        model.SetValue("istobeprinted", order.IsDirty().ToString());

      // When both IsToBeEmailed blocks run, this one runs last and sets istobeemailed again. It
      // parses the GetSortKey text, the same text LogResponse writes, with a fresh QueueBridge,
      // and turns EnforceMaxLength off before handing it that text.
      if (lvl == 0 || fields.Contains("IsToBeEmailed"))
      {
        QueueBridge _templateColumn = new QueueBridge();
        _templateColumn.TransformText("EnforceMaxLength=False");
        _templateColumn.SetBegin(order.GetSortKey());
        model.SetValue("istobeemailed", _templateColumn.Query("IsToBeEmailed"));
      }
      // Addresses are unpacked by ExtractAddressFields from the order's description and caption
      // under billing and shipping prefixes. These match the prefixes passed to
      // BuildAddressOutputTags.
      if (lvl == 0 || fields.Contains("BillAddress"))
        this.ExtractAddressFields(model, "billing", order.GetDescription());

      if (lvl == 0 || fields.Contains("ShipAddress"))
        this.ExtractAddressFields(model, "shipping", order.GetCaption());

      // itemcount is written again by WriteLineItems, which runs after this method in the
      // single-row layout.
      if (lvl == 0 || fields.Contains("SalesOrderLineRet"))
        model.SetValue("itemcount", order.GetItemCount().ToString());

      if (lvl == 0 || fields.Contains("Subtotal"))
        model.SetValue("subtotal", order.GetHeader());

      if (lvl == 0 || fields.Contains("TotalAmount"))
        model.SetValue("totalamount", order.GetTitle());

      if (lvl == 0 || fields.Contains("CustomerMsgRef"))
      {
        model.SetValue("messageid", order.GetPath());
        model.SetValue("message", order.GetVersion());
      }
      // transactioncount is the same count that WriteLinkedTransactions loops over.
      if (lvl == 0 || fields.Contains("LinkedTxn"))
      {
        int linkCount = order.GetSourceCount();
        model.SetValue("transactioncount", linkCount.ToString());
      }
      if (lvl == 0 || fields.Contains("EditSequence"))
        model.SetValue("editsequence", order.Transform("EditSequence"));

      // Custom fields are read from the response text on every call, independent of the field
      // filter.
      this.AddCustomFieldsFromXml(model, order.GetSortKey());
    }

    /// <summary>
    /// Sets the indexed transaction values for each link from the order's Source accessors at index
    /// i. With rowPerItem true, each link becomes its own row carrying a fresh copy of the header
    /// fields. For example, three links give three rows. Zero links give none, so a linkedtxn
    /// request on an order without links adds no row at all.
    /// </summary>
    private void WriteLinkedTransactions(IDocumentModel model, SettingsFacade order, bool rowPerItem, string nextRows, FieldSet<string> fields)
    {
      // GetSourceCount is evaluated on each pass, while WriteLineItems reads its item count only
      // once.
      for (int i = 0; i < order.GetSourceCount(); i++)
      {
        model.SetValue("transactionid#", order.GetSourceKind(i));

        // transactiondate# is only set when the order's value is non-empty.
        if (!StringUtil.IsNullOrEmpty(order.GetSourceUrl(i)))
          model.SetValue("transactiondate#", order.GetSourceUrl(i));

        model.SetValue("transactionlinktype#", order.GetSourceTitle(i));
        model.SetValue("transactionreferencenumber#", order.GetSourceLabel(i));
        model.SetValue("transactiontype#", order.GetSourceOwner(i));
        model.SetValue("transactionamount#", order.GetSourceName(i));

        if (rowPerItem)
        {
          // Header fields are rewritten before each AddRow, so every row is complete on its own.
          this.WriteTransactionFields(model, order, fields);
          model.SetValue("rows@next", nextRows);
          model.AddRow();
        }
      }
    }

    /// <summary>
    /// Walks the order's lines and sets the indexed item values for each one. A line with a
    /// non-empty group tag is expanded through a LineItemRecord into the group line followed by its
    /// member lines. With rowPerItem true, every plain line, group line and member line is
    /// committed as its own row with the header repeated. For example, one plain line plus a group
    /// of two members give four rows.
    /// </summary>
    private void WriteLineItems(IDocumentModel model, SettingsFacade order, bool rowPerItem, string nextRows, FieldSet<string> fields)
    {
      // The count is read once, so the loop covers exactly the lines present on entry.
      int icnt = order.GetItemCount();

      model.SetValue("itemcount", icnt.ToString());

      for (int i = 0; i < icnt; i++)
      {
        model.SetValue("itemid#", order.GetItemPath(i));
        model.SetValue("itemname#", order.GetItemNote(i));

        // itemlineid# comes from GetItemName, the accessor ApplyLineItemChanges matches line ids
        // against.
        model.SetValue("itemlineid#", order.GetItemName(i));

        model.SetValue("itemgroup#", order.GetItemTag(i));
        model.SetValue("itemgroupid#", order.GetItemRange(i));

        model.SetValue("itemquantity#", order.GetItemKind(i));

        // A trailing percent sign is stripped, so 12.5% is written as 12.5; a null or empty rate
        // is written unchanged.
        string itemrate = order.GetItemUrl(i);

        if (!StringUtil.IsNullOrEmpty(itemrate) && itemrate.EndsWith("%"))
          itemrate = itemrate.Substring(0, itemrate.Length - 1);

        model.SetValue("itemrate#", itemrate);

        model.SetValue("itemother1#", order.GetItemSource(i));
        model.SetValue("itemother2#", order.GetItemScope(i));
        model.SetValue("itemdescription#", order.GetItemValue(i));
        model.SetValue("itemtaxcode#", order.GetItemGroup(i));
        model.SetValue("itemtaxcodeid#", order.GetItemComment(i));

        model.SetValue("itemunitofmeasure#", order.GetItemOwner(i));
        model.SetValue("itemratepercent#", order.GetItemLabel(i));
        model.SetValue("itemclass#", order.GetItemToken(i));
        model.SetValue("itemclassid#", order.GetItemFormat(i));
        model.SetValue("iteminvoicedamount#", order.GetItemMode(i));

        // Inventory site, serial and lot values use an indexed LineItems path built from i, such
        // as LineItems[2].SerialNumber for the third line.
        model.SetValue("iteminventorysiteid#", order.Transform("LineItems[" + i + "].InventorySiteId"));
        model.SetValue("iteminventorysitename#", order.Transform("LineItems[" + i + "].InventorySiteName"));
        model.SetValue("itemserialnumber#", order.Transform("LineItems[" + i + "].SerialNumber"));
        model.SetValue("itemlotnumber#", order.Transform("LineItems[" + i + "].LotNumber"));

        // The unit of measure set values use another indexing form, LineItems.OverrideUOMSetId[i],
        // with the index placed on the property rather than on LineItems.
        model.SetValue("ItemUOMSetListID#", order.Transform("LineItems.OverrideUOMSetId[" + i + "]"));
        model.SetValue("ItemUOMSetFullName#", order.Transform("LineItems.OverrideUOMSetName[" + i + "]"));

        // Weight codes map 0 to NotSet, 1 to True, 2 to False and any other number to its digits.
        // ApplyLineItemChanges stores 1 or 2 when itemmanuallyclosed is given.
        int manuallyClosed = order.GetItemWeight(i);
        if (manuallyClosed == 0)
        {
          model.SetValue("itemmanuallyclosed#", "NotSet");
        }
        else if (manuallyClosed == 1)
        {
          model.SetValue("itemmanuallyclosed#", "True");
        }
        else if (manuallyClosed == 2)
        {
          model.SetValue("itemmanuallyclosed#", "False");
        }
        else
        {
          model.SetValue("itemmanuallyclosed#", manuallyClosed.ToString());
        }

        // A non-empty group tag selects the group expansion; GetItemTag is read again here after
        // itemgroup# was set from it above.
        string itemgp = order.GetItemTag(i);

        if (!StringUtil.IsNullOrEmpty(itemgp))
        {
          // The record is set up with index 5, the order's group key and this line's title text,
          // the same setup ApplyLineItemChanges uses. It then supplies the group amount and its
          // member lines.
          LineItemRecord groupLine = new LineItemRecord();

          groupLine.SetIndex(5);
          groupLine.SetHeader(order.GetGroupKey());
          groupLine.SetSummary(order.GetItemTitle(i));

          // For a group, the amount comes from the record's caption, and the custom fields are
          // extracted from the title text using the customFieldMode value.
          model.SetValue("itemamount#", groupLine.GetCaption());
          model.SetValue("itemcustomfields#", this.ExtractDataExtXml(model, order.GetItemTitle(i), true, model.GetValue("customFieldMode")));

          // The group line is committed before its members, so it comes before them in the output.
          if (rowPerItem)
          {
            this.WriteTransactionFields(model, order, fields);
            model.SetValue("rows@next", nextRows);
            model.AddRow();
          }

          // Each member overwrites the item values set for the group line, and takes the group
          // name and id from the record rather than from the order.
          for (int k = 0; k < groupLine.GetLineCount(); k++)
          {
            model.SetValue("itemamount#", groupLine.GetLineAmount(k));
            model.SetValue("itemid#", groupLine.GetLineItemId(k));
            model.SetValue("itemname#", groupLine.GetLineItemName(k));

            model.SetValue("itemlineid#", groupLine.GetLineId(k));

            model.SetValue("itemgroup#", groupLine.GetGroupName());
            model.SetValue("itemgroupid#", groupLine.GetGroupId());

            model.SetValue("itemquantity#", groupLine.GetLineQuantity(k));

            // Member rates get the same percent stripping as plain lines.
            itemrate = groupLine.GetLineRate(k);

            if (!StringUtil.IsNullOrEmpty(itemrate) && itemrate.EndsWith("%"))
              itemrate = itemrate.Substring(0, itemrate.Length - 1);

            model.SetValue("itemrate#", itemrate);

            model.SetValue("itemother1#", groupLine.GetLineOther1(k));
            model.SetValue("itemother2#", groupLine.GetLineOther2(k));
            model.SetValue("itemdescription#", groupLine.GetLineDescription(k));
            model.SetValue("itemtaxcode#", groupLine.GetItemGroup(k));
            model.SetValue("itemtaxcodeid#", groupLine.GetLineTaxCodeId(k));

            model.SetValue("itemunitofmeasure#", groupLine.GetLineUnitOfMeasure(k));
            model.SetValue("itemratepercent#", groupLine.GetItemIcon(k));
            model.SetValue("itemclass#", groupLine.GetLineClass(k));
            model.SetValue("itemclassid#", groupLine.GetLineClassId(k));
            model.SetValue("itemIsGetPrintItemsInGroup#", groupLine.IsReady().ToString());
            // Cleared so that members do not repeat the invoiced amount set for the group line
            // above.
            model.SetValue("iteminvoicedamount#", "");

            // Member codes come from GetItemWidth and use the same mapping as the line codes
            // above.
            manuallyClosed = groupLine.GetItemWidth(k);
            if (manuallyClosed == 0)
            {
              model.SetValue("itemmanuallyclosed#", "NotSet");
            }
            else if (manuallyClosed == 1)
            {
              model.SetValue("itemmanuallyclosed#", "True");
            }
            else if (manuallyClosed == 2)
            {
              model.SetValue("itemmanuallyclosed#", "False");
            }
            else
            {
              model.SetValue("itemmanuallyclosed#", manuallyClosed.ToString());
            }
            // Member custom fields come from each member's own XML rather than from the group's
            // title text.
            model.SetValue("itemcustomfields#", (this.GetCustomFieldXml(model, groupLine.GetLineXml(k))));

            if (rowPerItem)
            {
              this.WriteTransactionFields(model, order, fields);
              model.SetValue("rows@next", nextRows);
              model.AddRow();
            }
          }
        }
        else
        {
          // Plain lines take their custom fields from the title text and their amount from
          // GetItemHint, the accessor that ApplyLineItemChanges writes amounts to.
          model.SetValue("itemcustomfields#", (this.GetCustomFieldXml(model, order.GetItemTitle(i))));
          model.SetValue("itemamount#", order.GetItemHint(i));

          if (rowPerItem)
          {
            this.WriteTransactionFields(model, order, fields);
            model.SetValue("rows@next", nextRows);
            model.AddRow();
          }
        }
      }
    }

    /// <summary>
    /// Copies header inputs from the model onto the order. Most inputs are applied whenever they
    /// are not null, so an empty string is still passed on, while istobeprinted and
    /// ismanuallyclosed are skipped when null or empty. Dates go through FormatIsoDate first, and
    /// settings without a dedicated setter go through Transform as name=value strings. Any
    /// exception is wrapped in QbxmlException.
    /// </summary>
    protected internal void ApplyRequestFields(IDocumentModel model, SettingsFacade order)
    {
      try
      {
        if (model.GetValue("referencenumber") != null)
          order.SetPrefix(model.GetValue("referencenumber"));

        // Each date is normalized by FormatIsoDate before it is stored; GetInputDescriptions lists
        // the input formats offered.
        if (model.GetValue("date") != null)
          order.SetBadge(this.FormatIsoDate(model.GetValue("date")));

        if (model.GetValue("shipdate") != null)
          order.SetContext(this.FormatIsoDate(model.GetValue("shipdate")));

        if (model.GetValue("duedate") != null)
          order.SetHost(this.FormatIsoDate(model.GetValue("duedate")));

        if (model.GetValue("taxitem") != null)
          order.SetTrailer(model.GetValue("taxitem"));

        if (model.GetValue("taxitemid") != null)
          order.SetFooter(model.GetValue("taxitemid"));

        if (model.GetValue("other") != null)
          order.SetSelection(model.GetValue("other"));

        if (!StringUtil.IsNullOrEmpty(model.GetValue("")))
          order.SetEnabled(BoolParser.Parse(model.GetValue("")));

        // An empty istobeprinted is ignored rather than handed to BoolParser.
        if (!StringUtil.IsNullOrEmpty(model.GetValue("istobeprinted")))
          order.SetReadOnly(BoolParser.Parse(model.GetValue("istobeprinted")));

        if (model.GetValue("shipmethod") != null)
          order.SetLocale(model.GetValue("shipmethod"));

        if (model.GetValue("shipmethodid") != null)
          order.SetScript(model.GetValue("shipmethodid"));

        if (model.GetValue("terms") != null)
          order.SetIcon(model.GetValue("terms"));

        if (model.GetValue("termsid") != null)
          order.SetBanner(model.GetValue("termsid"));

        if (model.GetValue("memo") != null)
          order.SetCurrentName(model.GetValue("memo"));

        // The FOB, class, template, customer tax, exchange rate, tax-included and home-currency
        // settings are written as name=value strings. These are the write side of the bare-name
        // reads in WriteTransactionFields.
        if (model.GetValue("fob") != null)
          order.Transform("FOB=" + model.GetValue("fob"));

        if (model.GetValue("ponumber") != null)
          order.SetFilter(model.GetValue("ponumber"));

        if (model.GetValue("message") != null)
          order.SetVersion(model.GetValue("message"));

        if (model.GetValue("messageid") != null)
          order.SetPath(model.GetValue("messageid"));

        if (model.GetValue("salesrep") != null)
          order.SetTemplate(model.GetValue("salesrep"));

        if (model.GetValue("salesrepid") != null)
          order.SetSeparator(model.GetValue("salesrepid"));

        if (model.GetValue("class") != null)
          order.Transform("ClassName=" + model.GetValue("class"));

        if (model.GetValue("classid") != null)
          order.Transform("ClassId=" + model.GetValue("classid"));

        if (model.GetValue("template") != null)
          order.Transform("TemplateName=" + model.GetValue("template"));

        if (model.GetValue("templateid") != null)
          order.Transform("TemplateId=" + model.GetValue("templateid"));

        if (model.GetValue("customersalestaxname") != null)
          order.Transform("CustomerSalesTaxName=" + model.GetValue("customersalestaxname"));

        if (model.GetValue("customersalestaxid") != null)
          order.Transform("CustomerSalesTaxId=" + model.GetValue("customersalestaxid"));

        if (model.GetValue("exchangerate") != null)
          order.Transform("ExchangeRate=" + model.GetValue("exchangerate"));

        if (model.GetValue("istaxincluded") != null)
          order.Transform("IsTaxIncluded=" + model.GetValue("istaxincluded"));

        // StringUtil.ToBool, with false as its fallback, converts the input before concatenation,
        // so the setting receives the bool's text, True or False.
        if (model.GetValue("istobeemailed") != null)
          order.Transform("IsToBeEmailed=" + StringUtil.ToBool(model.GetValue("istobeemailed"), false));

        if (model.GetValue("totalamountinhomecurrency") != null)
          order.Transform("TotalAmountInHomeCurrency=" + model.GetValue("totalamountinhomecurrency"));

        // A non-empty value selects index 1 when it parses true and 2 otherwise, the codes
        // WriteTransactionFields turns back into True and False; index 0 is never chosen here.
        if (!StringUtil.IsNullOrEmpty(model.GetValue("ismanuallyclosed")))
        {
          if (BoolParser.Parse(model.GetValue("ismanuallyclosed")))
            order.SelectIndex(1);

          else
            order.SelectIndex(2);
        }
      }
      catch (Exception ex)
      {
        throw new QbxmlException(ex);
      }
    }

    /// <summary>
    /// Builds or edits the order's line items from indexed item inputs. Mode 0 clears the existing
    /// lines and appends one per input index. Mode 1 requires an item_behavior for each index: ADD
    /// appends a line, DELETE removes the line whose id matches itemlineid, and UPDATE edits that
    /// line in place. Group records are collected first, offered to SyncLineItems and written back
    /// as XML at the end. In mode 1, deleteabsentlines can also drop original lines that the
    /// request does not name, and the call throws if no line remains.
    /// </summary>
    protected internal void ApplyLineItemChanges(IDocumentModel model, SettingsFacade order)
    {
      // Holds the original line ids in mode 1 only, a snapshot taken before any line is added or
      // removed, which deleteabsentlines compares against.
      String[] itemIDs = null;

      LineItemList lines = new LineItemList();
      int cnt = 0;

      // Update mode scans the existing lines first. It records every id, and builds a
      // LineItemRecord from the title text for each line with a group id, for use by
      // SyncLineItems.
      if (this.GetQbXmlMode() == 1)
      {
        itemIDs = new string[order.GetItemCount()];

        for (int i = 0; i < order.GetItemCount(); i++)
        {
          itemIDs[i] = order.GetItemName(i);
          if (!StringUtil.IsNullOrEmpty(order.GetItemRange(i)))
          {
            var groupLine = new LineItemRecord();
            groupLine.SetIndex(5);
            groupLine.SetHeader(order.GetGroupKey());
            groupLine.SetSummary(order.GetItemTitle(i));
            lines.Add(groupLine);
          }
        }

        // In update mode the loop runs once per item_behavior value, so every input index needs
        // its own behavior.
        cnt = model.GetValueCount("item_behavior");
      }
      else if (this.GetQbXmlMode() == 0)
      {
        // In add mode the count is the largest index count among all item* keys. For example,
        // three itemname values and two itemquantity values give three lines.
        IPropertyMap propertyMap = model.GetPropertyMap();
        string[] tmpArr = propertyMap.FindKeys("item*");

        cnt = 0;

        for (int i = 0; i < tmpArr.Length; i++)
        {
          if (propertyMap.GetIndexCount(tmpArr[i]) > cnt)
            cnt = propertyMap.GetIndexCount(tmpArr[i]);
        }

        // Existing lines are cleared, so the request's items become the whole set of lines.
        order.ClearItems();
      }

      FieldSet<string> arr = new FieldSet<string>();

      string idList = "";

      for (int i = 0; i < cnt; i++)
      {
        string itemname = model.GetIndexedValue("itemname", i);

        string itemid = model.GetIndexedValue("itemid", i);
        string itemuom = model.GetIndexedValue("itemunitofmeasure", i);
        string itemratepercent = model.GetIndexedValue("itemratepercent", i);
        string itemclass = model.GetIndexedValue("itemclass", i);
        string itemclassid = model.GetIndexedValue("itemclassid", i);
        string itemmanuallyclosed = model.GetIndexedValue("itemmanuallyclosed", i);
        string lineid = model.GetIndexedValue("itemlineid", i);
        string itemgp = model.GetIndexedValue("itemgroup", i);
        string itemgpid = model.GetIndexedValue("itemgroupid", i);
        string itemdesc = model.GetIndexedValue("itemdescription", i);
        string itemqty = model.GetIndexedValue("itemquantity", i);
        string itemrate = model.GetIndexedValue("itemrate", i);
        // Rates get the same trailing percent stripping as on output, so 10% is stored as 10.
        if (!StringUtil.IsNullOrEmpty(itemrate) && itemrate.EndsWith("%"))
        {
          itemrate = itemrate.Substring(0, itemrate.Length - 1);
        }
        string itemother1 = model.GetIndexedValue("itemother1", i);
        string itemother2 = model.GetIndexedValue("itemother2", i);
        string itempl = model.GetIndexedValue("itempricelevel", i);
        string itempllid = model.GetIndexedValue("itempricelevelid", i);
        string itemtaxcode = model.GetIndexedValue("itemtaxcode", i);
        string itemtcl = model.GetIndexedValue("itemtaxcodeid", i);
        string amount = model.GetIndexedValue("itemamount", i);

        string inventorysiteid = model.GetIndexedValue("iteminventorysiteid", i);
        string inventorysitename = model.GetIndexedValue("iteminventorysitename", i);
        string serialnumber = model.GetIndexedValue("itemserialnumber", i);
        string lotnumber = model.GetIndexedValue("itemlotnumber", i);
        string item_behavior = model.GetIndexedValue("item_behavior", i);

        if (!arr.Contains(lineid))
          arr.Add(lineid);

        // Starts as the input index, which matches the appended position in add mode; update mode
        // replaces it with a matched or newly appended position.
        int lineNumber = i;

        // check the item_behavior and delete the item if required, etc.
        if (this.GetQbXmlMode() == 1)
        {
          // A missing behavior stops the call at this index, after earlier indexes have already
          // been applied.
          if (StringUtil.IsNullOrEmpty(item_behavior))
            throw new QbxmlException("The item_behavior must be specified for Update items.");

          // Inputs naming a group, a group id or a line id are first offered to SyncLineItems with
          // the collected records. When it returns true, this index skips the per-line path below.
          if (!(StringUtil.IsNullOrEmpty(itemgp) && StringUtil.IsNullOrEmpty(itemgpid) && StringUtil.IsNullOrEmpty(lineid)) && this.SyncLineItems(lines, 5, model, i))
          {
            continue;
          }

          // ADD appends an empty line at the end and works on that position; lineid -1 is stored
          // on it further down.
          if (item_behavior.ToUpper().Equals("ADD"))
          {
            lineid = "-1";

            // add a new line to the end of array
            lineNumber = order.GetItemCount();
            order.AddItem();
          }
          // check the line id for the objects that are going to be updated or deleted
          else if (!StringUtil.IsNullOrEmpty(lineid))
          {
            // Each referenced id is appended with a trailing comma to idList, which
            // deleteabsentlines searches later.
            idList += lineid + ",";
            // A linear search by line id; ending with lineNumber equal to the count means no
            // match. For example, searching for C among lines A and B ends at 2 and throws.
            for (lineNumber = 0; lineNumber < order.GetItemCount(); lineNumber++)
            {
              // if find the line we are looking for
              if (lineid.Equals(order.GetItemName(lineNumber)))
              {
                break;
              }
            }

            if (lineNumber == order.GetItemCount())
            {
              throw new QbxmlException("The line item of lineid " + lineid + " can not be found.");
            }
          }
          else
          {
            // Update and delete both need a line id, so an index without one fails the call.
            throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
          }

          // delete the line
          if (item_behavior.ToUpper().Equals("DELETE"))
          {
            // Later lines shift down one place, but because each later id is searched again from
            // the start, their new positions are still found.
            order.RemoveItemAt(lineNumber);
            continue;
          }
          // else go through and update the line items' fields.
          else if (item_behavior.ToUpper().Equals("UPDATE"))
          {
            // For UPDATE, group and item identifiers that are absent (null, not empty) are filled
            // from the existing line, so the group-or-item choice below sees the line's current
            // identity.
            if (itemgp == null)
              itemgp = order.GetItemTag(lineNumber);
            if (itemgpid == null)
              itemgpid = order.GetItemRange(lineNumber);
            if (itemname == null)
              itemname = order.GetItemNote(lineNumber);
            if (itemid == null)
              itemid = order.GetItemPath(lineNumber);
          }
          // Writes the line id back onto the line; for ADD this stores -1 on the new line.
          order.SetItemName(lineNumber, lineid);
        }
        else if (this.GetQbXmlMode() == 0)
        {
          // One line is appended per index, matching lineNumber i after the clear above.
          order.AddItem();
        }

        // A group name or id makes this a group line, which only gets quantity, unit of measure
        // and the group fields. Otherwise the item fields below apply.
        bool hasInfo = false;

        if (!StringUtil.IsNullOrEmpty(itemgp) || !StringUtil.IsNullOrEmpty(itemgpid))
          hasInfo = true;
        else if (!StringUtil.IsNullOrEmpty(itemname) || !StringUtil.IsNullOrEmpty(itemid))
          hasInfo = false;

        if (!StringUtil.IsNullOrEmpty(itemqty))
          order.SetItemKind(lineNumber, itemqty);
        if (this.HasRequestValue(itemuom))
          order.SetItemOwner(lineNumber, itemuom);

        if (hasInfo)
        {
          if (!StringUtil.IsNullOrEmpty(itemgp))
            order.SetItemTag(lineNumber, itemgp);
          if (!StringUtil.IsNullOrEmpty(itemgpid))
            order.SetItemRange(lineNumber, itemgpid);
        }
        else
        {
          if (!StringUtil.IsNullOrEmpty(itemname))
            order.SetItemNote(lineNumber, itemname);
          if (!StringUtil.IsNullOrEmpty(itemid))
            order.SetItemPath(lineNumber, itemid);

          if (this.HasRequestValue(itemdesc))
            order.SetItemValue(lineNumber, itemdesc);
          if (this.HasRequestValue(itemclass))
            order.SetItemToken(lineNumber, itemclass);
          if (this.HasRequestValue(itemclassid))
            order.SetItemFormat(lineNumber, itemclassid);

          // An amount is only stored when no rate percent is given, so a percent takes precedence
          // over an explicit amount.
          if (!StringUtil.IsNullOrEmpty(amount) && StringUtil.IsNullOrEmpty(itemratepercent))
            order.SetItemHint(lineNumber, amount);

          if (this.HasRequestValue(itemtaxcode))
            order.SetItemGroup(lineNumber, itemtaxcode);
          if (this.HasRequestValue(itemtcl))
            order.SetItemComment(lineNumber, itemtcl);
          if (this.HasRequestValue(itemother1))
            order.SetItemSource(lineNumber, itemother1);
          if (this.HasRequestValue(itemother2))
            order.SetItemScope(lineNumber, itemother2);
          if (this.HasRequestValue(inventorysiteid))
            order.Transform("LineItems[" + lineNumber + "].InventorySiteId=" + inventorysiteid);
          if (this.HasRequestValue(inventorysitename))
            order.Transform("LineItems[" + lineNumber + "].InventorySiteName=" + inventorysitename);
          if (this.HasRequestValue(serialnumber))
            order.Transform("LineItems[" + lineNumber + "].SerialNumber=" + serialnumber);
          if (this.HasRequestValue(lotnumber))
            order.Transform("LineItems[" + lineNumber + "].LotNumber=" + lotnumber);
          if (this.HasRequestValue(itemmanuallyclosed))
          {
            // A parsed true stores weight 1 and false stores 2, the codes WriteLineItems maps back
            // to True and False.
            if (BoolParser.Parse(itemmanuallyclosed))
              order.SetItemWeight(lineNumber, 1);
            else
              order.SetItemWeight(lineNumber, 2);
          }
          // Only one pricing input is applied, checked in this order: rate, rate percent, price
          // level name, price level id. For example, a rate of 10 with a rate percent of 5 stores
          // only the rate.
          if (!StringUtil.IsNullOrEmpty(itemrate))
            order.SetItemUrl(lineNumber, itemrate);
          else if (!StringUtil.IsNullOrEmpty(itemratepercent))
            order.SetItemLabel(lineNumber, itemratepercent);
          else if (!StringUtil.IsNullOrEmpty(itempl))
            order.SetItemRegion(lineNumber, itempl);
          else if (!StringUtil.IsNullOrEmpty(itempllid))
            order.SetItemCulture(lineNumber, itempllid);
        }

        // For an UPDATE with neither an amount nor a rate percent, the amount is recomputed as the
        // product of the line's GetItemUrl and GetItemKind values. For example, 3 and 2.5 store
        // FormatAmount(7.5). If either parsed value is negative, the amount is left as it was.
        // item_behavior cannot be null here because mode 1 checked it above.
        if (this.GetQbXmlMode() == 1 && item_behavior.ToUpper().Equals("UPDATE")
          && StringUtil.IsNullOrEmpty(amount) && StringUtil.IsNullOrEmpty(itemratepercent))
        {
          double qty = 0;
          double rt = 0;

          qty = this.ParseAmountOrNegative(order.GetItemUrl(lineNumber));
          rt = this.ParseAmountOrNegative(order.GetItemKind(lineNumber));

          if (qty >= 0 && rt >= 0)
            order.SetItemHint(lineNumber, this.FormatAmount(qty * rt));
        }
      }

      // Group records are written back only after all inputs are processed, so edits made through
      // SyncLineItems reach the order in one pass.
      if (this.GetQbXmlMode() == 1)
      {
        for (int i = 0; i < lines.GetCount(); i++)
        {
          int lineCount = order.GetItemCount();
          LineItemRecord groupLine = (LineItemRecord)lines.GetAt(i);

          // The note is compared with line ids as an exact string.
          String linenumber = groupLine.GetNote();

          // if the linenumber is -1, that means we add the new line item.
          if (linenumber.Equals("-1"))
          {
            // lineCount was read before AddItem, so it is the index of the line just appended.
            order.AddItem();
            order.SetItemTitle(lineCount, groupLine.ToXml());
          }
          else
          {
            // otherwise we need to find it and update it
            idList += linenumber + ",";

            // A record whose id matches no current line has no effect.
            for (int j = 0; j < lineCount; j++)
            {
              if (linenumber.Equals(order.GetItemName(j)))
              {
                order.SetItemTitle(j, groupLine.ToXml());
                break;
              }
            }
          }
        }

        // The value is lowered before the search, so salesorderlineitems matches in any letter
        // case and anywhere in the text.
        if (this.GetQbXmlMode() == 1 && !StringUtil.IsNullOrEmpty(model.GetValue("deleteabsentlines")))
        {
          String delAbsent = model.GetValue("deleteabsentlines").ToLower();
          if (delAbsent.Contains("salesorderlineitems"))
          {
            // Each original id not found in idList is searched for among the current lines, since
            // earlier additions and removals have moved positions.
            for (int i = 0; i < itemIDs.Length; i++)
            {
              String delID = itemIDs[i];
              if (idList.IndexOf(delID) == -1)
              {
                for (int j = 0; j < order.GetItemCount(); j++)
                {
                  if (delID.Equals(order.GetItemName(j)))
                  {
                    order.RemoveItemAt(j);
                    break;
                  }
                }
              }
            }
          }
        }

        // Update mode rejects a result with no lines left, whether they were removed by DELETE or
        // by deleteabsentlines.
        if (order.GetItemCount() == 0)
          throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
      }
    }

    /// <summary>
    /// Writes a level 3 entry only when logfile is set. Mode 1 is labelled Update and mode 0 Add,
    /// each followed by the GetMatchMode text; any other mode logs the text from
    /// StringUtil.GetObjectName for this object.
    /// </summary>
    protected internal void LogRequest(IDocumentModel model, SettingsFacade order)
    {
      String logfileName = model.GetValue("logfile");
      String requestString;

      if (!StringUtil.IsNullOrEmpty(logfileName))
      {
        requestString = "";
        if (this.GetQbXmlMode() == 1)
        {
          requestString += "Update request:\r\n" + order.GetMatchMode() + "\r\n";
        }
        else if (this.GetQbXmlMode() == 0)
        {
          requestString += "Add request:\r\n" + order.GetMatchMode() + "\r\n";
        }
        else
        {
          requestString += StringUtil.GetObjectName(this) + " request sent\r\n";
        }

        Logger.GetLogger(logfileName).Write(3, "\r\n" + requestString);
      }
    }

    /// <summary>
    /// Logs the GetSortKey text under a Response heading at level 3. This is the same text that
    /// QueueBridge and AddCustomFieldsFromXml read in WriteTransactionFields.
    /// </summary>
    protected internal void LogResponse(IDocumentModel model, SettingsFacade order)
    {
      String logfileName = model.GetValue("logfile");

      if (!StringUtil.IsNullOrEmpty(logfileName))
      {
        Logger.GetLogger(logfileName).Write(3, "\r\nResponse:\r\n" + order.GetSortKey());
      }
    }
  }
}
