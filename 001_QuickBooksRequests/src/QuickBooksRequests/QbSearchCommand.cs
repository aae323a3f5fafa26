/*
 * Runs an add or update request against QuickBooks for one entity and shapes its results. Attach
 * initializes the builder, sets the qbXML version and calls ProcessSearch. ProcessSearch picks an
 * operation name from ObjectType and EntityName, and gathers inputs, custom fields and contact
 * info into OutputParams. For bulk inserts it expands a temporary table into numbered line-item
 * inputs. Rows from both the column request and the main operation arrive through Consume into
 * ResultRows, which is cleared before each request.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using QuickBooksRequests;

namespace QuickBooksRequests
{
    class QbSearchCommand : QbRequestBuilder, ISessionContext, IRecordConsumer
    {
        
        public void Attach(IDocumentModel document) {
            base.Initialize(document);
            ConnectionHelper.ApplyQbXmlVersion(document, this.OutputParams);
            ProcessSearch(document);
        }

        
        /// <summary>
        /// Example: ObjectType KnownList with EntityName Customer gives qbAddCustomer, while List,
        /// Transaction and OtherCollection use plain qbAdd together with the properties from
        /// WriteQueryProperties.
        /// </summary>
        public void ProcessSearch(IDocumentModel document) {
            string operation = "";
            if (ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction")) {
                operation = "qbAdd" + EntityName;
            } else if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("OtherCollection")) {
                operation = "qbAdd";
                WriteQueryProperties(document, this);
            } else if (ObjectType.Equals("LineItem")) {
                operation = "qbAdd" + EntityName;
                String prefix = GetEntityPrefix();
                if (!StringUtil.wG(document.Yh(prefix + "id"))) {
                    operation = "qbUpdate" + EntityName;
                    this.OutputParams.Po("id", document.Yh(prefix + "id"));
                }
                SetLineBehaviorKeys(document, "ADD");
            }
            // Any other ObjectType leaves operation as initialized and ends here with a
            // QbxmlException.
            if (StringUtil.wG(operation)) {
                throw new QbxmlException("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
            }
            base.SourceParams = Context.Pi();
            // A '*' anywhere in pseudocolumns pulls the reserved inputs from Context into
            // SourceParams.
            if (!StringUtil.wG(document.Yh("pseudocolumns")) && document.Yh("pseudocolumns").IndexOf('*') != -1) {
                ConnectionHelper.CopyPassthroughInputs(base.SourceParams, Context);
            }
            LoadChildTables(this);
            QueryService service = ((QueryService)document.Yq("language.service"));
            IPropertyMap connection = service.Yg("_connection");
            // Custom fields use the mode stored on the _connection map under the CustomFieldMode
            // key, while additional contact info is always parsed in XML mode.
            String customFieldMode = connection.PX(ConnectionHelper.CustomFieldMode);
            ParseCustomFieldList(this.OutputParams, document, "customfields", "CustomField", "customfield_name", "customfield_value", customFieldMode);
            ParseCustomFieldList(this.OutputParams, document, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
            IPropertyMap query = service.Yg("_query");
            TempDatabase.TableKind kind = TempDatabase.r(query);
            // Bulk inserts read their rows from a temporary table and are accepted only for
            // LineItem objects.
            if (kind == TempDatabase.TableKind.Bulk) {
                if (!ObjectType.Equals("LineItem")) {
                    throw new QbxmlException("Bulk inserts to the " + query.PX("table") + " are not allowed at this time. Only bulk inserts to line-item tables are currently available.");
                }
                // A nested TableColumnsCommand request reports the table's columns through
                // Consume. Those flagged islist are the per-line columns, stored lowercased for
                // the Contains checks below.
                IPropertyMap columnRequest = document.Pi();
                columnRequest.Po("query:table", query.PX("table"));
                columnRequest.Po("sysresults", "TRUE");
                columnRequest.Po("connectionobject", ConnectionHelper.GetConnectionObject(Context));
                ResultRows.Clear();
                ((ProviderBridge)(Context)).A(new TableColumnsCommand(), columnRequest, this);
                LineItemList listColumns = new LineItemList();
                for (int i = 0; i < ResultRows.U(); i++) {
                    DataRow2 columnRow = ((DataRow2)ResultRows.J(i));
                    if (StringUtil.kO(columnRow.S("islist"), false)) {
                        listColumns.Add(columnRow.S("columnname").ToLower());
                    }
                }
                ResultRows.Clear();
                TempDatabase tempDb = new TempDatabase(document);
                String tempTable = query.PX("TempSelectTable");
                // The column set comes from the first record. Each non-list column must hold one
                // value across all records, or the request fails. Example: two records with the
                // same customer but different items give customer once, item# twice, and lineKey#1
                // and lineKey#2 set to ADD.
                IPropertyMap[] records = tempDb.l(tempTable);
                LookupTable singleValues = new LookupTable();
                String lineKey = ConnectionNameKey(LineKeyName);
                if (records.Length > 0) {
                    String[] columns = records[0].Pg("*");
                    for (int recordIndex = 0; recordIndex < records.Length; recordIndex++) {
                        IPropertyMap record = records[recordIndex];
                        for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++) {
                            String column = columns[columnIndex];
                            if (!listColumns.Contains(column)) {
                                if (singleValues.ContainsKey(column)) {
                                    if (!singleValues.a(column).Equals(record.PX(column))) {
                                        throw new QbxmlException("Multiple values found for the " + column + " column. Please specify only a single value.");
                                    }
                                } else {
                                    this.OutputParams.Po(column, record.PX(column));
                                    singleValues.l(column, record.PX(column));
                                }
                            } else {
                                this.OutputParams.Po(column + "#", record.PX(column));
                            }
                        }
                        this.OutputParams.Po(String.Concat(lineKey, "#", (recordIndex + 1)), "ADD");
                    }
                    // A shared column named after the entity plus id, such as invoiceid for
                    // EntityName Invoice, turns the batch into an update of that entity.
                    if (singleValues.Contains(EntityName.ToLower() + "id")) {
                        operation = "qbUpdate" + EntityName;
                        this.OutputParams.Po("id", (string)singleValues.a(EntityName.ToLower() + "id"));
                    }
                }
                tempDb.j(tempTable);
            }
            // Clearing again keeps the column rows out of the results. SharedState.c supplies the
            // command for the chosen operation name, and its rows come back through Consume.
            ResultRows.Clear();
            ((ProviderBridge)(document)).A(QbRequestBuilder.SharedState.c(operation), this.OutputParams, this);
            // After the request, LineKeyName is lowercased and given a qb: prefix for the result
            // handling below.
            if (!StringUtil.wG(LineKeyName)) {
                LineKeyName = "qb:" + LineKeyName.ToLower();
            }
            // Lists and transactions build XML rows when child tables were loaded and otherwise
            // rename outputs. Line items go through ResolveNextPage and OtherCollection through
            // WriteRowValues.
            if (ObjectType.Equals("List") || ObjectType.Equals("Transaction") || ObjectType.Equals("KnownList") || ObjectType.Equals("KnownTransaction")) {
                if (ChildTables.U() >= 1) {
                    BuildXmlRows();
                }
                else
                {
                    ApplyRenamedOutputs();
                }
            }
            else if (ObjectType.Equals("LineItem"))
            {
                ResolveNextPage(LineKeyName, true);
            }
            else if (ObjectType.Equals("OtherCollection"))
            {
                WriteRowValues(LineKeyName);
            }
        }
        
        /// <summary>
        /// Returns the XML descriptor of inputs and outputs, including the accepted object types.
        /// </summary>
        public String GetSessionId() {
            TextBuilder builder = new TextBuilder();
            builder.PL("<mirorel:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.PL("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            builder.PL("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
            builder.PL("<input name='conn'            desc='The connection property.' />");
            builder.PL("<input name='tablename'       desc='Optional input in case the table name is different from the entity name.' />");
            builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.PL("<output name='id'             desc='Id of the returned entity.' />");
            builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.PL("</mirorel:info>");
            string info = builder.ToString();
            return info;
        }
        /// <summary>
        /// Callback for every request this class issues with itself as consumer. Each result is
        /// added to ResultRows, which is why ResultRows is cleared before each request.
        /// </summary>
        public void Consume(IPropertyMap b) {
            DataRow2 row = ((DataServiceAdapter)(b)).x();
            ResultRows.Add(row);
        }
    }
}
