/*
 * Gets or searches QuickBooks records for any supported ObjectType. After Initialize and the qbXML
 * version helper, ExecuteSearch maps ObjectType, EntityName and the id inputs to an operation
 * name. It copies status flags and the filters from the _query map into OutputParams, validates,
 * and passes everything with this object to A. Post-processing then depends on ObjectType: list
 * and transaction results go to ApplyRenamedOutputs or BuildXmlRows, line items are paged with
 * ResolveNextPage, and OtherCollection goes to WriteRowValues.
 */
using System;

namespace QuickBooksRequests
{
    class SearchOperation : QbRequestBuilder, ISessionContext, IRecordConsumer
    {
        public void Attach(IDocumentModel request)
        {
            // Unlike ListMergeOperation, Attach calls Initialize and applies only the qbXML
            // version helper, not ApplyConnectionSettings.
            this.Initialize(request);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.ExecuteSearch(request);
        }

        public void ExecuteSearch(IDocumentModel request)
        {
            string operation = "";
            string prefix;
            string[] idParts;
            string qbxmlVersion, rawXml, statusValue;
            // Known kinds use entity-specific operations: with EntityName Customer, an id for
            // which wG is true gives qbSearchCustomer and any other id gives qbGetCustomer.
            bool flag = !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");
            if (!flag)
            {
                flag = !StringUtil.wG(request.Yh("id"));
                if (!flag)
                {
                    operation = "qbSearch" + EntityName;
                }
                else
                {
                    operation = "qbGet" + EntityName;
                }
            }
            else
            {
                // Generic kinds use the shared qbSearchEntities or qbGet operations, objecttype
                // becomes Txn or List, and EntityName goes into both specialquerytype and
                // objectname.
                flag = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction");
                if (!flag)
                {
                    flag = !StringUtil.wG(request.Yh("id"));
                    if (!flag)
                    {
                        operation = "qbSearchEntities";
                    }
                    else
                    {
                        operation = "qbGet";
                    }

                    flag = !ObjectType.Equals("Transaction");
                    if (!flag)
                    {
                        this.OutputParams.Po("objecttype", "Txn");
                    }
                    else
                    {
                        this.OutputParams.Po("objecttype", "List");
                    }

                    this.OutputParams.Po("specialquerytype", EntityName);
                    this.OutputParams.Po("objectname", EntityName);

                    // querytype is read from Context, not from the request parameter, and is
                    // required here; when its check fails the request throws before anything is
                    // sent.
                    flag = !StringUtil.wG(Context.Yh("querytype"));
                    if (!flag)
                    {
                        throw new QbxmlException("A query type must be specified if the object type is " + ObjectType + ".");
                    }
                    this.OutputParams.Po("querytype", Context.Yh("querytype"));
                }
                else
                {
                    // Line items start as qbSearch plus EntityName. A plain id that fails wG
                    // switches to qbGet plus EntityName. The prefix plus id input is consulted
                    // only when wG is true for the plain id.
                    flag = !ObjectType.Equals("LineItem");
                    if (!flag)
                    {
                        operation = "qbSearch" + EntityName;
                        prefix = this.GetEntityPrefix();

                        flag = StringUtil.wG(request.Yh("id"));
                        if (!flag)
                        {
                            operation = "qbGet" + EntityName;
                            // Element 0 of kS(id, "|") becomes the id parameter, and element 1,
                            // when there is one, becomes LineKeyValue; with a single element
                            // LineKeyValue keeps its earlier value.
                            idParts = StringUtil.kS(request.Yh("id"), "|");
                            this.OutputParams.Po("id", idParts[0]);
                            flag = idParts.Length <= 1;
                            if (!flag)
                            {
                                LineKeyValue = idParts[1];
                            }
                        }
                        else
                        {
                            flag = StringUtil.wG(request.Yh(prefix + "id"));
                            if (!flag)
                            {
                                operation = "qbGet" + EntityName;
                                this.OutputParams.Po("id", request.Yh(prefix + "id"));
                            }
                        }
                    }
                    else
                    {
                        // OtherCollection also requires querytype, and its objecttype is taken
                        // from the listtype input rather than derived from ObjectType.
                        flag = !ObjectType.Equals("OtherCollection");
                        if (!flag)
                        {
                            operation = "qbSearchEntities";

                            this.OutputParams.Po("specialquerytype", EntityName);
                            this.OutputParams.Po("objectname", EntityName);

                            flag = !StringUtil.wG(Context.Yh("querytype"));
                            if (!flag)
                            {
                                throw new QbxmlException("A query type must be specified if the object type is " + ObjectType + ".");
                            }
                            this.OutputParams.Po("querytype", Context.Yh("querytype"));
                            this.OutputParams.Po("objecttype", Context.Yh("listtype"));

                            prefix = this.GetEntityPrefix();

                            flag = StringUtil.wG(request.Yh("id"));
                            if (!flag)
                            {
                                operation = "qbGet";
                                idParts = StringUtil.kS(request.Yh("id"), "|");
                                this.OutputParams.Po("id", idParts[0]);
                                flag = idParts.Length <= 1;
                                if (!flag)
                                {
                                    LineKeyValue = idParts[1];
                                }

                                qbxmlVersion = System.Security.SecurityElement.Escape(this.OutputParams.PX("qbxmlversion"));
                                // For a get, a raw query is built from EntityName and listtype,
                                // e.g. EntityName Invoice, listtype Txn and id part X give an
                                // InvoiceQueryRq holding TxnID X. listtype here is read from
                                // OutputParams, while objecttype above came from Context. Each
                                // piece is escaped with SecurityElement.Escape.
                                rawXml = "<?xml version=\"1.0\" ?><?qbxml version=\"" + qbxmlVersion + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><" + System.Security.SecurityElement.Escape(EntityName) + "QueryRq><" + System.Security.SecurityElement.Escape(this.OutputParams.PX("listtype")) + "ID>" + System.Security.SecurityElement.Escape(idParts[0]) + "</" + System.Security.SecurityElement.Escape(this.OutputParams.PX("listtype")) + "ID></" + System.Security.SecurityElement.Escape(EntityName) + "QueryRq></QBXMLMsgsRq></QBXML>";
                                this.OutputParams.Po("rawxml", rawXml);
                            }
                            else
                            {
                                // Without a plain id, a prefix plus id that fails wG still selects
                                // qbGet, but no raw query is built for it.
                                flag = StringUtil.wG(request.Yh(prefix + "id"));
                                if (!flag)
                                {
                                    operation = "qbGet";
                                    this.OutputParams.Po("id", request.Yh(prefix + "id"));
                                }
                            }
                        }
                    }
                }
            }

            // PaidStatus defaults to ALL. A lower-cased ispaid of 1, t or true gives PAID; 0, f or
            // false gives UNPAID; anything else, such as yes, keeps ALL.
            this.OutputParams.Po("PaidStatus", "ALL");
            flag = StringUtil.wG(request.Yh("ispaid"));
            if (!flag)
            {
                statusValue = request.Yh("ispaid").ToLower();
                flag = !statusValue.Equals("1") && !statusValue.Equals("t") && !statusValue.Equals("true");
                if (!flag)
                {
                    this.OutputParams.Po("PaidStatus", "PAID");
                }
                else
                {
                    flag = !statusValue.Equals("0") && !statusValue.Equals("f") && !statusValue.Equals("false");
                    if (!flag)
                    {
                        this.OutputParams.Po("PaidStatus", "UNPAID");
                    }
                }
            }

            // ActiveStatus follows the same mapping from isactive: ACTIVE, INACTIVE, or ALL for
            // unrecognised values.
            this.OutputParams.Po("ActiveStatus", "ALL");
            flag = StringUtil.wG(request.Yh("isactive"));
            if (!flag)
            {
                statusValue = request.Yh("isactive").ToLower();
                flag = !statusValue.Equals("1") && !statusValue.Equals("t") && !statusValue.Equals("true");
                if (!flag)
                {
                    this.OutputParams.Po("ActiveStatus", "ACTIVE");
                }
                else
                {
                    flag = !statusValue.Equals("0") && !statusValue.Equals("f") && !statusValue.Equals("false");
                    if (!flag)
                    {
                        this.OutputParams.Po("ActiveStatus", "INACTIVE");
                    }
                }
            }

            // The query and connection settings come from the _query and _connection maps of the
            // language.service object, cast to IQueryTarget.
            IQueryTarget queryTarget = (IQueryTarget)request.Yq("language.service");
            IPropertyMap connection = queryTarget.Yg("_connection");
            IPropertyMap query = queryTarget.Yg("_query");

            string selectedColumns = query.PX("QBSelectedColumns");
            // The selected columns go out as includeretelements and the connection's custom field
            // mode as customFieldMode.
            this.OutputParams.Po("includeretelements", selectedColumns);

            this.OutputParams.Po("customFieldMode", connection.PX(ConnectionHelper.CustomFieldMode));

            flag = !StringUtil.wG(connection.PX("SupportEnhancedSQL")) && StringUtil.kO(connection.PX("SupportEnhancedSQL"), false);
            if (!flag)
            {
                query.PX("QBValidateQuery");
            }

            string startModified = query.PX("QBStartModifiedDate");
            string endModified = query.PX("QBEndModifiedDate");
            string startTxn = query.PX("QBStartTxnDate");
            string endTxn = query.PX("QBEndTxnDate");

            // && binds tighter than ||, so the check passes when wG holds for both TimeModified
            // bounds or for both transaction-date bounds. For example, QBStartModifiedDate
            // together with QBEndTxnDate, both failing wG, raises the exception.
            flag = StringUtil.wG(startModified) && StringUtil.wG(endModified) || StringUtil.wG(startTxn) && StringUtil.wG(endTxn);
            if (!flag)
            {
                throw new QbxmlException("QuickBooks only allows either TimeModified or Date to be specified in this query.");
            }

            flag = StringUtil.wG(startModified);
            if (!flag)
            {
                // Each date bound that fails wG is copied on its own, so an open-ended range such
                // as only startmodifieddate is allowed.
                this.OutputParams.Po("startmodifieddate", startModified);
            }

            flag = StringUtil.wG(endModified);
            if (!flag)
            {
                this.OutputParams.Po("endmodifieddate", endModified);
            }

            flag = StringUtil.wG(startTxn);
            if (!flag)
            {
                this.OutputParams.Po("starttxndate", startTxn);
            }

            flag = StringUtil.wG(endTxn);
            if (!flag)
            {
                this.OutputParams.Po("endtxndate", endTxn);
            }

            // The name, reference-number, entity, item, account and class filters and their match
            // types are each copied only when their _query value fails wG. The match types go out
            // under entitytype, accounttype, classtype and itemtype.
            flag = StringUtil.wG(query.PX("QBNameMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("namematchtype", query.PX("QBNameMatchType"));
            }

            flag = StringUtil.wG(query.PX("QBReferenceNumberMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("referencenumbermatchtype", query.PX("QBReferenceNumberMatchType"));
            }

            flag = StringUtil.wG(query.PX("QBReferenceNumber"));
            if (!flag)
            {
                this.OutputParams.Po("referencenumber", query.PX("QBReferenceNumber"));
            }

            // Balance filters are exclusive: QBTotalBalance is used if it fails wG, otherwise
            // QBMaxBalance, otherwise QBMinBalance, so at most one balance parameter is set.
            flag = StringUtil.wG(query.PX("QBTotalBalance"));
            if (!flag)
            {
                this.OutputParams.Po("totalbalance", query.PX("QBTotalBalance"));
            }
            else
            {
                flag = StringUtil.wG(query.PX("QBMaxBalance"));
                if (!flag)
                {
                    this.OutputParams.Po("maxbalance", query.PX("QBMaxBalance"));
                }
                else
                {
                    flag = StringUtil.wG(query.PX("QBMinBalance"));
                    if (!flag)
                    {
                        this.OutputParams.Po("minbalance", query.PX("QBMinBalance"));
                    }
                }
            }

            flag = StringUtil.wG(query.PX("QBName"));
            if (!flag)
            {
                this.OutputParams.Po("name", query.PX("QBName"));
            }

            flag = StringUtil.wG(query.PX("QBEntity"));
            if (!flag)
            {
                this.OutputParams.Po("entity", query.PX("QBEntity"));
            }

            flag = StringUtil.wG(query.PX("QBItem"));
            if (!flag)
            {
                this.OutputParams.Po("item", query.PX("QBItem"));
            }

            flag = StringUtil.wG(query.PX("QBAccount"));
            if (!flag)
            {
                this.OutputParams.Po("account", query.PX("QBAccount"));
            }

            flag = StringUtil.wG(query.PX("QBClass"));
            if (!flag)
            {
                this.OutputParams.Po("class", query.PX("QBClass"));
            }

            flag = StringUtil.wG(query.PX("QBEntityMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("entitytype", query.PX("QBEntityMatchType"));
            }

            flag = StringUtil.wG(query.PX("QBAccountMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("accounttype", query.PX("QBAccountMatchType"));
            }

            flag = StringUtil.wG(query.PX("QBClassMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("classtype", query.PX("QBClassMatchType"));
            }

            flag = StringUtil.wG(query.PX("QBItemMatchType"));
            if (!flag)
            {
                this.OutputParams.Po("itemtype", query.PX("QBItemMatchType"));
            }

            // For an entityname of transaction, in any letter case, includelineitems is set to
            // false.
            flag = !this.OutputParams.PX("entityname").ToLower().Equals("transaction");
            if (!flag)
            {
                this.OutputParams.Po("includelineitems", "false");
            }

            // The operation check comes after all filters are mapped, so an unsupported ObjectType
            // passes through the mapping above but fails here, before SetDateRange and the call.
            flag = !StringUtil.wG(operation);
            if (!flag)
            {
                throw new QbxmlException("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
            }

            // SetDateRange runs on the fully populated OutputParams, after validation and before
            // the call.
            SetDateRange(this.OutputParams);

            // SourceParams is assigned from Context.Pi() before the passthrough copy is given it.
            this.SourceParams = Context.Pi();
            // CopyPassthroughInputs runs only when wG is false for pseudocolumns and the value
            // contains *, e.g. * or Name,*.
            flag = StringUtil.wG(request.Yh("pseudocolumns")) || request.Yh("pseudocolumns").IndexOf('*') == -1;
            if (!flag)
            {
                ConnectionHelper.CopyPassthroughInputs(this.SourceParams, this.Context);
            }

            // LoadChildTables runs before the call and before ChildTables is read below.
            this.LoadChildTables(this);

            // ColumnMap is static and keyed by the query's _hashcode; the first connection
            // _hashcode stored for a key is kept, and later searches with the same key do not
            // replace it.
            flag = QbRequestBuilder.ColumnMap.ContainsKey(query.PX("_hashcode"));
            if (!flag)
            {
                QbRequestBuilder.ColumnMap.l(query.PX("_hashcode"), connection.PX("_hashcode"));
            }
            // The query's _hashcode, not the connection's, is sent as connectionguid.
            this.OutputParams.Po("connectionguid", query.PX("_hashcode"));

            // ResultRows is cleared before the first call and again before each page in the loop
            // below, so it holds only rows added since the latest call began.
            ResultRows.Clear();
            ((ProviderBridge)request).A(SharedState.c(operation), this.OutputParams, this);

            // LineKeyName is lower-cased and given a qb: prefix, e.g. TxnLineID becomes
            // qb:txnlineid.
            flag = StringUtil.wG(LineKeyName);
            if (!flag)
            {
                LineKeyName = "qb:" + LineKeyName.ToLower();
            }

            // List, Transaction and the Known kinds choose post-processing by ChildTables.U():
            // below 1 goes to ApplyRenamedOutputs, otherwise BuildXmlRows.
            flag = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction") && !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");
            if (!flag)
            {
                flag = ChildTables.U() >= 1;
                if (!flag)
                {
                    this.ApplyRenamedOutputs();
                }
                else
                {
                    this.BuildXmlRows();
                }
            }
            else
            {
                flag = !ObjectType.Equals("LineItem");
                if (!flag)
                {
                    // Line items are paged. While ResolveNextPage returns a value that fails wG,
                    // that value is sent as rows@next, ResultRows is cleared and the same
                    // operation runs again. The loop ends on the first value for which wG is true.
                    string nextPage = this.ResolveNextPage(LineKeyName, false);
                    while (!StringUtil.wG(nextPage))
                    {
                        this.OutputParams.Po("rows@next", nextPage);
                        ResultRows.Clear();
                        ((ProviderBridge)request).A(SharedState.c(operation), this.OutputParams, this);
                        nextPage = this.ResolveNextPage(LineKeyName, false);
                    }
                }
                else
                {
                    flag = !ObjectType.Equals("OtherCollection");
                    if (!flag)
                    {
                        // OtherCollection rows go to WriteRowValues with the prefixed LineKeyName;
                        // any other ObjectType has already thrown.
                        this.WriteRowValues(LineKeyName);
                    }
                }
            }
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            // The descriptor also lists IPPTransaction and IPPEntity among the values, but
            // ExecuteSearch maps neither, so they reach the operation-name exception.
            builder.PL("<mirorel:info                     desc='Searches for an entity in QuickBooks given an objecttype, entityname, and .'>");
            builder.PL("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            builder.PL("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection, IPPTransaction, IPPEntity' required='true' />");
            builder.PL("<input name='id'              desc='The Id of the object if performing a get operation.' />");
            builder.PL("<input name='linekey'         desc='The line item key if the object type requires it.' />");
            builder.PL("<input name='querytype'       desc='The type of query to use. Required if the object type is List or Transaction.' />");
            builder.PL("<input name='conn'            desc='The connection property.' />");
            builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");

            builder.PL("<output name='id'             desc='Id of the returned entity.' />");
            builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }

        /// <summary>
        /// Each record is cast to DataServiceAdapter and the result of x() is stored; a record of
        /// another type throws InvalidCastException.
        /// </summary>
        public void Consume(IPropertyMap record)
        {
            DataRow2 row = ((DataServiceAdapter)record).x();
            ResultRows.Add(row);
        }
    }
}
