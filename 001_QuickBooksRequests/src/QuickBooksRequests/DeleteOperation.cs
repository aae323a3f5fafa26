/*
 * Deletes one list entity, transaction or line item. Attach rejects a request whose id fails the
 * check, then runs Initialize and the qbXML version helper. SendDeleteRequest maps ObjectType and
 * EntityName to an operation name, fills OutputParams, and passes SharedState.c(operation),
 * OutputParams and this object to A on the ProviderBridge. Consume stores each converted record in
 * ResultRows. The requested id is then written back through Yw before a single Ps call.
 */
using System;

namespace QuickBooksRequests
{
    class DeleteOperation : QbRequestBuilder, ISessionContext, IRecordConsumer
    {
        public void Attach(IDocumentModel request)
        {
            // The id is checked before Initialize, so a request failing this check throws before
            // Initialize or the version helper runs.
            bool hasId = !StringUtil.wG(request.Yh("id"));
            if (!hasId)
            {
                throw new QbxmlException("The Id must be specified to perform a delete.");
            }

            this.Initialize(request);
            ConnectionHelper.ApplyQbXmlVersion(request, this.OutputParams);

            this.SendDeleteRequest(request);
        }

        public void SendDeleteRequest(IDocumentModel request)
        {
            string operation = "";
            // KnownList and KnownTransaction map to an entity-specific operation, e.g. EntityName
            // Customer gives qbDeleteCustomer, with the id passed as its own parameter.
            bool flag = !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");
            if (!flag)
            {
                operation = "qbDelete" + EntityName;
                this.OutputParams.Po("id", request.Yh("id"));
            }
            else
            {
                flag = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction");
                if (!flag)
                {
                    // Generic lists and transactions share one qbDelete operation; objecttype
                    // carries List or Txn and objectname carries EntityName to tell them apart.
                    operation = "qbDelete";
                    flag = !ObjectType.Equals("List");
                    if (!flag)
                    {
                        this.OutputParams.Po("objecttype", "List");
                    }
                    else
                    {
                        this.OutputParams.Po("objecttype", "Txn");
                    }
                    this.OutputParams.Po("objectname", EntityName);
                }
                else
                {
                    flag = !ObjectType.Equals("LineItem");
                    if (!flag)
                    {
                        // A line item is not deleted directly: it goes through qbUpdate plus
                        // EntityName, with the id given to SetIdentifier and DELETE passed to
                        // SetLineBehaviorKeys.
                        operation = "qbUpdate" + EntityName;
                        this.SetIdentifier(request.Yh("id"));
                        this.SetLineBehaviorKeys(request, "DELETE");
                    }
                }
            }

            // Any other ObjectType, OtherCollection included, leaves operation empty and ends here
            // before anything is sent.
            flag = !StringUtil.wG(operation);
            if (!flag)
            {
                throw new QbxmlException("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
            }

            ResultRows.Clear();
            ((ProviderBridge)request).A(SharedState.c(operation), this.OutputParams, this);

            // The echoed id is the one from the request, not a value taken from ResultRows.
            request.Yw("id", request.Yh("id"));

            request.Ps();
        }

        public string GetSessionId()
        {
            TextBuilder builder = new TextBuilder();

            builder.PL("<mirorel:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
            builder.PL("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            builder.PL("<input name='id'              desc='The Id of the object if performing a get operation.' required='true' />");
            builder.PL("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
            builder.PL("<input name='conn'            desc='The connection property.' />");
            builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");

            builder.PL("<output name='id'             desc='Id of the returned entity.' />");
            builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");

            builder.PL("</mirorel:info>");

            string result = builder.ToString();

            return result;
        }

        public void Consume(IPropertyMap record)
        {
            DataRow2 row = ((DataServiceAdapter)record).x();
            ResultRows.Add(row);
        }
    }
}
