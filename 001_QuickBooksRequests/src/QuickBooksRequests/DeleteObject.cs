/*
 * Implements QuickBooks request handlers that share one shape: Attach carries out an operation
 * using values read from an IDocumentModel, and GetSessionId returns a text descriptor of the
 * inputs and outputs that operation uses. Most handlers here delete one record in the same
 * sequence. Attach creates a request object and passes it, with the context, to the inherited
 * InitializeRequest. It then requires a non-empty "id" input, hands that id to the request object,
 * logs, makes the object's final call, and writes "id" and "success" outputs before PushOutput.
 * AddVendorCredit builds a VendorCredit add that can be written to a file instead.
 * CloseConnections works against the static QbRequestWriter.OpenConnections table, and
 * DeleteObject deletes any object type through a QueueBridge, optionally from raw XML.
 */
using System;
namespace QuickBooksRequests
{
    /// <summary>
    /// Adds one VendorCredit; unlike the delete handlers it draws header, expense and item input
    /// specs and the static output specs from VendorCreditRequestBuilder, and overrides
    /// GetQbXmlMode.
    /// </summary>
    internal class AddVendorCredit : VendorCreditRequestBuilder, ISessionContext
    { // VendorCreditAdds
        /// <summary>
        /// Initialization, header fields and logging all run before the writetofile check, so a
        /// request saved to file has gone through the same three steps as one that continues to
        /// ApplyEntryList.
        /// </summary>
        public void Attach(IDocumentModel context)
        {
            VendorCreditRequest request = new VendorCreditRequest();

            this.InitializeRequest(context, request);
            this.SetHeaderFields(context, request);
            this.LogRequest(context, request);

            // Any non-empty writetofile input selects file mode: the entry list text is read with
            // FullRequest=True, the text from GetEntryListText03 is saved, and the early return
            // skips ApplyEntryList, SetCustomFields and WriteOutputs, so no outputs are set for
            // that call.
            if (!StringUtil.IsNullOrEmpty(context.GetInput("writetofile")))
            {
                request.ReadEntryListText("FullRequest=True");
                this.SaveRequestToFile(context, request.GetEntryListText03());
                return;
            }

            // Reached only when writetofile is null or empty; SetCustomFields and WriteOutputs
            // follow ApplyEntryList in that order.
            request.ApplyEntryList();

            this.SetCustomFields(context, request);
            this.WriteOutputs(context, request);
        }


        /// <summary>
        /// Builds the descriptor line by line: opening info element, shared namespace and
        /// connection specs, the writetofile spec, input specs, then output specs, and the closing
        /// tag; the returned text keeps exactly this append order.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Adds a VendorCredit in QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine(QbRequestWriter.WriteToFileInputSpec);
            // Header, expense and item input specs come from instance methods, while the four
            // output specs below are static fields of VendorCreditRequestBuilder.
            builder.AppendLine(this.GetHeaderInputSpec());
            builder.AppendLine(QbRequestWriter.CustomFieldInputSpec);
            builder.AppendLine(this.GetExpenseInputSpec());
            builder.AppendLine(this.GetItemInputSpec());
            builder.AppendLine(VendorCreditRequestBuilder.HeaderOutputSpec);
            builder.AppendLine(VendorCreditRequestBuilder.ExpenseOutputSpec);
            builder.AppendLine(VendorCreditRequestBuilder.ItemOutputSpec);
            builder.AppendLine(VendorCreditRequestBuilder.LinkedTxnOutputSpec);
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }


        /// <summary>
        /// Supplies a fixed 0 as this handler's result for the inherited GetQbXmlMode.
        /// </summary>
        protected internal override int GetQbXmlMode()
        {
            int x = 0;
            return x;
        }


    }

    /// <summary>
    /// Closes connections named by guid; it has no request object of its own and works only against
    /// the static OpenConnections table on QbRequestWriter.
    /// </summary>
    internal class CloseConnections : QbRequestWriter, ISessionContext
    { // CloseConnection
        public void Attach(IDocumentModel context)
        {
            // GetInputCount gives how many connectionguid entries exist, and the loop reads them
            // by index from 0 to count minus 1; with two entries num takes 0 and 1, and with a
            // count of zero the body never runs and nothing is closed.
            int list = context.GetInputCount("connectionguid");
            int num = 0;
            while (num < list)
            {
                string text = context.GetInputAt("connectionguid", num);
                // Guids not found in OpenConnections are skipped without any error or output, so
                // an unknown guid in the list does not stop the loop.
                if (QbRequestWriter.OpenConnections.ContainsKey(text))
                {
                    // The stored value is cast to QueryRequest; an entry of any other type would
                    // throw InvalidCastException here and end the loop early.
                    QueryRequest queryRequest = (QueryRequest)QbRequestWriter.OpenConnections.Get(text);
                    // CloseConnection receives both the request and the guid it was found under,
                    // and num advances whether or not a match was found.
                    this.CloseConnection(context, queryRequest, text);
                }
                num++;
            }
        }
        /// <summary>
        /// Besides the shared connection specs, the descriptor declares the connectionguid# input,
        /// which is the key Attach reads by count and index.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                        desc='Closes all specified connections in QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name='connectionguid#'    desc='A unique guid used to identify an individual connection to QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }


        private static string ActionName = "closeconnection";
    }

    /// <summary>
    /// Generic delete that is not tied to one record type; the request comes from SetRequest and is
    /// sent through a QueueBridge rather than a typed request object.
    /// </summary>
    internal class DeleteObject : ObjectAddBase, ISessionContext
    { // DeleteObject

        public void Attach(IDocumentModel context)
        {
            // Request is read right after SetRequest(context) by ConfigureItemQuerySession and
            // later by LogRequestXml, so SetRequest has to stay first.
            this.SetRequest(context);

            QueueBridge queueBridge = new QueueBridge();
            this.ConfigureItemQuerySession(Request, queueBridge);

            // When TryUseRawXml returns true the id is never read and WriteResponse runs with
            // true; otherwise the id branch below runs and ends in WriteResponse with false,
            // matching the descriptor's note that a set rawxml makes the other inputs ignored.
            if (!this.TryUseRawXml(queueBridge))
            {
                string text = context.GetInput("id");
                // Both a missing and an empty id are rejected; text made only of spaces passes
                // this check because it is not equal to "".
                if (text == null || text.Equals(""))
                {
                    throw new QbxmlException("The id must be specified.");
                }

                // On this branch the filter is set from the id, the request XML is logged, and
                // only then is Refresh called, so the log is written after the filter and before
                // Refresh.
                queueBridge.SetFilter(text);
                this.LogRequestXml(Request, queueBridge);
                queueBridge.Refresh();
                // The early return keeps the raw-xml WriteResponse below from running a second
                // time on this branch.
                this.WriteResponse("Object deleted successfully.", queueBridge, false);
                return;
            }
            // Raw-xml branch: same success message, with the last argument true instead of false.
            this.WriteResponse("Object deleted successfully.", queueBridge, true);

        }
        /// <summary>
        /// Declares objectname, objecttype (List or Txn, default List), id and rawxml; objectname
        /// and objecttype are appended together as one line of the returned text.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                         desc='Generic delete, applicable to all objects in your Quickbooks account.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<mirorel:input name=objectname    desc='The name of the object being added. It must be exactly as found in the QuickBooks SDK documentation. For instance: Customer, ItemService etc.'/><mirorel:input name=objecttype    desc='The type of the object being added. List for list items, or Txn for transaction items. Note that the name of the object&apos;s Id property determines the object type: List items have a ListID property, and transaction items have a TxnID property.' Values='List, Txn' def='List'/>");
            builder.AppendLine("<mirorel:input name=id                desc='The id of the object to delete.'/>");
            builder.AppendLine("<mirorel:input name=rawxml            desc='The raw xml to send to Quickbooks processor. If the rawxml is set, the other properties will be ignored and the output will be the unparsed response xml. ' />");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Account by id, wrapping every failure in QbxmlException.
    /// </summary>
    internal class DeleteAccount : AccountRequestBase, ISessionContext
    { //AccountDel

        public void Attach(IDocumentModel context)
        {
            AccountData account = new AccountData();

            try
            {
                // InitializeRequest runs before the id is checked, so it is called even when the
                // request is then rejected for a missing id.
                this.InitializeRequest(context, account);

                // StringUtil.IsNullOrEmpty rejects a missing or empty id; because this throw is
                // inside the try, the catch below wraps this QbxmlException in a second one.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Account you want to delete.");
                }

                // The id is fetched again from the context rather than kept in a local; the
                // outputs below read the same key a third time.
                account.SetListId(context.GetInput("id"));

                this.LogRequest(context, account);
                // If Delete throws, control goes to the catch before any output is set, so success
                // is written only after Delete returns normally.
                account.Delete();

                // The output id echoes the input rather than a value returned by Delete, and
                // success is the literal string true.
                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception from the try block, whatever its type, leaves this method as a
                // QbxmlException built from the original.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Declares a required id input and id and success outputs; these names are the keys Attach
        /// passes to GetInput and SetOutput.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                     desc='Deletes a single Account from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Account ID. Account must exist in the QuickBooks Account list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Account.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Account has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Bill; with no try/catch, exceptions from InitializeRequest, ApplyFilter,
    /// LogRequest or Reset reach the caller unwrapped.
    /// </summary>
    internal class DeleteBill : QbxmlTransactionBuilder, ISessionContext
    { //BillDelete

        public void Attach(IDocumentModel context)
        {
            BillRequest bill = new BillRequest();

            this.InitializeRequest(context, bill);

            // The null test comes before Equals, so a missing id throws QbxmlException rather than
            // NullReferenceException.
            string text = context.GetInput("id");
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the Bill you want to delete.");
            }

            // The validated local text is passed to ApplyFilter, while the outputs below re-read
            // the input from the context.
            bill.ApplyFilter(text);

            this.LogRequest(context, bill);
            // LogRequest sits between ApplyFilter and Reset, so logging sees the request after the
            // id is applied and before Reset is called.
            bill.Reset();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor declares the required id input plus id and success outputs used by Attach.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Bill from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Bill ID. Bill must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Bill.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Bill has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// One of two BillPayment delete handlers that differ only in the value given to SetLimit: 0
    /// here and 1 in DeleteBillPaymentSecond.
    /// </summary>
    internal class DeleteBillPaymentFirst : BillPaymentRequest, ISessionContext
    { //BillPaymentsDel

        /// <summary>
        /// Returns the same descriptor text as DeleteBillPaymentSecond, so the two cannot be told
        /// apart by their descriptors.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                  desc='Deletes a single BillPayment from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='BillPayment ID. BillPayment must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted BillPayment.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the BillPayment has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Uses a ChargeRequest as the request object; the sequence is initialize, SetLimit, id
        /// check, filter, log, Reset, then outputs.
        /// </summary>
        public void Attach(IDocumentModel context)
        {
            ChargeRequest payment = new ChargeRequest();

            try
            {
                this.InitializeRequest(context, payment);
                // SetLimit(0) is applied right after InitializeRequest and before the id check;
                // DeleteBillPaymentSecond passes 1 at the same point and is otherwise identical.
                payment.SetLimit(0);

                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the BillPayment you want to delete.");
                }

                // The id is passed directly from GetInput; the check above has already rejected a
                // null or empty value.
                payment.ApplyFilter(context.GetInput("id"));

                this.LogRequest(context, payment);
                // Reset follows logging; if it throws, no outputs are set and the exception is
                // wrapped below.
                payment.Reset();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Any exception from the try block, including the missing-id QbxmlException, is
                // rethrown as a new QbxmlException built from it.
                throw new QbxmlException(ex);
            }
        }
    }

    /// <summary>
    /// Same steps as DeleteBillPaymentFirst, with the single difference that SetLimit receives 1.
    /// </summary>
    internal class DeleteBillPaymentSecond : BillPaymentRequest, ISessionContext
    { // BillPaymentDel

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                  desc='Deletes a single BillPayment from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='BillPayment ID. BillPayment must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted BillPayment.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the BillPayment has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }

        public void Attach(IDocumentModel context)
        {
            ChargeRequest payment = new ChargeRequest();

            try
            {
                this.InitializeRequest(context, payment);
                // 1 here against 0 in DeleteBillPaymentFirst; this value is the only thing
                // separating the two handlers.
                payment.SetLimit(1);

                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the BillPayment you want to delete.");
                }

                payment.ApplyFilter(context.GetInput("id"));

                this.LogRequest(context, payment);
                // Reset runs after the request is logged, matching the order in the first variant.
                payment.Reset();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Wraps any failure, including the missing-id error thrown above, in a new
                // QbxmlException.
                throw new QbxmlException(ex);
            }
        }
    }

    /// <summary>
    /// Deletes one Check; there is no try/catch, so failures propagate in their original type.
    /// </summary>
    internal class DeleteCheck : CheckRequestHandler, ISessionContext
    { // CheckDel

        public void Attach(IDocumentModel context)
        {
            CheckRequest check = new CheckRequest();

            this.InitializeRequest(context, check);

            string text = context.GetInput("id");
            // Null is tested before Equals so a missing id raises QbxmlException instead of
            // NullReferenceException.
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the Bill you want to delete.");
            }

            // Get receives the validated local id before logging, so the logged request already
            // has it applied.
            check.Get(text);

            this.LogRequest(context, check);
            // Delete is called only after the log step; outputs follow only if it returns
            // normally.
            check.Delete();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor lists the required id input and the id and success outputs set by Attach.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Check from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Check ID. Check must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Check.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Check has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one credit card charge through an EntryProxy, with no exception wrapping.
    /// </summary>
    internal class DeleteCreditCardCharge : TransactionRequestBuilder, ISessionContext
    { //CCChargeDelete

        public void Attach(IDocumentModel context)
        {
            EntryProxy charge = new EntryProxy();

            this.InitializeRequest(context, charge);

            string text = context.GetInput("id");
            // Rejects null or empty; a space-only id is not caught here.
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the CCCharge you want to delete.");
            }

            // ApplyChange takes the id, then LogRequest runs, then Refresh; the outputs follow
            // only if Refresh returns normally.
            charge.ApplyChange(text);

            this.LogRequest(context, charge);
            charge.Refresh();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Credit card charge from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='CCCharge ID. CCCharge must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted CCCharge.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the CCCharge has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Follows DeleteCreditCardCharge step for step, but with an EntryProxyAlt request object and a
    /// TransactionXmlBuilder base.
    /// </summary>
    internal class DeleteCreditCardCredit : TransactionXmlBuilder, ISessionContext
    { //CCCreditDelete

        public void Attach(IDocumentModel context)
        {
            EntryProxyAlt credit = new EntryProxyAlt();

            this.InitializeRequest(context, credit);

            string text = context.GetInput("id");
            // Null is tested before Equals so a missing id reaches the QbxmlException throw
            // safely.
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the CCCharge you want to delete.");
            }

            // Same ApplyChange, log, Refresh order as the charge handler.
            credit.ApplyChange(text);

            this.LogRequest(context, credit);
            credit.Refresh();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Credit card credit from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='CCCredit ID. CCCredit must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted CCCredit.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the CCCredit has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Credit Memo; failures, including a missing id, surface as QbxmlException from
    /// the catch.
    /// </summary>
    internal class DeleteCreditMemo : CreditMemoQbxml, ISessionContext
    { //CreditMemoDelete

        public void Attach(IDocumentModel context)
        {
            CreditMemoRequest creditMemo = new CreditMemoRequest();

            try
            {
                this.InitializeRequest(context, creditMemo);

                // A missing or empty id throws inside the try, so it is wrapped once more by the
                // catch below.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Credit Memo you want to delete.");
                }

                // Get receives the id, then the request is logged before Delete runs.
                creditMemo.Get(context.GetInput("id"));

                this.LogRequest(context, creditMemo);
                // Outputs are written only after Delete returns; an exception skips them and goes
                // to the catch.
                creditMemo.Delete();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Wraps every exception from the try block in a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                       desc='Deletes a single Credit Memo from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Credit Memo ID. Credit Memo must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Credit Memo.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Credit Memo has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Customer through a SessionProxy, calling Open with the id and then Disconnect
    /// after logging.
    /// </summary>
    internal class DeleteCustomer : CustomerQbxmlConverter, ISessionContext
    { // CustomerDel

        public void Attach(IDocumentModel context)
        {
            SessionProxy customer = new SessionProxy();

            try
            {
                this.InitializeRequest(context, customer);

                // A missing or empty id throws here; the catch below turns it into a wrapped
                // QbxmlException.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Customer you want to delete.");
                }

                // Open receives the id; LogRequest then runs before Disconnect, so the log step
                // sees the proxy after Open.
                customer.Open(context.GetInput("id"));

                this.LogRequest(context, customer);
                // If Disconnect throws, the outputs are skipped and the catch wraps the exception.
                customer.Disconnect();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception leaves as a new QbxmlException built from the original.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Customer from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Customer ID. Customer must exist in the QuickBooks Customer list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Customer.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Customer has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }

        private static string ActionName = "deletecustomer";
    }

    /// <summary>
    /// Deletes one Deposit through a RecordListProxy, with no try/catch, so exceptions keep their
    /// original type.
    /// </summary>
    internal class DeleteDeposit : DepositRequestBase, ISessionContext
    { //DepositDel

        public void Attach(IDocumentModel context)
        {
            RecordListProxy deposit = new RecordListProxy();

            this.InitializeRequest(context, deposit);

            string text = context.GetInput("id");
            // Null is checked before Equals, so a missing id is reported as QbxmlException.
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the Deposit you want to delete.");
            }

            // Assign receives the id, then logging, then Refresh; outputs are set only if Refresh
            // returns.
            deposit.Assign(text);

            this.LogRequest(context, deposit);
            deposit.Refresh();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Deposit from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Deposit ID. Deposit must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Deposit.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Deposit has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Employee through a ProfileProxy, wrapping failures in QbxmlException.
    /// </summary>
    internal class DeleteEmployee : EmployeeQbxmlHandler, ISessionContext
    { //EmployeeDel

        public void Attach(IDocumentModel context)
        {
            ProfileProxy employee = new ProfileProxy();

            try
            {
                this.InitializeRequest(context, employee);

                // A missing or empty id throws inside the try and is wrapped again by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Employee you want to delete.");
                }

                // Assign takes the id before logging; Refresh runs last, before the outputs.
                employee.Assign(context.GetInput("id"));

                this.LogRequest(context, employee);
                employee.Refresh();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Any exception from the try block is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Employee from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Employee ID. Employee must exist in QuickBooks Employee list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Employee.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Employee has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Estimate through an ItemRecordWrapper; it logs through WriteRequestLog, where
    /// the other delete handlers here call LogRequest.
    /// </summary>
    internal class DeleteEstimate : EstimateQbxmlHandler, ISessionContext
    { // EstimateDel

        public void Attach(IDocumentModel context)
        {
            ItemRecordWrapper estimate = new ItemRecordWrapper();

            try
            {
                this.InitializeRequest(context, estimate);

                // A missing or empty id throws inside the try, so the catch wraps it.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Estimate you want to delete.");
                }

                // GetRequest receives the id; WriteRequestLog then runs before QueryRequest.
                estimate.GetRequest(context.GetInput("id"));

                this.WriteRequestLog(context, estimate);
                // Outputs are set only after QueryRequest returns normally.
                estimate.QueryRequest();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception leaves as a QbxmlException built from the original.
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Estimate from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Estimate ID. Estimate must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Estimate.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Estimate has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one InventoryAdjustment through a DeleteRequest object, setting the id with
    /// SetTxnId.
    /// </summary>
    internal class DeleteInventoryAdjustment : InventoryAdjustmentBase, ISessionContext
    { //InventoryAdjustmentDel

        public void Attach(IDocumentModel context)
        {
            DeleteRequest adjustment = new DeleteRequest();

            try
            {
                this.InitializeRequest(context, adjustment);

                // A missing or empty id throws inside the try and is wrapped by the catch below.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Invoice you want to delete.");
                }

                // SetTxnId stores the id, then logging runs before Delete.
                adjustment.SetTxnId(context.GetInput("id"));

                this.LogRequest(context, adjustment);
                adjustment.Delete();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Wraps any exception from the try block in a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single InventoryAdjustment from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='InventoryAdjustment ID. InventoryAdjustment must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted InventoryAdjustment.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the InventoryAdjustment has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Invoice through an ExtendedItemRecordWrapper, with the same GetRequest then
    /// QueryRequest calls as DeleteEstimate but logging through LogRequest.
    /// </summary>
    internal class DeleteInvoice : InvoiceRequestAdapter, ISessionContext
    { //InvoiceDel

        public void Attach(IDocumentModel context)
        {
            ExtendedItemRecordWrapper invoice = new ExtendedItemRecordWrapper();

            try
            {
                this.InitializeRequest(context, invoice);

                // A missing or empty id throws inside the try, so it is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Invoice you want to delete.");
                }

                // GetRequest receives the id before logging; QueryRequest runs last before the
                // outputs.
                invoice.GetRequest(context.GetInput("id"));

                this.LogRequest(context, invoice);
                invoice.QueryRequest();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Invoice from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Invoice ID. Invoice must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Invoice.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Invoice has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Item through a ClientProxy with Apply, log, then Commit.
    /// </summary>
    internal class DeleteItem : ItemRequestMapper, ISessionContext
    { //ItemDel

        public void Attach(IDocumentModel context)
        {
            ClientProxy item = new ClientProxy();

            try
            {
                this.InitializeRequest(context, item);

                // A missing or empty id throws inside the try and is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Item you want to delete.");
                }

                // Apply receives the id; Commit is called only after the request is logged.
                item.Apply(context.GetInput("id"));

                this.LogRequest(context, item);
                item.Commit();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception leaves as a QbxmlException built from the original.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Item from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Item ID. Item must exist in the QuickBooks Item list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Item.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Item has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one ItemReceipt through a ServerProxy; without a try/catch, exceptions propagate
    /// unwrapped.
    /// </summary>
    internal class DeleteItemReceipt : ItemReceiptMapper, ISessionContext
    { //ItemReceiptDel

        public void Attach(IDocumentModel context)
        {
            ServerProxy receipt = new ServerProxy();

            this.InitializeRequest(context, receipt);

            string text = context.GetInput("id");
            // Null is tested before Equals, so a missing id raises QbxmlException rather than
            // NullReferenceException.
            if (text == null || text.Equals(""))
            {
                throw new QbxmlException("Please enter the ID of the ItemReceipt you want to delete.");
            }

            // Apply takes the validated id, then logging, then Commit; outputs follow only a
            // normal return from Commit.
            receipt.Apply(text);

            this.LogRequest(context, receipt);
            receipt.Commit();

            context.SetOutput("id", context.GetInput("id"));
            context.SetOutput("success", "true");
            context.PushOutput();
        }
        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single ItemReceipt from QuickBooks.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='ItemReceipt ID. ItemReceipt must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted ItemReceipt.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the ItemReceipt has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Journal Entry through an ItemProxy with Apply, log, then Commit.
    /// </summary>
    internal class DeleteJournalEntry : JournalEntryBase, ISessionContext
    { // JournalDel

        public void Attach(IDocumentModel context)
        {
            ItemProxy journalEntry = new ItemProxy();

            try
            {
                this.InitializeRequest(context, journalEntry);

                // A missing or empty id throws inside the try and is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Journal Entry you want to delete.");
                }

                // Apply receives the id before logging; Commit runs last before the outputs.
                journalEntry.Apply(context.GetInput("id"));

                this.LogRequest(context, journalEntry);
                journalEntry.Commit();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Wraps any exception from the try block in a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Journal Entry from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Journal Entry ID. Journal Entry must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Journal Entry.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Journal Entry has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Price Level through a DepositRequest object, setting the id with SetTag and
    /// finishing with RefreshNodes.
    /// </summary>
    internal class DeletePriceLevel : PriceLevelRequestBase, ISessionContext
    { //PriceLevelDelete

        public void Attach(IDocumentModel context)
        {
            DepositRequest priceLevel = new DepositRequest();

            try
            {
                this.InitializeRequest(context, priceLevel);

                // A missing or empty id throws inside the try, so the catch wraps it.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Price Level you want to delete.");
                }

                // SetTag stores the id; logging then runs before RefreshNodes.
                priceLevel.SetTag(context.GetInput("id"));

                this.LogRequest(context, priceLevel);
                priceLevel.RefreshNodes();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                     desc='Deletes a single Price Level from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Price Level ID. Price Level must exist in the QuickBooks Price Level list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Price Level.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Price Level has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Purchase Order through a SessionBridge; only the id input is checked and read.
    /// </summary>
    internal class DeletePurchaseOrder : PurchaseOrderQbxmlAdapter, ISessionContext
    { // PurchaseOrderDel

        public void Attach(IDocumentModel context)
        {
            SessionBridge purchaseOrder = new SessionBridge();

            try
            {
                this.InitializeRequest(context, purchaseOrder);

                // A missing or empty id throws inside the try and is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter either referencenumber or ID of the Purchase Order you want to delete.");
                }

                // ApplyText receives the id, then logging, then Refresh.
                purchaseOrder.ApplyText(context.GetInput("id"));

                this.LogRequest(context, purchaseOrder);
                purchaseOrder.Refresh();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Any exception from the try block leaves as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                    desc='Deletes a single Purchase Order from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id               desc='Purchase Order ID. Purchase Order must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id              desc='ID of the deleted Purchase Order.' />");
            builder.AppendLine("<output name=success         desc='Boolean indicating that the Purchase Order has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one ReceivePayment through a RecordBridge, with ResetText taking the id and Refresh
    /// run after logging.
    /// </summary>
    internal class DeleteReceivePayment : ReceivePaymentBase, ISessionContext
    { //ReceivePaymentDelete

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single ReceivePayment from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='ReceivePayment ID. ReceivePayment must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted ReceivePayment.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the ReceivePayment has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Sequence: initialize, id check, ResetText, log, Refresh, then the id and success
        /// outputs.
        /// </summary>
        public void Attach(IDocumentModel context)
        {
            RecordBridge payment = new RecordBridge();

            try
            {
                this.InitializeRequest(context, payment);

                // A missing or empty id throws inside the try and is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the ReceivePayment you want to delete.");
                }

                payment.ResetText(context.GetInput("id"));

                this.LogRequest(context, payment);
                // Outputs are set only if Refresh returns normally.
                payment.Refresh();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }
    }

    /// <summary>
    /// Deletes one Sales Order through a SettingsFacade: Refresh is given the id, then the request
    /// is logged, then Reload is called.
    /// </summary>
    internal class DeleteSalesOrder : SalesOrderMapper, ISessionContext
    { // SalesOrderDelete

        public void Attach(IDocumentModel context)
        {
            SettingsFacade salesOrder = new SettingsFacade();

            try
            {
                this.InitializeRequest(context, salesOrder);

                // A missing or empty id throws inside the try, so the catch wraps it.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Sales Order you want to delete.");
                }

                // This Refresh overload takes the id; the argument-free Reload after logging is
                // the last step before the outputs.
                salesOrder.Refresh(context.GetInput("id"));

                this.LogRequest(context, salesOrder);
                salesOrder.Reload();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Any exception leaves as a QbxmlException built from the original.
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Sales Order from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Sales Order ID. Sales Order must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Sales Order.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Sales Order has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one Sales Receipt through a ProfileFacade with ApplyLegacy, log, then Restore.
    /// </summary>
    internal class DeleteSalesReceipt : SalesReceiptWriter, ISessionContext
    { //SalesReceiptDel

        public void Attach(IDocumentModel context)
        {
            ProfileFacade salesReceipt = new ProfileFacade();

            try
            {
                this.InitializeRequest(context, salesReceipt);

                // A missing or empty id throws inside the try and is wrapped by the catch.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the Sales Receipt you want to delete.");
                }

                // ApplyLegacy receives the id before logging; Restore runs last before the
                // outputs.
                salesReceipt.ApplyLegacy(context.GetInput("id"));

                this.LogRequest(context, salesReceipt);
                salesReceipt.Restore();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Every exception is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }

        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single Sales Receipt in QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='Sales Receipt ID. Sales Receipt must exist in QuickBooks.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted Sales Receipt.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the Sales Receipt has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }

    /// <summary>
    /// Deletes one StatementCharge through an AccountRequest object, storing the id with
    /// SetSetting39 and finishing with CommitSettings.
    /// </summary>
    internal class DeleteStatementCharge : StatementChargeRequestBase, ISessionContext
    { // StatementChargeDel

        public void Attach(IDocumentModel context)
        {
            AccountRequest statementCharge = new AccountRequest();

            try
            {
                this.InitializeRequest(context, statementCharge);

                // A missing or empty id throws inside the try, so the catch wraps it.
                if (StringUtil.IsNullOrEmpty(context.GetInput("id")))
                {
                    throw new QbxmlException("Please enter the ID of the StatementCharge you want to delete.");
                }

                // SetSetting39 takes the id; logging runs before CommitSettings, and the outputs
                // follow only a normal return.
                statementCharge.SetSetting39(context.GetInput("id"));

                this.LogRequest(context, statementCharge);
                statementCharge.CommitSettings();

                context.SetOutput("id", context.GetInput("id"));
                context.SetOutput("success", "true");
                context.PushOutput();
            }
            catch (System.Exception ex)
            {
                // Any exception from the try block is rethrown as a new QbxmlException.
                throw new QbxmlException(ex);
            }
        }


        /// <summary>
        /// Descriptor declares a required id input and id and success outputs.
        /// </summary>
        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();
            builder.AppendLine("<mirorel:info                   desc='Deletes a single StatementCharge from QuickBooks. Not supported when using QuickBooks Online Edition.'>");
            builder.AppendLine(QbRequestWriter.NamespaceDeclaration);
            builder.AppendLine(QbRequestWriter.ConnectionInputSpecs);
            builder.AppendLine("<input name=id              desc='StatementCharge ID. StatementCharge must exist in the QuickBooks StatementCharge list.' required=true/>");
            builder.AppendLine("<output name=id             desc='ID of the deleted StatementCharge.' />");
            builder.AppendLine("<output name=success        desc='Boolean indicating that the StatementCharge has been successfully deleted from QuickBooks.'/>");
            builder.AppendLine("</mirorel:info>");
            string result = builder.ToString();
            return result;
        }
    }
}
