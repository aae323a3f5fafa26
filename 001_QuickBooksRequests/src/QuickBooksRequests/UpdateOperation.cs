/*
 * Runs an update request. Attach checks the document's id input with StringUtil.wG and throws
 * QbxmlException when that check fails. Otherwise it initializes the builder, applies the QbXml
 * version to OutputParams, and calls ProcessUpdate. ProcessUpdate picks a procedure from
 * ObjectType, fills OutputParams, and hands them to the document's ProviderBridge with this object
 * as consumer. Rows passed to Consume are added to ResultRows, which ProcessUpdate clears first
 * and later post-processes by ObjectType.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Xml.Schema;

namespace QuickBooksRequests {
using Type = System.Type;

//------------------------------
//Begin Update Procedure Class

/// <summary>This class implements the Update procedure.</summary>
internal class UpdateOperation : QbRequestBuilder, ISessionContext, IRecordConsumer{

/// <summary>
/// The id check comes before Initialize, so a rejected document leaves the builder untouched.
/// </summary>
public void Attach(IDocumentModel document)
{
    bool hasId = !StringUtil.wG(document.Yh("id"));

    if (!hasId)
    {
        throw new QbxmlException("The Id must be specified to perform an update.");
    }

    this.Initialize(document);
    ConnectionHelper.ApplyQbXmlVersion(document, this.OutputParams);
    ProcessUpdate(document);
}

public void ProcessUpdate(IDocumentModel document)
{
    string procedureName = "";

    // Branches run when flag is false. For KnownList with EntityName "Customer", procedureName
    // becomes "qbUpdateCustomer" and the id goes straight to OutputParams.
    bool flag = !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");

    if (!flag)
    {
        // In these cases the Type determines the section (qbUpdate.. procedure) to go to
        procedureName = "qbUpdate" + EntityName;
        this.OutputParams.Po("id", document.Yh("id"));

    }else{

        // List, Transaction and OtherCollection share the generic "qbUpdate" procedure. Only
        // OtherCollection sets the identifier here.
        flag = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction") && !ObjectType.Equals("OtherCollection");
        if (!flag)
        {

            flag = !ObjectType.Equals("OtherCollection");

            if (!flag)
            {
                SetIdentifier(document.Yh("id"));
            }

            procedureName = "qbUpdate";

            WriteQueryProperties(document, (IRecordConsumer) this);


        }else{

            // LineItem uses a per-entity procedure and also sets line behavior keys for the
            // "UPDATE" action.
            flag = !ObjectType.Equals("LineItem");

            if (!flag)
            {
                procedureName = "qbUpdate" + EntityName;

                SetIdentifier(document.Yh("id"));

                SetLineBehaviorKeys(document, "UPDATE");
            }
        }

    }

    // Any ObjectType matched by none of the branches above leaves procedureName as the empty
    // string it started with.
    flag = !StringUtil.wG(procedureName);

    if (!flag)
    {
        throw new QbxmlException("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
    }

    // SourceParams must be set before CopyPassthroughInputs, which copies into it.
    base.SourceParams = this.Context.Pi();

    // Passthrough inputs are copied only if the pseudocolumns input contains '*'.
    flag = StringUtil.wG(document.Yh("pseudocolumns")) || document.Yh("pseudocolumns").IndexOf('*') == -1;

    if (!flag)
    {
        ConnectionHelper.CopyPassthroughInputs(base.SourceParams, this.Context);
    }

    LoadChildTables((IRecordConsumer) this);

    QueryService service = (QueryService) document.Yq("language.service");
    IPropertyMap connection = service.Yg("_connection");
    // The connection's custom field mode sets the format for the customfields list. Contact info
    // below always uses "XML".
    string customFieldMode = connection.PX(ConnectionHelper.CustomFieldMode);

    ParseCustomFieldList(OutputParams, document, "customfields", "CustomField", "customfield_name", "customfield_value", customFieldMode);

    ParseCustomFieldList(OutputParams, document, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
    // Clearing first keeps rows from an earlier call out of this request's results.
    ResultRows.Clear();
    ((ProviderBridge)(object) document).A(QbRequestBuilder.SharedState.c(procedureName), OutputParams, this);

    // A line key such as "LineRet" becomes "qb:lineret" before the post-processing below uses it.
    flag = StringUtil.wG(LineKeyName);

    if (!flag)
    {
        LineKeyName = "qb:" + LineKeyName.ToLower();
    }

    flag = !ObjectType.Equals("List") && !ObjectType.Equals("Transaction") && !ObjectType.Equals("KnownList") && !ObjectType.Equals("KnownTransaction");

    if (!flag)
    {

        // The four list and transaction types build XML rows when ChildTables.U() is at least 1.
        // Otherwise they apply renamed outputs.
        flag = this.ChildTables.U() >= 1;

        if (!flag)
        {
            ApplyRenamedOutputs();
        }
        else
        {
            BuildXmlRows();
        }
    }
    else{

        // LineItem resolves the next page by the prefixed line key. OtherCollection writes row
        // values by it. Any other type gets no post-processing.
        flag = !ObjectType.Equals("LineItem");

        if (!flag)
        {
            ResolveNextPage(LineKeyName, true);

        }
        else{

            flag = !ObjectType.Equals("OtherCollection");

            if (!flag)
            {
                WriteRowValues(LineKeyName);

            }

        }

    }

}

/// <summary>
/// Returns a fixed mirorel:info XML block describing the inputs and outputs, built fresh on each
/// call. It does not return a session value.
/// </summary>
public string GetSessionId()
{
       TextBuilder builder = new TextBuilder();
       builder.PL("<mirorel:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
       builder.PL("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
       builder.PL("<input name='id'              desc='The Id of the object if performing a get operation.' required='true' />");
       builder.PL("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
       builder.PL("<input name='linekey'         desc='The line item key if the object type requires it.' />");
       builder.PL("<input name='conn'            desc='The connection property.' />");
       builder.PL("<input name='tablename'       desc='Optional input in case the table name is different from the entity name.' />");
       builder.PL("<input name='*'               desc='Inputs may vary for various operations.' />");
       builder.PL("<output name='id'             desc='Id of the returned entity.' />");
       builder.PL("<output name='*'              desc='Entities may be returned with many values.' />");
       builder.PL("</mirorel:info>");
       string result = builder.ToString();

       return result;
}

/// <summary>
/// Casting through object makes the conversion throw InvalidCastException if the record is not a
/// DataServiceAdapter.
/// </summary>
public void Consume(IPropertyMap record)
{
    DataRow2 row = ((DataServiceAdapter)(object) record).x();
    ResultRows.Add(row);
}

} //end class

} //end namespace
