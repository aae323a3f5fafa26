/*
 * Converts a sales receipt between a ProfileFacade message and the flat, indexed properties of an
 * IDocumentModel, in both directions. On the way in, ReadTransactionFields copies header values
 * from rs into msg. ReadLineItemUpdates then either rebuilds every line (mode 0) or edits existing
 * lines matched by line id under ADD, DELETE or UPDATE behaviors (mode 1). On the way out, Process
 * and WriteResponse log the response and then write header and item properties into rs, advancing
 * it with rows@next and next() either once in total or once per line. BuildInputFields and the
 * static OutputSchema list the input and output property names that this mapping reads and writes.
 */
using System;
using System.Diagnostics;

namespace QuickBooksRequests
{
   /// <summary>
   /// Builds on QbRequestWriter, whose helpers it calls throughout: GetQbXmlMode, the address tag
   /// builders, custom field handling, FormatIsoDate, HasRequestValue, ParseAmountOrNegative and
   /// FormatAmount.
   /// </summary>
   internal class SalesReceiptWriter : QbRequestWriter
   {
      /// <summary>
      /// Filled once by the static constructor. Names ending in # are the ones
      /// enumerateItemSalesReceipt writes again for every line item or group child, and the other
      /// names are written by assignMSProperties.
      /// </summary>
      public static string OutputSchema;

      /// <summary>
      /// Returns a concatenation of &lt;input&gt; tags. The billing and shipping address tags come
      /// from the base helper. The itemlineid# and item_behavior# tags are included only when
      /// GetQbXmlMode() returns 1, which matches the update path of ReadLineItemUpdates: that path
      /// requires item_behavior on every row and itemlineid for anything other than ADD.
      /// </summary>
      protected internal virtual string BuildInputFields()
      {
         string inputs;
         // The string is rebuilt on every call because two of its parts depend on the mode at call
         // time. A subclass overriding this virtual method replaces the whole list.
         inputs =
               "<input name=paymentmethod                   desc='Payment method, predefined within QuickBooks (Payment Method List).'/>" +
               "<input name=paymentmethodid                 desc='Payment method, predefined within QuickBooks (Payment Method List).'/>" +
               "<input name=checknumber               desc='Check number if payment is made by a check.'/>" +
               "<input name=depositaccount                 desc='Account name where money will be deposited to. This account must exist in QuickBooks (in Chart of Accounts).'/>" +
               "<input name=depositaccountid               desc='Account id where money will be deposited to. This account must exist in QuickBooks (in Chart of Accounts).'/>" +
               "<input name=duedate                   desc='Appears in a variety of transactions. The date when payment is due.'/>" +
               "<input name=istobeprinted             desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked.'/>" +
               "<input name=istobeemailed             desc='Whether this invoice is to be emailed.'/>" +
               "<input name=ispending                 desc='Transaction status (whether this transaction has been completed or it is still pending). True or False.'/>" +
               "<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
               "<input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
               "<input name=shipmethod                   desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" +
               "<input name=shipmethodid                 desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>" +
               "<input name=shipdate                  desc='Shipping date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
                QbRequestWriter.BuildAddressInputTags("billing", "SalesReceipt", "billing ") +
                QbRequestWriter.BuildAddressInputTags("shipping", "SalesReceipt", "shipping ") +
               "<input name=memo                      desc='Memo regarding this transaction.'/>" +
               "<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" +
               "<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" +
               "<input name=fob                       desc='Freight on board.'/>" +
               "<input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" +
               "<input name=salesrep              desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
               "<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
               "<input name=class                     desc='A reference to the class of transaction.'/>" +
               "<input name=classid                   desc='A reference to the class of transaction.'/>" +
               "<input name=customFieldMode          desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" +
               "<input name=itemname#                desc='The name of the item. The item must exist in QuickBooks and it should be entered exactly as it shows in Item list.'/>" +
               (GetQbXmlMode() == 1 ? "<input name=itemlineid#                       desc='The line id of the item. This lineId used to update this item.' />" : "") +
               (GetQbXmlMode() == 1 ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
               "<input name=itemgroup#           desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
               "<input name=itemgroupid#             desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
               "<input name=itemdescription#         desc='Item description.'/>" +
               "<input name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version to be 6.0 or higher.'/>" +
               "<input name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version to be 6.0 or higher.'/>" +
               "<input name=itemrate#                desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
               "<input name=itemratepercent#         desc='Line item field: A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
               "<input name=itemamount#              desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
               "<input name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
               "<input name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
               "<input name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
               "<input name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0. You can specify either itemserialnumber or itemlotnumber.'/>" +
               "<input name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
               "<input name=itemunitofmeasure#       desc='Unit of measure describing the Quantity. Requires QBXML Version to be 7.0 or higher.'/>" +
               "<input name=itemclass#               desc='Line item field: Reference to the class of the item.'/>" +
               "<input name=itemclassid#             desc='Line item field: Reference to the class of the item.'/>" +
               "<input name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
               "<input name=itemtaxcode#             desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
               "<input name=itemtaxcodeid#           desc='Item tax code name.'/>" +
               "<input name=itempricelevel#          desc='Item price level name. This must exist in QuickBooks (Price Level list).'/>" +
               "<input name=itemquantity#            desc='Item quantity.'/>"
               ;
         // The result is the raw tag text. Nothing here parses or validates it.
         return inputs;
      }

      /// <summary>
      /// Copies parallel customfield_name/customfield_value entries from rs into msg with
      /// ReplaceValue. ApplyLegacy(msg.GetIndex()) is called once before the loop when any names
      /// exist, and once after it when at least one was written. AddSalesReceiptCustomFields is
      /// then called in every case.
      /// </summary>
      protected internal void AddCustomFields(IDocumentModel rs, ProfileFacade msgRequest)
      {

         // When the count is zero, both ApplyLegacy calls are skipped. Only the IncludeRetElements
         // setting and the final delegate call take effect.
         int itemCntForCustom = rs.getCount("customfield_name");
         bool isAdd = false;
         // This uses the same "Key=Value" string form of FormatValue that ReadTransactionFields
         // uses to set fields, here setting IncludeRetElements to TxnID, EditSequence and
         // DataExtRet.
         msgRequest.FormatValue("IncludeRetElements=TxnID,EditSequence,DataExtRet");
         
            if (itemCntForCustom > 0)
            {
               msgRequest.ApplyLegacy(msgRequest.GetIndex());
            }
            for(int i=0; i<itemCntForCustom; i++)
            {
               // A row whose name is void is skipped together with its value. For example, names
               // ["", "Color"] produce one ReplaceValue call, for Color.
               String rowName = rs.getString("customfield_name",i);
               if (!StringUtil.isVoid(rowName))
               {
                  String varValue = rs.getString("customfield_value", i);
                  // A missing value is replaced by an empty string, so ReplaceValue never receives
                  // null.
                  varValue = (varValue != null) ? varValue : "";
                  msgRequest.ReplaceValue(rowName, varValue);
                  isAdd = true;
               }
            }
            // isAdd stays false if every name was void. In that case only the first ApplyLegacy
            // call ran.
            if (isAdd)
            {
               msgRequest.ApplyLegacy(msgRequest.GetIndex());
            }

         // This runs even when there are no customfield_name entries.
         this.AddSalesReceiptCustomFields(rs, msgRequest);
      }

      /// <summary>
      /// An empty FieldSet means "write everything", because assignMSProperties treats a count of
      /// zero as selecting every property.
      /// </summary>
      protected internal void Process(IDocumentModel rs, ProfileFacade msg)
      {
         this.Process(rs, msg, new FieldSet<string>());
      }

      /// <summary>
      /// The row-number name is an empty string here, and WriteResponse stores that value as
      /// rows@next before each rs.next().
      /// </summary>
      protected internal void Process(IDocumentModel rs, ProfileFacade msg, FieldSet<string> propertyList)
      {
         this.WriteResponse(rs, msg, "", propertyList);
      }

      /// <summary>
      /// Maps the response in msg into rs. When outputitem equals "lineitem",
      /// enumerateItemSalesReceipt emits one row per line, group header and group child, and
      /// repeats the header properties on each row. Otherwise it writes a single row. Any exception
      /// is rethrown wrapped in QbxmlException.
      /// </summary>
      protected internal void WriteResponse(IDocumentModel rs, ProfileFacade msg, string lvarCurRowNumName, FieldSet<string> propertyList)
      {
         try
         {
            // Logging happens before any mapping, so the raw response reaches the log file even if
            // a later step throws.
            LogResponse(rs, msg);

            // The comparison is exact and case-sensitive. Any other value, including "LineItem",
            // takes the single-row branch.
            string licensingMS = rs.getString("outputitem");
              if ((StringUtil.isVoid(licensingMS) == false) && (licensingMS.Equals("lineitem")))
              {
                  // In per-line mode, header properties are written inside the loop for each row,
                  // so they are not set here.
                  enumerateItemSalesReceipt(rs, msg, true, lvarCurRowNumName, propertyList);
              }
              else
              {
                  // Header properties are written first. The loop then sets the # item properties
                  // for each line without advancing rs, and a single next() follows.
                  assignMSProperties(rs, msg, propertyList);
                  enumerateItemSalesReceipt(rs, msg, false, lvarCurRowNumName, propertyList);

                  // rows@next receives the caller's row-number name just before next(), which is
                  // the same order the per-line branch uses.
                  rs.setLocalProperty("rows@next", lvarCurRowNumName);
                  rs.next();
              }
         }
         catch(System.Exception e)
         {
            // The original exception is passed in as the cause, so callers only need to catch
            // QbxmlException.
            throw new QbxmlException(e);
         }
      }


    /// <summary>
    /// Writes the receipt header from msg into rs. Each property is written when propertyList is
    /// empty or contains its element name. For example, {"Memo","TxnID"} writes only memo and id.
    /// Paired Ref elements write an id and a name together. Custom fields from the XML snapshot are
    /// added at the end regardless of the list.
    /// </summary>
    private void assignMSProperties(IDocumentModel rs, ProfileFacade msg, FieldSet<string> propertyList)
    {
        // The count is taken once. Zero switches every guard below to true.
        int list = propertyList.GetCount();

        if ((list == 0) || (propertyList.Contains("TxnID")))
            rs.setLocalProperty("id", msg.GetIndex());
        if ((list == 0) || (propertyList.Contains("RefNumber")))
            rs.setLocalProperty("referencenumber", msg.GetRevision());
        // Address properties are expanded by the base helper under the "billing" and "shipping"
        // prefixes, using the value msg returns for each.
        if ((list == 0) || (propertyList.Contains("BillAddress")))
            this.ExtractAddressFields(rs, "billing", msg.GetName());
        if ((list == 0) || (propertyList.Contains("ShipAddress")))
            this.ExtractAddressFields(rs, "shipping", msg.GetManifest());
        if ((list == 0) || (propertyList.Contains("Memo")))
            rs.setLocalProperty("memo", msg.GetStorageKey());
        if ((list == 0) || (propertyList.Contains("FOB")))
            rs.setLocalProperty("fob", msg.FormatValue("FOB"));
        // Concatenating a bool with "" produces "True" or "False", the same text ToString would
        // give.
        if ((list == 0) || (propertyList.Contains("IsPending")))
            rs.setLocalProperty("ispending", "" + msg.IsActive());
        if ((list == 0) || (propertyList.Contains("CheckNumber")))
            rs.setLocalProperty("checknumber", msg.GetDisplayName());
        if ((list == 0) || (propertyList.Contains("ExchangeRate")))
            rs.setLocalProperty("exchangerate", msg.FormatValue("ExchangeRate"));
        if ((list == 0) || (propertyList.Contains("IsToBeEmailed")))
            rs.setLocalProperty("istobeemailed", msg.FormatValue("IsToBeEmailed"));
        if ((list == 0) || (propertyList.Contains("IsTaxIncluded")))
            rs.setLocalProperty("istaxincluded", msg.FormatValue("IsTaxIncluded"));
        // Several properties come from msg getters and others from FormatValue with a bare element
        // name. Both kinds are written as returned.
        if ((list == 0) || (propertyList.Contains("SalesTaxTotal")))
            rs.setLocalProperty("tax", msg.GetSignatureKey());
        if ((list == 0) || (propertyList.Contains("SalesTaxPercentage")))
            rs.setLocalProperty("taxpercent", msg.FormatValue("SalesTaxPercentage"));
        // The ?? turns a null total or subtotal into an empty string instead of passing null on.
        if ((list == 0) || (propertyList.Contains("TotalAmount")))
            rs.setLocalProperty("totalamount", msg.GetTemplateName() ?? "");
        if ((list == 0) || (propertyList.Contains("Subtotal")))
            rs.setLocalProperty("subtotal", msg.GetPreset() ?? "");
        if ((list == 0) || (propertyList.Contains("TxnNumber")))
            rs.setLocalProperty("txnnumber", msg.FormatValue("TransactionNumber"));
        if ((list == 0) || (propertyList.Contains("IsToBePrinted")))
            rs.setLocalProperty("istobeprinted", "" + msg.IsVisible());
        // The id and the name are written under the single CustomerRef element name. The same
        // id/name pairing is used for the other Ref blocks below.
        if ((list == 0) || (propertyList.Contains("CustomerRef")))
        {
            rs.setLocalProperty("customerid", msg.GetDescription());
            rs.setLocalProperty("customername", msg.GetLanguage());
        }
        if ((list == 0) || (propertyList.Contains("ShipMethodRef")))
        {
            rs.setLocalProperty("shipmethodid", msg.GetFooterText());
            rs.setLocalProperty("shipmethod", msg.GetSeal());
        }
        if ((list == 0) || (propertyList.Contains("PaymentMethodRef")))
        {
            rs.setLocalProperty("paymentmethodid", msg.GetStoragePath());
            rs.setLocalProperty("paymentmethod", msg.GetBackupPath());
        }
        if ((list == 0) || (propertyList.Contains("DepositToAccountRef")))
        {
            rs.setLocalProperty("depositaccountid", msg.GetTimeZone());
            rs.setLocalProperty("depositaccount", msg.GetFormat());
        }
        if ((list == 0) || (propertyList.Contains("CustomerMsgRef")))
        {
            rs.setLocalProperty("messageid", msg.GetFolder());
            rs.setLocalProperty("message", msg.GetExtension());
        }
        if ((list == 0) || (propertyList.Contains("SalesRepRef")))
        {
            rs.setLocalProperty("salesrepid", msg.GetBaseline());
            rs.setLocalProperty("salesrep", msg.GetChecksum());
        }
        if ((list == 0) || (propertyList.Contains("ClassRef")))
        {
            rs.setLocalProperty("classid", msg.FormatValue("ClassId"));
            rs.setLocalProperty("class", msg.FormatValue("ClassName"));
        }
        if ((list == 0) || (propertyList.Contains("ItemSalesTaxRef")))
        {
            rs.setLocalProperty("taxitemid", msg.GetDefaults());
            rs.setLocalProperty("taxitem", msg.GetOverrides());
        }
        if ((list == 0) || (propertyList.Contains("TemplateRef")))
        {
            rs.setLocalProperty("templateid", msg.FormatValue("TemplateId"));
            rs.setLocalProperty("template", msg.FormatValue("TemplateName"));
        }
        if ((list == 0) || (propertyList.Contains("CustomerSalesTaxCodeRef")))
        {
            rs.setLocalProperty("customertaxcodeid", msg.FormatValue("CustomerSalesTaxId"));
            rs.setLocalProperty("customertaxcode", msg.FormatValue("CustomerSalesTaxName"));
        }
        // Date and time properties are written only when msg has a non-void value. An empty value
        // leaves the property untouched here instead of writing an empty string.
        if (((list == 0) || (propertyList.Contains("TxnDate"))) && !StringUtil.isVoid(msg.GetLocaleName()))
            rs.setLocalProperty("date", msg.GetLocaleName());
        if (((list == 0) || (propertyList.Contains("DueDate"))) && !StringUtil.isVoid(msg.GetEncoding()))
            rs.setLocalProperty("duedate", msg.GetEncoding());
        if (((list == 0) || (propertyList.Contains("ShipDate"))) && !StringUtil.isVoid(msg.GetHeaderText()))
            rs.setLocalProperty("shipdate", msg.GetHeaderText());
        if (((list == 0) || (propertyList.Contains("TimeCreated"))) && !StringUtil.isVoid(msg.FormatValue("TimeCreated")))
            rs.setLocalProperty("timecreated", msg.FormatValue("TimeCreated"));
        if (((list == 0) || (propertyList.Contains("TimeModified"))) && !StringUtil.isVoid(msg.FormatValue("TimeModified")))
            rs.setLocalProperty("timemodified", msg.FormatValue("TimeModified"));
        // istobeemailed is assigned a second time here, after the FormatValue value above. This
        // value comes from a QueueBridge loaded with msg.GetSnapshot(), with
        // EnforceMaxLength=False applied first, and is queried by element name. Because it comes
        // later, it is the last value assigned.
        if ((list == 0) || (propertyList.Contains("IsToBeEmailed")))
        {
            QueueBridge paramClean = new QueueBridge();
            paramClean.TransformText("EnforceMaxLength=False");
            paramClean.SetBegin(msg.GetSnapshot());
            rs.setLocalProperty("istobeemailed", paramClean.Query("IsToBeEmailed"));
        }
        if ((list == 0) || (propertyList.Contains("EditSequence")))
            rs.setLocalProperty("editsequence", msg.FormatValue("EditSequence"));
        // itemcount is the number of top-level profiles in msg. Children inside a group are not
        // counted, even though enumerateItemSalesReceipt expands them into separate values.
        int licensingTime = msg.GetProfileCount();
        if ((list == 0) || (propertyList.Contains("SalesReceiptLineRet")))
        rs.setLocalProperty("itemcount", "" + licensingTime);
        if ((list == 0) || (propertyList.Contains("SalesReceiptLineRet")))
        rs.setLocalProperty("itemcount", "" + msg.GetProfileCount());
        // Custom fields are read from the same snapshot text used for istobeemailed. This runs on
        // every call, whatever propertyList contains.
        this.AddCustomFieldsFromXml(rs, msg.GetSnapshot());
      }

      /// <summary>
      /// Walks the top-level profiles of msg and writes the # item properties for each. A profile
      /// with a void group name is a plain line. Otherwise a LineItemRecord is built for the group:
      /// its total is written as the group's amount, and then each child overwrites the same #
      /// properties. When outputAsLineitems is true, every line, group header and child gets its
      /// own row carrying the header properties.
      /// </summary>
      private void enumerateItemSalesReceipt(IDocumentModel rs, ProfileFacade msg, bool outputAsLineitems, string lvarCurRowNumName, FieldSet<string> propertyList)
      {
         int i;
         for (i = 0; i < msg.GetProfileCount(); i++)
         {
            rs.setLocalProperty("itemid#", msg.GetProfilePath(i));
            rs.setLocalProperty("itemname#", msg.GetProfileNote(i));
            rs.setLocalProperty("itemlineid#", msg.GetProfileName(i));
            rs.setLocalProperty("itemgroup#", msg.GetProfileStatus(i));
            rs.setLocalProperty("itemgroupid#", msg.GetProfileBadge(i));

            rs.setLocalProperty("itemquantity#", msg.GetProfileOwner(i));

            // A trailing percent sign is stripped from the rate, so "10%" is written as "10". The
            // group children below and ReadLineItemUpdates apply the same rule.
            string rateForOut = msg.GetProfileLabel(i);
            if ((!StringUtil.isVoid(rateForOut)) && (rateForOut.EndsWith("%")))
               rateForOut = rateForOut.Substring(0, rateForOut.Length - 1);
            rs.setLocalProperty("itemrate#", rateForOut);

            rs.setLocalProperty("itemratepercent#", msg.GetProfileRegion(i));
            rs.setLocalProperty("itemunitofmeasure#", msg.GetProfileUrl(i));
            rs.setLocalProperty("itemclass#", msg.GetProfileTag(i));
            rs.setLocalProperty("itemclassid#", msg.GetProfileFormat(i));
            rs.setLocalProperty("itemservicedate#", msg.GetProfileGroup(i));
            rs.setLocalProperty("itemoverrideaccount#", msg.GetProfileScope(i));
            rs.setLocalProperty("itemoverrideaccountid#", msg.GetProfileRange(i));
            rs.setLocalProperty("itemdescription#", msg.GetProfileKind(i));

            rs.setLocalProperty("itemtaxcode#", msg.GetProfileComment(i));
            rs.setLocalProperty("itemtaxcodeid#", msg.GetProfileSource(i));

            rs.setLocalProperty("itemother1#", msg.GetProfileMode(i));
            rs.setLocalProperty("itemother2#", msg.GetProfileWeight(i));
            // Extended line fields are fetched with indexed path strings. For i = 0 this is
            // "LineItems[0].InventorySiteId", with the index after LineItems.
            rs.setLocalProperty("iteminventorysiteid#", msg.FormatValue("LineItems[" + i + "].InventorySiteId"));
            rs.setLocalProperty("iteminventorysitename#", msg.FormatValue("LineItems[" + i + "].InventorySiteName"));
            rs.setLocalProperty("itemserialnumber#", msg.FormatValue("LineItems[" + i + "].SerialNumber"));
            rs.setLocalProperty("itemlotnumber#", msg.FormatValue("LineItems[" + i + "].LotNumber"));

            // These two paths place the index after the field name instead, for example
            // "LineItems.OverrideUOMSetId[0]" for i = 0.
            rs.setLocalProperty("ItemUOMSetListID#", msg.FormatValue("LineItems.OverrideUOMSetId[" + i + "]"));
            rs.setLocalProperty("ItemUOMSetFullName#", msg.FormatValue("LineItems.OverrideUOMSetName[" + i + "]"));
            // Only the group name decides the branch. A line with a group id but no group name is
            // handled as a plain line.
            string groupValue = msg.GetProfileStatus(i);
            if (StringUtil.isVoid(groupValue))
            {
               // line item
               rs.setLocalProperty("itemcustomfields#", this.GetCustomFieldXml(rs, msg.GetProfileTitle(i)));
               // A plain line's amount comes directly from msg. A group's amount comes from the
               // LineItemRecord total below.
               rs.setLocalProperty("itemamount#", msg.GetProfileHint(i));
               if (outputAsLineitems)
               {
                  this.assignMSProperties(rs, msg, propertyList);
                  rs.setLocalProperty("rows@next", lvarCurRowNumName);
                  rs.next();
               }
            }
            else
            {
               // item group
               LineItemRecord groupRs = new LineItemRecord();
               // The mode value 6 is the same one ReadLineItemUpdates uses when it builds group
               // records, both directly and through SyncLineItems.
               groupRs.SetMode(6);
               // The record is loaded from msg.GetCatalog() and this profile's GetProfileTitle(i)
               // before any of its totals or items are read.
               groupRs.SetHeader(msg.GetCatalog());
               groupRs.SetSummary(msg.GetProfileTitle(i));

               // The group's own amount is its record total, and it is written before the children
               // replace itemamount#.
               rs.setLocalProperty("itemamount#", groupRs.GetTotalAmount());

               // The group header row is emitted before its children. For example, a group with
               // two children yields three rows in per-line mode.
               if (outputAsLineitems)
               {
                  this.assignMSProperties(rs, msg, propertyList);
                  rs.setLocalProperty("rows@next", lvarCurRowNumName);
                  rs.next();
               }

               // Each child overwrites all the # properties set above. itemgroup# and itemgroupid#
               // come from the record, so every child row carries its group's name and id.
               for (int j = 0; j < groupRs.GetItemCount(); j++)
               {
                  rs.setLocalProperty("itemamount#", groupRs.GetItemLabel(j));
                  rs.setLocalProperty("itemid#", groupRs.GetItemId(j));
                  rs.setLocalProperty("itemname#", groupRs.GetItemName(j));
                  rs.setLocalProperty("itemlineid#", groupRs.GetItemValue(j));
                  rs.setLocalProperty("itemgroup#", groupRs.GetGroupName());
                  rs.setLocalProperty("itemgroupid#", groupRs.GetGroupId());

                  rs.setLocalProperty("itemquantity#", groupRs.GetItemMarker(j));


                  // Children get the same trailing-% stripping as top-level lines.
                  rateForOut = groupRs.GetItemLabelText(j);
                  if ((!StringUtil.isVoid(rateForOut)) && rateForOut.EndsWith("%"))
                     rateForOut = rateForOut.Substring(0, rateForOut.Length - 1);
                  rs.setLocalProperty("itemrate#", rateForOut);
                  rs.setLocalProperty("itemratepercent#", groupRs.GetItemIcon(j));
                  rs.setLocalProperty("itemunitofmeasure#", groupRs.GetItemRank(j));
                  rs.setLocalProperty("itemclass#", groupRs.GetItemUnit(j));
                  rs.setLocalProperty("itemclassid#", groupRs.GetItemKind(j));
                  rs.setLocalProperty("itemservicedate#", groupRs.GetItemTooltip(j));
                  rs.setLocalProperty("itemoverrideaccount#", groupRs.GetItemColor(j));
                  rs.setLocalProperty("itemoverrideaccountid#", groupRs.GetItemStatus(j));
                  rs.setLocalProperty("itemdescription#", groupRs.GetItemHint(j));

                  rs.setLocalProperty("itemtaxcode#", groupRs.GetItemGroup(j));
                  rs.setLocalProperty("itemtaxcodeid#", groupRs.GetItemAlias(j));
                  rs.setLocalProperty("itemother1#", groupRs.GetItemHeight(j));
                  rs.setLocalProperty("itemother2#", groupRs.GetItemOwner(j));

                  // Child custom fields are keyed by the child's item name, while top-level lines
                  // use GetProfileTitle(i).
                  rs.setLocalProperty("itemcustomfields#", this.GetCustomFieldXml(rs, groupRs.GetItemName(j)));
                  // This flag is set only on group children and holds the record's IsReady()
                  // result as "True" or "False".
                  rs.setLocalProperty("ItemIsGetPrintItemsInGroup#", "" + groupRs.IsReady());

                  if (outputAsLineitems)
                  {
                     this.assignMSProperties(rs, msg, propertyList);
                     rs.setLocalProperty("rows@next", lvarCurRowNumName);
                     rs.next();
                  }
               }
            }
         }
      }

      /// <summary>
      /// Copies header fields from rs into msg for each property that is present. Most checks are
      /// only != null, so an empty string is passed through and written. ispending and
      /// istobeprinted use isVoid instead, so an empty value is skipped before BoolParser.Parse
      /// sees it. Any failure is wrapped in QbxmlException.
      /// </summary>
      protected internal void ReadTransactionFields(IDocumentModel rs, ProfileFacade msg)
      {
         try
         {

               if (rs.getString("referencenumber") != null)
               {
                  msg.SetRevision(rs.getString("referencenumber"));
               }
               if (StringUtil.isVoid(rs.getString("ispending")) == false)
               {
                  msg.SetActive(BoolParser.Parse(rs.getString("ispending")));
               }
               if (StringUtil.isVoid(rs.getString("istobeprinted")) == false)
               {
                  msg.SetVisible(BoolParser.Parse(rs.getString("istobeprinted")));
               }
               if (rs.getString("date") != null)
               {
                  // All three dates go through FormatIsoDate, so any of the accepted input formats
                  // is normalized before being stored.
                  msg.SetTemplateName(FormatIsoDate(rs.getString("date")));
               }
               if (rs.getString("duedate") != null)
               {
                  msg.SetEncoding(FormatIsoDate(rs.getString("duedate")));
               }
               if (rs.getString("shipdate") != null)
               {
                  msg.SetHeaderText(FormatIsoDate(rs.getString("shipdate")));
               }
               if (rs.getString("shipmethod") != null)
               {
                  msg.SetSeal(rs.getString("shipmethod"));
               }
               if (rs.getString("memo") != null)
               {
                  msg.SetStorageKey(rs.getString("memo"));
               }
               if (rs.getString("fob") != null)
               {
                  // Fields without a dedicated setter are set through FormatValue as "Name=value"
                  // strings built by concatenation.
                  msg.FormatValue("FOB=" + rs.getString("fob"));
               }
               if (rs.getString("checknumber") != null)
               {
                  msg.SetDisplayName(rs.getString("checknumber"));
               }
               if (rs.getString("paymentmethod") != null)
               {
                  msg.SetBackupPath(rs.getString("paymentmethod"));
               }
               if (rs.getString("paymentmethodid") != null)
               {
                  msg.SetStoragePath(rs.getString("paymentmethodid"));
               }
               if (rs.getString("depositaccount") != null)
               {
                  msg.SetFormat(rs.getString("depositaccount"));
               }
               if (rs.getString("depositaccountid") != null)
               {
                  msg.SetTimeZone(rs.getString("depositaccountid"));
               }
               if (rs.getString("message") != null)
               {
                  msg.SetExtension(rs.getString("message"));
               }
               if (rs.getString("messageid") != null)
               {
                  msg.SetFolder(rs.getString("messageid"));
               }
               if (rs.getString("salesrep") != null)
               {
                  msg.SetChecksum(rs.getString("salesrep"));
               }
               if (rs.getString("salesrepid") != null)
               {
                  msg.SetBaseline(rs.getString("salesrepid"));
               }
               if (rs.getString("class") != null)
               {
                  msg.FormatValue("ClassName=" + rs.getString("class"));
               }
               if (rs.getString("classid") != null)
               {
                  msg.FormatValue("ClassId=" + rs.getString("classid"));
               }
               if (rs.getString("exchangerate") != null)
               {
                  msg.FormatValue("ExchangeRate=" + rs.getString("exchangerate"));
               }
               if (rs.getString("templateid") != null)
               {
                  msg.FormatValue("TemplateId=" + rs.getString("templateid"));
               }
               if (rs.getString("templatename") != null)
               {
                  msg.FormatValue("TemplateName=" + rs.getString("templatename"));
               }
               if (rs.getString("istobeemailed") != null)
               {
                  // The value is converted with StringUtil.toBool, defaulting to false, so the
                  // text sent is "True" or "False" whatever was supplied.
                  msg.FormatValue("IsToBeEmailed=" + StringUtil.toBool(rs.getString("istobeemailed"), false));
               }
               if (rs.getString("istaxincluded") != null)
               {
                  // Unlike istobeemailed, the tax-included value is passed through exactly as
                  // given.
                  msg.FormatValue("IsTaxIncluded=" + rs.getString("istaxincluded"));
               }
               if (rs.getString("taxitem") != null)
               {
                  msg.SetOverrides(rs.getString("taxitem"));
               }
               if (rs.getString("taxitemid") != null)
               {
                  msg.SetDefaults(rs.getString("taxitemid"));
               }
         }
         catch (System.Exception ex)
         {
            // This wraps the exception in the same way as WriteResponse, so callers see a single
            // exception type.
            throw new QbxmlException(ex);
         }
      }

      /// <summary>
      /// Applies line-item input from rs to msg. In mode 0 the existing lines are cleared and one
      /// profile is appended per input row. In mode 1 each row must carry item_behavior: ADD
      /// appends a line, and DELETE or UPDATE find an existing line by itemlineid. Group rows may
      /// be taken over by SyncLineItems, and their records are applied after the loop.
      /// deleteabsentlines can remove lines that were not mentioned, and removing the final line
      /// throws.
      /// </summary>
      protected internal void ReadLineItemUpdates(IDocumentModel rs, ProfileFacade msg)
      {
         string[] idx = null;
         LineItemList idxAdd = new LineItemList();
         int itemCnt = 0;
         int i;
         int j;

         if (GetQbXmlMode() == 1)
         {
            // idx holds the line ids as they were before any edits. Lookups by itemlineid search
            // this array rather than msg.
            idx = new string[msg.GetProfileCount()];

            for (i = 0; i < msg.GetProfileCount(); i++)
            {
               idx[i] = msg.GetProfileName(i);
               // Only existing profiles with a non-void group id get a LineItemRecord. These
               // records are handed to SyncLineItems and written back after the loop.
               if (!StringUtil.isVoid(msg.GetProfileBadge(i)))
               {
                  LineItemRecord gro = new LineItemRecord();
                  gro.SetMode(6);
                  gro.SetHeader(msg.GetCatalog());
                  gro.SetSummary(msg.GetProfileTitle(i));
                  idxAdd.Add(gro);
               }
            }
            // In update mode the row count is the number of item_behavior values, so rows beyond
            // that count are ignored.
            itemCnt = rs.getCount("item_behavior");
            
         }
         else if(GetQbXmlMode() == 0)
         {
            // In add mode the row count is the largest count among all properties matching item*.
            // For example, three itemname values and two itemquantity values give 3 rows.
            IPropertyMap paramAccess = rs.getPropertyMap();
            string[] itemCols = paramAccess.getNames("item*");
            itemCnt = 0;
            for(i=0; i<itemCols.Length; i++)
            {
              if(paramAccess.getCount(itemCols[i])>itemCnt)
                 itemCnt=paramAccess.getCount(itemCols[i]);
            }
            // clears all existing items for add
            msg.ClearProfiles();
         }

         FieldSet<string> itemPropertyList = new FieldSet<string>();
         // Collects a comma-separated list of the line ids named by non-ADD rows and by matched
         // group records. deleteabsentlines later keeps exactly the original ids found in this
         // text.
         String deleteIDAlles = "";
         for (i = 0; i < itemCnt; i++)
         {
            string tmpItemName = rs.getString("itemname", i);
            string tmpItemId = rs.getString("itemid", i);
            string tmpItemLineID = rs.getString("itemlineid", i);
            string tmpItemGroup = rs.getString("itemgroup", i);
            string tmpItemGroup_listID = rs.getString("itemgroupid", i);
            string tmpItemDescription = rs.getString("itemdescription", i);
            string tmpItemQuantity = rs.getString("itemquantity", i);
            string tmpItemOther1 = rs.getString("itemother1", i);
            string tmpItemOther2 = rs.getString("itemother2", i);
            string tmpItemRate = rs.getString("itemrate", i);

            // Same stripping as in the output path: an input rate of "12.5%" is stored as "12.5".
            if ((!StringUtil.isVoid(tmpItemRate)) && tmpItemRate.EndsWith("%"))
               tmpItemRate = tmpItemRate.Substring(0, tmpItemRate.Length - 1);

            string tmpItemRatePercent = rs.getString("itemratepercent", i);
            string tmpItemPriceLevelName = rs.getString("itempricelevel", i);
            string tmpItemPriceLevelId = rs.getString("itempricelevelid", i);
            string tmpItemTaxCodeName = rs.getString("itemtaxcode", i);
            string tmpItemTaxCodeId = rs.getString("itemtaxcodeid", i);
            string tmpItemAmount = rs.getString("itemamount", i);
            string tmpItemServiceDate = rs.getString("itemservicedate", i);
            string tmpItemUnitOfMeasure = rs.getString("itemunitofmeasure", i);
            string tmpItemClass = rs.getString("itemclass", i);
            string tmpItemClassId = rs.getString("itemclassid", i);
            string tmpItemOverrideAccount = rs.getString("itemoverrideaccount", i);
            string tmpItemOverrideAccountId = rs.getString("itemoverrideaccountid", i);
            string tmpItemInventorySiteId = rs.getString("iteminventorysiteid", i);
            string tmpItemInventorySiteName = rs.getString("iteminventorysitename", i);
            string tmpItemSerialNumber = rs.getString("itemserialnumber", i);
            string tmpItemLotNumber = rs.getString("itemlotnumber", i);
            string tmpItemBehavior = rs.getString("item_behavior", i);

            if (!itemPropertyList.Contains(tmpItemLineID))
            {
               itemPropertyList.Add(tmpItemLineID);
            }

            // enumerate through all the items of the SalesReceipt and DELETE OR UPDATE the item if found
            int findIdx = i;
            // In add mode findIdx stays at i, which is the profile appended for this row at the
            // AddProfile call below, since the list started empty after ClearProfiles.
            if (GetQbXmlMode() == 1)
            {
               // Every update row must say what to do, even if it only names a group.
               if (StringUtil.isVoid(tmpItemBehavior))
               {
                  throw new QbxmlException("The item_behavior must be specified for Update items.");
               }

               // A row naming a group, a group id or a line id is first offered to SyncLineItems.
               // If that call returns true, the row is fully handled and nothing else is applied
               // to msg.
               if (!(StringUtil.isVoid(tmpItemGroup) && StringUtil.isVoid(tmpItemGroup_listID) && StringUtil.isVoid(tmpItemLineID)))
               {
                  if (this.SyncLineItems(idxAdd, 6, rs, i))
                     continue;
               }

               // The comparison is case-insensitive through ToUpper. A new line is appended, and
               // findIdx points at it, using the profile count read before the add.
               if (tmpItemBehavior.ToUpper().Equals("ADD"))
               {
                  // Force new line ID to be negative to ADD a new line item
                  tmpItemLineID = "-1";
                  findIdx = msg.GetProfileCount();
                  msg.AddProfile();
               }
               else
               {
                  // Every behavior other than ADD, including an unrecognized one, needs a line id
                  // that exists in idx. A missing or unknown id throws before msg is changed.
                  if (StringUtil.isVoid(tmpItemLineID) == false)
                  {
                     // The id is recorded even for DELETE. deleteabsentlines only checks the ids
                     // of the original lines, and a deleted one is already gone from msg.
                     deleteIDAlles = deleteIDAlles + tmpItemLineID + ",";

                     for (j = 0; j < idx.Length; j++)
                     {
                        if (idx[j].Equals(tmpItemLineID))
                        {
                           findIdx = j;
                           break;
                        }
                     }
                     if (j == idx.Length) // failure
                     {
                        throw new QbxmlException("The line item of lineid " + tmpItemLineID + " can not be found.");
                     }
                  }
                  else
                  {
                     throw new QbxmlException("The itemlineid must be specified for update or delete line items.");
                  }
               }

               // The profile and its entry in idx are removed together, so later lookups in idx
               // keep matching msg positions. For example, deleting B from [A,B,C] leaves [A,C],
               // and C's index becomes 1.
               if (tmpItemBehavior.ToUpper().Equals("DELETE"))
               {
                  msg.RemoveProfileAt(findIdx);
                  string[] shiftedIdx = new string[idx.Length - 1];
                  Array.Copy(idx, 0, shiftedIdx, 0, findIdx);
                  Array.Copy(idx, findIdx + 1, shiftedIdx, findIdx, idx.Length - findIdx - 1);
                  idx = shiftedIdx;
                  continue;
               }
               else if (tmpItemBehavior.ToUpper().Equals("UPDATE"))
               {
                  // For UPDATE, absent (null) group, name and id values are filled from the
                  // existing line, so the group-or-item decision below reflects the current line.
                  // An empty string is not replaced and counts as void.
                  if (tmpItemGroup == null)
                     tmpItemGroup = msg.GetProfileStatus(findIdx);

                  if (tmpItemGroup_listID == null)
                     tmpItemGroup_listID = msg.GetProfileBadge(findIdx);

                  if (tmpItemName == null)
                     tmpItemName = msg.GetProfileNote(findIdx);

                  if (tmpItemId == null)
                     tmpItemId = msg.GetProfilePath(findIdx);
               }

               // set the line item ID in the message for the specified index
               msg.SetProfileName(findIdx, tmpItemLineID);
            }
            else if (GetQbXmlMode() == 0)
            {
               // Add mode appends one profile per input row, including rows that turn out to have
               // no item or group data.
               msg.AddProfile();
            }

            // isLineItem ends up true exactly when a group name or group id is present. That case
            // takes the branch that writes only the group fields. All other rows take the item
            // branch.
            bool isLineItem = false;
            if (!(StringUtil.isVoid(tmpItemGroup) && StringUtil.isVoid(tmpItemGroup_listID)))
            {
               isLineItem = true;
            }
            else
            {
               if (!(StringUtil.isVoid(tmpItemName) && StringUtil.isVoid(tmpItemId)))
               {
                  isLineItem = false;
               }
            }

            // Quantity and unit of measure are written for both branches, before the group-or-item
            // split.
            if (StringUtil.isVoid(tmpItemQuantity) == false)
            {
               msg.SetProfileOwner(findIdx, tmpItemQuantity);
            }

            if (this.HasRequestValue(tmpItemUnitOfMeasure))
            {
               msg.SetProfileUrl(findIdx, tmpItemUnitOfMeasure);
            }
            if (isLineItem)
            {
               if (StringUtil.isVoid(tmpItemGroup) == false)
               {
                  msg.SetProfileStatus(findIdx, tmpItemGroup);
               }
               if (StringUtil.isVoid(tmpItemGroup_listID) == false)
               {
                  msg.SetProfileBadge(findIdx, tmpItemGroup_listID);
               }
            }
            else
            {
               // item line
               if (StringUtil.isVoid(tmpItemName) == false)
               {
                  msg.SetProfileNote(findIdx, tmpItemName);

               }
               if (StringUtil.isVoid(tmpItemId) == false)
               {
                  msg.SetProfilePath(findIdx, tmpItemId);
               }

               if (this.HasRequestValue(tmpItemDescription))
               {
                  msg.SetProfileKind(findIdx, tmpItemDescription);
               }

               if (this.HasRequestValue(tmpItemClass))
               {
                  msg.SetProfileTag(findIdx, tmpItemClass);
               }
               if (this.HasRequestValue(tmpItemClassId))
               {
                  msg.SetProfileFormat(findIdx, tmpItemClassId);
               }

               // An amount is applied only when no rate percent is given. For example, itemamount
               // 5.00 together with itemratepercent 10 leaves the amount unset.
               if ((StringUtil.isVoid(tmpItemAmount) == false) && StringUtil.isVoid(tmpItemRatePercent))
                  msg.SetProfileHint(findIdx, tmpItemAmount);

               if (this.HasRequestValue(tmpItemTaxCodeName))
               {
                  msg.SetProfileComment(findIdx, tmpItemTaxCodeName);
               }
               if (this.HasRequestValue(tmpItemTaxCodeId))
               {
                  msg.SetProfileSource(findIdx, tmpItemTaxCodeId);
               }

               if (this.HasRequestValue(tmpItemOther1))
               {
                  msg.SetProfileMode(findIdx, tmpItemOther1);
               }

               if (this.HasRequestValue(tmpItemOther2))
               {
                  msg.SetProfileWeight(findIdx, tmpItemOther2);
               }

               if (this.HasRequestValue(tmpItemServiceDate))
               {
                  msg.SetProfileGroup(findIdx, FormatIsoDate(tmpItemServiceDate));
               }
               if (this.HasRequestValue(tmpItemOverrideAccount))
               {
                  msg.SetProfileScope(findIdx, tmpItemOverrideAccount);
               }
               if (this.HasRequestValue(tmpItemOverrideAccountId))
               {
                  msg.SetProfileRange(findIdx, tmpItemOverrideAccountId);
               }
               if (this.HasRequestValue(tmpItemInventorySiteId))
               {
                  // Extended fields use the same indexed path form as the output side, built with
                  // findIdx so that ADD rows target the appended line.
                  msg.FormatValue("LineItems[" + findIdx + "]" + ".InventorySiteId=" + tmpItemInventorySiteId);
               }
               if (this.HasRequestValue(tmpItemInventorySiteName))
               {
                  msg.FormatValue("LineItems[" + findIdx + "]" + ".InventorySiteName=" + tmpItemInventorySiteName);
               }
               if (this.HasRequestValue(tmpItemSerialNumber))
               {
                  msg.FormatValue("LineItems[" + findIdx + "]" + ".SerialNumber=" + tmpItemSerialNumber);
               }
               if (this.HasRequestValue(tmpItemLotNumber))
               {
                  msg.FormatValue("LineItems[" + findIdx + "]" + ".LotNumber=" + tmpItemLotNumber);
               }

               // Only the first non-void value among rate, rate percent, price level name and
               // price level id is applied. A rate therefore wins over every other pricing input.
               if (StringUtil.isVoid(tmpItemRate) == false)
               {
                  msg.SetProfileLabel(findIdx, tmpItemRate);

               }
               else if (StringUtil.isVoid(tmpItemRatePercent) == false)
               {
                  msg.SetProfileRegion(findIdx, tmpItemRatePercent);

               }
               else if (StringUtil.isVoid(tmpItemPriceLevelName) == false)
               {
                  msg.SetProfileCulture(findIdx, tmpItemPriceLevelName);

               }
               else if (StringUtil.isVoid(tmpItemPriceLevelId) == false)
               {
                  msg.SetProfileToken(findIdx, tmpItemPriceLevelId);
               }
            }

            // For an UPDATE without an amount or a percent, the amount is recomputed from the
            // line's stored rate times its quantity. For example, rate 2.50 and quantity 4 give
            // 10. The recomputation is skipped when either parsed value is negative.
            if (GetQbXmlMode() == 1)
               if (tmpItemBehavior.ToUpper().Equals("UPDATE"))
                  if (StringUtil.isVoid(tmpItemAmount) && StringUtil.isVoid(tmpItemRatePercent))
                  {
                     double tmpAmount = 0.0, tmpQty = 0.0;
                     tmpAmount = this.ParseAmountOrNegative(msg.GetProfileLabel(findIdx));
                     tmpQty = this.ParseAmountOrNegative(msg.GetProfileOwner(findIdx));
                     if (tmpAmount >= 0 && tmpQty >= 0)
                     {
                        msg.SetProfileHint(findIdx, this.FormatAmount(tmpAmount * tmpQty));
                     }
                  }
         }

         // Group records collected before the loop are applied now, after all row-level adds and
         // deletes have changed msg.
         if (GetQbXmlMode() == 1)
         {
            for (i = 0; i < idxAdd.GetCount(); i++)
            {
               int listCnt = msg.GetProfileCount();
               LineItemRecord gro = (LineItemRecord)idxAdd.GetAt(i);
               String cmpName = gro.GetNote();
               // A record whose note is "-1" becomes a new profile at the end of the list. Its
               // title is set at listCnt, the count read before AddProfile.
               if (cmpName.Equals("-1"))
               {
                  // add new group set
                  msg.AddProfile();
                  msg.SetProfileTitle(listCnt, gro.GetSummary());
               }
               else
               {
                  // An existing group is matched by comparing its note with the current line ids.
                  // Its id is added to the kept list so that deleteabsentlines leaves it in place.
                  deleteIDAlles = deleteIDAlles + cmpName + ",";
                  for (j = 0; j < listCnt; j++)
                  {
                     if (cmpName.Equals(msg.GetProfileName(j)))
                     {
                        msg.SetProfileTitle(j, gro.GetSummary());
                        break;
                     }
                  }
               }
            }

            // DeleteAbsentLines was specified, so clear out line items that weren't specified here
            if ((GetQbXmlMode() == 1) && (StringUtil.isVoid(rs.getString("deleteabsentlines")) == false))
            {
               // Lowercasing the value makes the "salesreceiptlineitems" test case-insensitive,
               // and it is a substring test on the whole option value.
               String deleteAbsentLines = rs.getString("deleteabsentlines").ToLower();
               if (deleteAbsentLines.Contains("salesreceiptlineitems"))
               {
                  for (i = 0; i < idx.Length; i++)
                  {
                     string findmeform = idx[i];
                     // An original line is removed when its id does not appear as a substring of
                     // the comma-joined list. With a list of "X,Y,", only lines X and Y remain.
                     if (deleteIDAlles.IndexOf(findmeform) == -1)
                     {
                        for (j = 0; j < msg.GetProfileCount(); j++)
                        {
                           if (findmeform.Equals(msg.GetProfileName(j)))
                           {
                              msg.RemoveProfileAt(j);
                              break;
                           }
                        }
                     }
                  }
               }
            }

            // You cannot delete the last line item, so throw an exception
            if (msg.GetProfileCount() == 0)
               throw new QbxmlException("You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");

         }
      }

      /// <summary>
      /// When logfile is set, writes the request archive labeled "Update request" for mode 1 or
      /// "Add request" for mode 0. Any other mode logs the writer's string form followed by
      /// "request sent".
      /// </summary>
      protected internal void LogRequest(IDocumentModel rs, ProfileFacade msg)
      {
         String logfile = rs.getString("logfile");
         if (!StringUtil.isVoid(logfile))
         {
            String logData = "";
            if (GetQbXmlMode() == 1)
            {
               logData = logData + "Update request:\r\n" + msg.GetArchive() + "\r\n";
            }
            else if (GetQbXmlMode() == 0)
            {
               logData = logData + "Add request:\r\n" + msg.GetArchive() + "\r\n";
            }
            else
            {
               logData = logData + StringUtil.toString(this) + " request sent" + "\r\n";
            }
            Logger.I(logfile).e(3, "\r\n" + logData);
         }
      }

      /// <summary>
      /// When logfile is set, writes msg.GetSnapshot() under a "Response:" label. WriteResponse
      /// calls this before mapping.
      /// </summary>
      protected internal void LogResponse(IDocumentModel rs, ProfileFacade msg)
      {
         String logfile = rs.getString("logfile");
         if (!StringUtil.isVoid(logfile))
         {
            Logger.I(logfile).e(3, "\r\nResponse:\r\n" + msg.GetSnapshot());
         }
      }

      /// <summary>
      /// Adds no state of its own. All configuration lives in the base class and in the static
      /// OutputSchema.
      /// </summary>
      public SalesReceiptWriter() : base()
      {
      }

      /// <summary>
      /// Runs once before the type is first used. It assembles OutputSchema from literal tags, the
      /// base address output tags for billing and shipping, and the base specs for item and
      /// transaction custom fields.
      /// </summary>
      static SalesReceiptWriter()
      {
            OutputSchema = 
                "<output name=referencenumber                desc='Transaction reference number.'/>" +
                "<output name=id                       desc='Transaction ID.'/>" +
                "<output name=customername             desc='Customer name this transaction is recorded under.'/>" +
                "<output name=customerid               desc='Customer name this transaction is recorded under.'/>" +
                "<output name=date                     desc='Transaction date.'/>" +
                "<output name=shipmethod                  desc='Shipping method.'/>" +
                "<output name=shipmethodid                desc='Shipping method.'/>" +
                "<output name=shipdate                 desc='Shipping date.'/>" +
                "<output name=memo                     desc='Memo regarding this transaction.'/>" +
                "<output name=fob                      desc='Freight on board.'/>" +
                "<output name=totalamount              desc='Total amount for this transaction.'/>" +
                "<output name=message                  desc='Message to customer.'/>" +
                "<output name=salesrep             desc='Reference to (initials of) sales rep.'/>" +
                "<output name=salesrepid               desc='Reference to (initials of) sales rep.'/>" +
                "<output name=class                    desc='A reference to the class of transaction.'/>" +
                "<output name=classid                  desc='A reference to the class of transaction.'/>" +
                QbRequestWriter.BuildAddressOutputTags("billing", "SalesReceipt", "billing ") +
                QbRequestWriter.BuildAddressOutputTags("shipping", "SalesReceipt", "shipping ") +
                "<output name=subtotal                 desc='Gross subtotal. This does not include tax/amount already paid.'/>" +
                "<output name=tax                      desc='Total sales tax applied to this transaction.'/>" +
                "<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" +
                "<output name=taxpercent               desc='Percentage charged for sales tax.'/>" +
                "<output name=itemcount                desc='The count of line items.'/>" +
                "<output name=itemid#                  desc='Item id.'/>" +
                "<output name=itemname#                desc='Item name.'/>" +
                "<output name=itemlineid#              desc='The line id of the item. This lineId can be used to update this item.'/>" +
                "<output name=itemgroup#               desc='Item group name. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemgroupid#             desc='Item group id. Reference to a group of line items this item is part of.'/>" +
                "<output name=itemdescription#         desc='Item description.'/>" +
                "<output name=itemquantity#            desc='Item quantity.'/>" +
                "<output name=itemother1#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
                "<output name=itemother2#              desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
                "<output name=itemrate#                desc='Item rate.'/>" +
                "<output name=itemratepercent#         desc='Line item field: A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
                "<output name=itemtaxcode#             desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemtaxcodeid#           desc='Sales tax information for this item (taxable or non-taxable).'/>" +
                "<output name=itemamount#              desc='Total amount for this item.'/>" +
                "<output name=itemservicedate#         desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
                "<output name=itemunitofmeasure#       desc='Unit of measure describing the Quantity.'/>" +
                "<output name=itemclass#               desc='Line item field: Reference to the class of the item.'/>" +
                "<output name=itemclassid#             desc='Line item field: Reference to the class of the item.'/>" +
                "<output name=itemoverrideaccount#     desc='An account which will override the default account for the line item.'/>" +
                "<output name=itemoverrideaccountid#   desc='An account which will override the default account for the line item.'/>" +
                "<output name=iteminventorysiteid#     desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=iteminventorysitename#   desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
                "<output name=itemserialnumber#        desc='The serial number of this item. This needs QBXML version at least 11.0.'/>" +
                "<output name=itemlotnumber#           desc='The lot number of this item. This needs QBXML version at least 11.0.'/>" +
                QbRequestWriter.ItemCustomFieldsOutputSpec +
                "<output name=ispending                desc='Transaction status (whether this transaction has been completed or it is still pending).'/>" +
                "<output name=checknumber              desc='Check number.'/>" +
                "<output name=paymentmethod                  desc='Payment method.'/>" +
                "<output name=paymentmethodid                desc='Payment method.'/>" +
                "<output name=depositaccount                desc='Account name where this payment is deposited.'/>" +
                "<output name=depositaccountid              desc='Account id where this payment is deposited.'/>" +
                "<output name=duedate                  desc='Appears in a variety of transactions. The date when payment is due.'/>" +
                "<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed. If set to true, the \"To Be Printed\" box in the QuickBooks user interface will be checked.'/>" +
                "<output name=istobeemailed            desc='Whether this invoice is to be emailed.'/>" +
                "<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
                "<output name=customertaxcode          desc='The tax code specific to this customer.'/>" +
                "<output name=customertaxcodeid        desc='The tax code specific to this customer.'/>" +
                "<output name=txnnumber                desc='The transaction number.'/>" +
                "<output name=template                 desc='Template used by this transaction.'/>" +
                "<output name=templateid               desc='Template used by this transaction.'/>" +
                "<output name=timecreated              desc='The time the Salesreceipt was created.'/>" +
                "<output name=timemodified             desc='The time the Salesreceipt was modified.'/>" +
                "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
                QbRequestWriter.CustomFieldOutputSpec;
      }
   }
}
