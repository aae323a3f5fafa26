/*
 * Lists entities, transactions or line items deleted in QuickBooks. SearchDeleted reads optional
 * modified-date bounds from the _query item of the RequestContext and picks
 * qbSearchDeletedEntities or qbSearchDeletedTransactions from ObjectType. It passes that operation
 * with OutputParams and this object to A, then writes an id through Yw and calls Ps for each row
 * in ResultRows. For line items, those rows carry a deleteby key and SearchDeletedLineItems runs
 * afterwards. A request whose rows@next fails wG goes straight to SearchDeletedLineItems and skips
 * the deleted-record query.
 */
using System;

namespace QuickBooksRequests
{
    class DeletedEntitySearch : QbRequestBuilder, ISessionContext, IRecordConsumer
    {
        public void Attach(IDocumentModel request)
        {
            this.Initialize(request);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.SearchDeleted(request);
        }

        public void SearchDeleted(IDocumentModel request)
        {
            string operation = "";
            string deletedObjectType = "";
            RequestContext context = ((ProviderBridge)request).B();

            DataRow2 queryItem = context.FindItem("_query");

            // Each date bound is copied only when wG is false for it, so either bound may be given
            // alone.
            bool flag = StringUtil.wG(queryItem.S("QBStartModifiedDate"));
            if (!flag)
            {
                this.OutputParams.Po("startmodifieddate", queryItem.S("QBStartModifiedDate"));
            }
            flag = StringUtil.wG(queryItem.S("QBEndModifiedDate"));
            if (!flag)
            {
                this.OutputParams.Po("endmodifieddate", queryItem.S("QBEndModifiedDate"));
            }

            // Known and generic kinds of the same family share one operation here, unlike in
            // DeleteOperation and SearchOperation.
            flag = !ObjectType.Equals("KnownList") && !ObjectType.Equals("List");
            if (!flag)
            {
                operation = "qbSearchDeletedEntities";
            }
            else
            {
                flag = !ObjectType.Equals("KnownTransaction") && !ObjectType.Equals("Transaction");
                if (!flag)
                {
                    operation = "qbSearchDeletedTransactions";
                }
                else
                {
                    // LineItem and OtherCollection choose their family from listtype: only the
                    // exact, case-sensitive value List selects KnownList and entities; Txn, list
                    // or a null listtype select KnownTransaction and transactions.
                    flag = !ObjectType.Equals("LineItem") && !ObjectType.Equals("OtherCollection");
                    if (!flag)
                    {
                        string listType = request.Yh("listtype");
                        flag = listType == null || !listType.Equals("List");
                        if (!flag)
                        {
                            deletedObjectType = "KnownList";
                            operation = "qbSearchDeletedEntities";
                        }
                        else
                        {
                            deletedObjectType = "KnownTransaction";
                            operation = "qbSearchDeletedTransactions";
                        }
                    }
                }
            }

            // When wG is false for rows@next, the call continues a paged line-item search: the
            // deleted-record query is skipped, and so is the operation check below.
            flag = StringUtil.wG(request.Yh("rows@next"));
            if (!flag)
            {
                this.SearchDeletedLineItems(request, deletedObjectType);
            }
            else
            {
                flag = !StringUtil.wG(operation);
                if (!flag)
                {
                    throw new QbxmlException("The object type must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
                }

                // Both querytype and txntype get EntityName, so the same parameters serve
                // whichever operation was chosen.
                this.OutputParams.Po("querytype", EntityName);
                this.OutputParams.Po("txntype", EntityName);
                ResultRows.Clear();
                ((ProviderBridge)request).A(SharedState.c(operation), this.OutputParams, this);

                for (int i = 0; i < ResultRows.U(); i++)
                {
                    IPropertyMap row = (IPropertyMap)ResultRows.t(i);
                    string id = "";
                    // The id field depends on the operation: qb:listid for entities, qb:txnid for
                    // transactions; id stays empty when that field passes wG.
                    flag = !operation.Equals("qbSearchDeletedEntities");
                    if (!flag)
                    {
                        flag = StringUtil.wG(row.PX("qb:listid"));
                        if (!flag)
                        {
                            id = row.PX("qb:listid");
                        }
                    }
                    else
                    {
                        flag = !operation.Equals("qbSearchDeletedTransactions");
                        if (!flag)
                        {
                            flag = StringUtil.wG(row.PX("qb:txnid"));
                            if (!flag)
                            {
                                id = row.PX("qb:txnid");
                            }
                        }
                    }

                    flag = !ObjectType.Equals("LineItem");
                    if (!flag)
                    {
                        // For line items the output names the parent key, e.g. with prefix Invoice
                        // the row gets deleteby set to Invoiceid and Invoiceid set to the id.
                        string prefix = this.GetEntityPrefix();
                        request.Yw("deleteby", prefix + "id");
                        request.Yw(prefix + "id", id);
                    }
                    else
                    {
                        request.Yw("id", id);
                    }

                    request.Ps();
                }

                // Only LineItem goes on to the line-item search after the deleted parent rows have
                // been output.
                flag = !ObjectType.Equals("LineItem");
                if (!flag)
                {
                    this.SearchDeletedLineItems(request, deletedObjectType);
                }
            }
        }

        /// <summary>
        /// Passes a new SearchOperation and a map from request.Pi(), filled by fw from
        /// request.Pg(), to A. objecttype on that map is set to the family chosen by the caller and
        /// outputitem is removed. It then writes one deleteby row per stored result.
        /// </summary>
        private void SearchDeletedLineItems(IDocumentModel request, string listObjectType)
        {
            IPropertyMap searchParams = request.Pi();
            StringUtil.fw(request.Pg(), searchParams, false);
            searchParams.Po("objecttype", listObjectType);
            searchParams.Remove("outputitem");
            ResultRows.Clear();
            ((ProviderBridge)request).A(new SearchOperation(), searchParams, this);

            for (int i = 0; i < ResultRows.U(); i++)
            {
                IPropertyMap row = (IPropertyMap)ResultRows.t(i);
                string prefix = this.GetEntityPrefix();
                request.Yw("deleteby", prefix + "id");
                request.Yw(prefix + "id", row.PX("qb:id"));

                // A rows@next value on a result row is written with that row so that a later call
                // can carry it in and resume.
                bool noNextPage = StringUtil.wG(row.PX("rows@next"));
                if (!noNextPage)
                {
                    request.Yw("rows@next", row.PX("rows@next"));
                }

                request.Ps();
            }
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            builder.PL("<mirorel:info                            desc='Gets the deleted rows from the specified table in QuickBooks.'>");
            builder.PL("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            builder.PL("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
            builder.PL("<input name='listtype'        desc='The type of list. For instance, Txn or List.' value='Txn, List' />");
            builder.PL("<input name='conn'            desc='The connection property.' />");
            builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");

            builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }

        public void Consume(IPropertyMap record)
        {
            ResultRows.Add(record);
        }
    }
}
