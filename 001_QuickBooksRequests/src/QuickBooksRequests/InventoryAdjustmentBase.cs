/*
 * Provides the shared inputs, outputs and request and response steps for inventory adjustment
 * commands. InputSchema and OutputSchema are spec fragments whose names match the keys this class
 * reads and writes. AddReferenceFields and AddLineItems copy command inputs into a DeleteRequest.
 * AppendDefaultResult, ProcessWithFilter and ProcessRequest log the response and write output
 * fields back through Yw, with one row per transaction or one per line item. GetQbXmlMode,
 * supplied by a subclass, decides how LogRequest describes the request.
 */
using System;


namespace QuickBooksRequests
{
    class InventoryAdjustmentBase : QbRequestWriter
    {
        /// <summary>
        /// Names ending in '#' are per-line inputs. AddLineItems reads them by index with Ym under
        /// the name without the '#'.
        /// </summary>
        public static string InputSchema = "<input name=referencenumber          desc='The transaction reference number.'/>" +
                                                  "<input name=account                  desc='The name of the Expense or Income account from which the Inventory Adjustment affects. Either account or accountid must be specified.'/>" +
                                                  "<input name=accountid                desc='The id of the Expense or Income account from which the Inventory Adjustment affects. Either account or accountid must be specified.'/>" +
                                                  "<input name=class                    desc='A reference to the class of transaction.'/>" +
                                                  "<input name=classid                  desc='A reference to the class of transaction.'/>" +
                                                  "<input name=customername             desc='The name of the customer on the inventory adjustment.'/>" +
                                                  "<input name=customerid               desc='The id of the customer on the inventory adjustment.'/>" +
                                                  "<input name=memo                     desc='A memo regarding this transaction.'/>" +
                                                  "<input name=inventorysite            desc='The name of the inventory site on the inventory adjustment.'/>" +
                                                  "<input name=inventorysiteid          desc='The id of the inventory site on the inventory adjustment.'/>" +
                                                  "<input name=date                     desc='The date of the transaction.'/>" +
                                                  "<input name=itemid#                  desc='The item identifier.'/>" +
                                                  "<input name=itemname#                desc='The item name.'/>" +
                                                  "<input name=itemnewquantity#         desc='The new quantity for this adjustment.'/>" +
                                                  "<input name=itemnewvalue#            desc='New value of this adjustment.'/>" +
                                                  "<input name=itemquantitydiff#        desc='The change in quantity for this adjustment.'/>" +
                                                  "<input name=itemlotnumber#           desc='The lot number for this adjustment.'/>";

        /// <summary>
        /// These keys match the ones WriteCommonFields and WriteLineItems pass to Yw. The value for
        /// id comes from request.p() under the TxnID filter, and itemcount comes from t().
        /// </summary>
        public static string OutputSchema = "<output name=referencenumber          desc='The transaction reference number.'/>" +
                                                  "<output name=id                       desc='The unique identifier for the inventory adjustment.'/>" +
                                                  "<output name=account                  desc='The name of the Expense or Income account from which the Inventory Adjustment affects.'/>" +
                                                  "<output name=accountid                desc='The id of the Expense or Income account from which the Inventory Adjustment affects.'/>" +
                                                  "<output name=class                    desc='A reference to the class of transaction.'/>" +
                                                  "<output name=classid                  desc='A reference to the class of transaction.'/>" +
                                                  "<output name=customername             desc='The name of the customer on the inventory adjustment.'/>" +
                                                  "<output name=customerid               desc='The id of the customer on the inventory adjustment.'/>" +
                                                  "<output name=memo                     desc='A memo regarding this transaction.'/>" +
                                                  "<output name=inventorysite            desc='The name of the inventory site on the inventory adjustment.'/>" +
                                                  "<output name=inventorysiteid          desc='The id of the inventory site on the inventory adjustment.'/>" +
                                                  "<output name=date                     desc='The date of the transaction.'/>" +
                                                  "<output name=itemcount                desc='The count of line items.'/>" +
                                                  "<output name=itemid#                  desc='The item identifier.'/>" +
                                                  "<output name=itemname#                desc='The item name.'/>" +
                                                  "<output name=itemlineid#              desc='The line id of the item.'/>" +
                                                  "<output name=itemnewquantity#         desc='The new quantity for this adjustment.'/>" +
                                                  "<output name=itemnewvalue#            desc='New value of this adjustment.'/>" +
                                                  "<output name=itemquantitydiff#        desc='The change in quantity for this adjustment.'/>" +
                                                  "<output name=itemvaluediff#           desc='The change in total value for this adjustment.'/>" +
                                                  "<output name=itemlotnumber#           desc='The lot number for this adjustment.'/>" +
                                                  "<output name=timecreated              desc='The time the invoice was created.'/>" +
                                                  "<output name=timemodified             desc='The time the invoice was modified.'/>" +
                                                  "<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>";

        /// <summary>
        /// Common fields
        /// </summary>
        protected internal void AddReferenceFields(IDocumentModel cmdProps, DeleteRequest request)
        {
            // Add request id
            if (cmdProps.Yh("referencenumber") != null)
            {
                // Each field in this method is forwarded whenever Yh returns non-null, so an empty
                // value is still passed on. Line item values, by contrast, are each checked with
                // StringUtil.wG first.
                request.Rj(cmdProps.Yh("referencenumber"));
            }

            // add class ref
            if (cmdProps.Yh("class") != null)
            {
                request.H(cmdProps.Yh("class"));
            }

            // add class ref id
            if (cmdProps.Yh("classid") != null)
            {
                request.c(cmdProps.Yh("classid"));
            }

            // Add customer ref
            if (cmdProps.Yh("customername") != null)
            {
                request.v(cmdProps.Yh("customername"));
            }

            // Add customer ref
            if (cmdProps.Yh("customerid") != null)
            {
                request.S(cmdProps.Yh("customerid"));
            }

            // Add memo
            if (cmdProps.Yh("memo") != null)
            {
                request.Rg(cmdProps.Yh("memo"));
            }

            // Set the InventorySite
            if (cmdProps.Yh("inventorysite") != null)
            {
                // The inventory site has no dedicated setter here and goes through RL as a
                // "Key=value" string. WriteCommonFields reads it back with RL under the same key.
                request.RL("InventorySiteName=" + cmdProps.Yh("inventorysite"));
            }

            // Set the InventorySiteId
            if (cmdProps.Yh("inventorysiteid") != null)
            {
                request.RL("InventorySiteId=" + cmdProps.Yh("inventorysiteid"));
            }

            // Set the transaction date
            if (cmdProps.Yh("date") != null)
            {
                // The date is passed through FormatIsoDate before it reaches Rx.
                request.Rx(FormatIsoDate(cmdProps.Yh("date")));
            }
        }

        /// <summary>
        /// Line item fields
        /// </summary>
        protected internal void AddLineItems(IDocumentModel cmdProps, DeleteRequest request)
        {
            // Get the number of line items
            int index1 = cmdProps.Yd("itemid");
            int index2 = cmdProps.Yd("itemname");

            // The line count is the larger of the two Yd results, so a line can be named by either
            // id or name. For example, 2 item ids and 3 item names give 3 passes, with i running
            // from 0 to 2.
            int count = (index1 > index2) ? index1 : index2;

            for (int i = 0; i < count; i++)
            {
                // The same index i selects both the input values and the request line that the
                // setters below address.
                string itemName = cmdProps.Ym("itemname", i);
                string itemId = cmdProps.Ym("itemid", i);
                string itemNewQuantity = cmdProps.Ym("itemnewquantity", i);
                string itemNewValue = cmdProps.Ym("itemnewvalue", i);
                string itemQuantityDiff = cmdProps.Ym("itemquantitydiff", i);
                string itemLotNumber = cmdProps.Ym("itemlotnumber", i);

                // Create a new item
                request.H();

                // H() has already been called for this pass, so each pass adds exactly one H call
                // even if every field of the line is skipped because StringUtil.wG is true for it.
                if (!StringUtil.wG(itemName))
                    request.F(i, itemName);

                if (!StringUtil.wG(itemId))
                    request.D(i, itemId);

                if (!StringUtil.wG(itemNewQuantity))
                    request.B(i, itemNewQuantity);

                if (!StringUtil.wG(itemNewValue))
                    request.y(i, itemNewValue);

                if (!StringUtil.wG(itemQuantityDiff))
                    request.c(i, itemQuantityDiff);

                // The lot number goes through RL as Adjustments[i].LotNumber=value. WriteLineItems
                // reads it back with the same path without the "=".
                if (!StringUtil.wG(itemLotNumber))
                    request.RL("Adjustments[" + i + "].LotNumber=" + itemLotNumber);
            }
        }

        private void WriteCommonFields(IDocumentModel cmdProps, DeleteRequest request, FieldSet<string> fields) // fields = Which item to process
        {
            // When B() returns 0, every block below writes its output. Otherwise only blocks whose
            // key is in the set run; for example, a set holding just "Memo" writes only memo.
            int fieldsCount = fields.B();

            if ((fieldsCount == 0) || fields.Contains("TxnID"))
            {
                cmdProps.Yw("id", request.p());
            }

            if ((fieldsCount == 0) || fields.Contains("RefNumber"))
            {
                cmdProps.Yw("referencenumber", request.N());
            }

            if ((fieldsCount == 0) || fields.Contains("AccountRef"))
            {
                cmdProps.Yw("accountid", request.c());
                cmdProps.Yw("account", request.G());
            }

            if ((fieldsCount == 0) || fields.Contains("ClassRef"))
            {
                cmdProps.Yw("classid", request.F());
                cmdProps.Yw("class", request.M());
            }

            if ((fieldsCount == 0) || fields.Contains("CustomerRef"))
            {
                cmdProps.Yw("customerid", request.B());
                cmdProps.Yw("customername", request.D());
            }

            if ((fieldsCount == 0) || fields.Contains("Memo"))
            {
                cmdProps.Yw("memo", request.K());
            }

            // Date, creation time and modification time are also skipped when StringUtil.wG is
            // true for the value, so those output keys may not be written at all.
            if (((fieldsCount == 0) || fields.Contains("TxnDate")) && !StringUtil.wG(request.y()))
            {
                cmdProps.Yw("date", request.y());
            }

            if ((fieldsCount == 0) || fields.Contains("InventorySiteRef"))
            {
                cmdProps.Yw("inventorysiteid", request.RL("InventorySiteId"));
                cmdProps.Yw("inventorysite", request.RL("InventorySiteName"));
            }

            if (((fieldsCount == 0) || fields.Contains("TimeCreated")) && !StringUtil.wG(request.RL("TimeCreated")))
            {
                cmdProps.Yw("timecreated", request.RL("TimeCreated"));
            }

            if (((fieldsCount == 0) || fields.Contains("TimeModified")) && !StringUtil.wG(request.RL("TimeModified")))
            {
                cmdProps.Yw("timemodified", request.RL("TimeModified"));
            }

            if ((fieldsCount == 0) || fields.Contains("EditSequence"))
            {
                cmdProps.Yw("editsequence", request.RL("EditSequence"));
            }

            if ((fieldsCount == 0) || fields.Contains("InventoryAdjustmentLineRet"))
            {
                // The t() value that is written as itemcount is the same value that bounds the
                // loop in WriteLineItems.
                int count = request.t();
                cmdProps.Yw("itemcount", count + "");
            }
        }

        /// <summary>
        /// Writes each line's values under '#' names. When printRowOut is true, each line also gets
        /// the common fields, rows@next and a Ps call, so it becomes its own row.
        /// </summary>
        private void WriteLineItems(IDocumentModel cmdProps, DeleteRequest request, bool printRowOut, string rowsNext, FieldSet<string> fields)
        {
            // Get the number of line items
            int count = request.t();

            // Get each line item
            for (int i = 0; i < count; i++)
            {
                cmdProps.Yw("itemid#", request.I(i));
                cmdProps.Yw("itemname#", request.x(i));
                cmdProps.Yw("itemlineid#", request.U(i));
                cmdProps.Yw("itemnewquantity#", request.a(i));
                cmdProps.Yw("itemnewvalue#", request.K(i));
                cmdProps.Yw("itemquantitydiff#", request.D(i));
                cmdProps.Yw("itemvaluediff#", request.e(i));
                cmdProps.Yw("itemlotnumber#", request.RL("Adjustments[" + i + "].LotNumber"));

                if (printRowOut)
                {
                    // Output common fields
                    this.WriteCommonFields(cmdProps, request, fields);

                    // This runs once per line here, compared with once per transaction in the
                    // ProcessRequest else branch.
                    cmdProps.Yw("rows@next", rowsNext);
                    cmdProps.Ps();
                }
            }
        }

        /// <summary>
        /// Process cmdProps and add it in the request.
        /// </summary>
        protected internal void AppendDefaultResult(IDocumentModel cmdProps, DeleteRequest request)
        {
            // Pass empty params
            ProcessWithFilter(cmdProps, request, new FieldSet<string>());
        }

        /// <summary>
        /// Supplies an empty string as rowsNext, so every row written gets "" for rows@next.
        /// </summary>
        protected internal void ProcessWithFilter(IDocumentModel cmdProps, DeleteRequest request, FieldSet<string> fields)
        {
            // Pass empty rows
            ProcessRequest(cmdProps, request, "", fields);
        }

        /// <summary>
        /// The response is logged first, and then output is written in one of two shapes. With
        /// outputitem "lineitem" and 3 lines, WriteLineItems calls Ps three times, and each row
        /// repeats the common fields. Any other value writes the common fields and all line values,
        /// and then calls Ps once.
        /// </summary>
        protected internal void ProcessRequest(IDocumentModel cmdProps, DeleteRequest request, string rowsNext, FieldSet<string> fields)
        {
            try
            {
                // And check for the output
                LogResponse(cmdProps, request);

                string outputItem = cmdProps.Yh("outputitem");

                // The "lineitem" branch is chosen only when StringUtil.wG is false for outputitem
                // and the value equals "lineitem" exactly. Any other value falls through to the
                // transaction shape.
                if (!StringUtil.wG(outputItem) && outputItem.Equals("lineitem"))
                {
                    WriteLineItems(cmdProps, request, true, rowsNext, fields);
                }
                else
                {
                    // Print fields
                    this.WriteCommonFields(cmdProps, request, fields);
                    // printRowOut is false here, so the line values join the single transaction
                    // row that the following Ps call completes.
                    WriteLineItems(cmdProps, request, false, rowsNext, fields);

                    cmdProps.Yw("rows@next", rowsNext);
                    cmdProps.Ps();
                }
            }
            catch (System.Exception e)
            {
                throw new QbxmlException(e);
            }
        }

        protected internal void LogRequest(IDocumentModel cmdProps, DeleteRequest request)
        {
            // Nothing is logged when StringUtil.wG is true for the logfile input.
            string logFile = cmdProps.Yh("logfile");

            if (!StringUtil.wG(logFile))
            {
                String request_string = "";

                // Mode 0 logs the full text from request.U(). Any other mode logs only the text
                // from StringUtil.mL(this) followed by "request sent".
                if (GetQbXmlMode() == 0)
                {
                    request_string = request_string + "Add request:\r\n" + request.U() + "\r\n";
                }
                else
                {
                    request_string = request_string + StringUtil.mL(this) + " request sent\r\n";
                }

                // The built text is prefixed with a line break and passed to Logger.I(logFile).e
                // with the value 3.
                Logger.I(logFile).e(3, "\r\n" + request_string);
            }
        }

        /// <summary>
        /// Called at the start of ProcessRequest, and it logs request.R() under the same logfile
        /// condition as LogRequest.
        /// </summary>
        protected internal void LogResponse(IDocumentModel cmdProps, DeleteRequest request)
        {
            string logFile = cmdProps.Yh("logfile");

            if (!StringUtil.wG(logFile))
            {
                Logger.I(logFile).e(3, "\r\nResponse:\r\n" + request.R());
            }
        }
    }
}
