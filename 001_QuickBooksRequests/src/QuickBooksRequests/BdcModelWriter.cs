/*
 * Produces a SharePoint Business Data Connectivity model for one OData table and sends it as a
 * file attachment. Initialize writes the model, system, system instance and entity openings from
 * the current item. Emit checks for a key column and a table name, stores both in fields, and
 * calls the Create, ReadSpecific, ReadAll, Update and Delete writers in that order, because Create
 * opens Identifiers and Methods and Delete closes every element back to Model. WriteResponse sends
 * the accumulated text and starts a new TextBuilder, so each Initialize/Emit pair yields one
 * document; an error replaces the buffer with a one-line code and message.
 */
#region

using System;

#endregion

namespace QuickBooksRequests
{
    /// <summary>
    ///     Class used to write the sharepoint xml for metadata.
    /// </summary>
    internal sealed class BdcModelWriter : IItemManager, IItemWriter
    {
        #region Fields

        /// <summary>
        ///     Stringbuilder used to hold the schema.
        /// </summary>
        private TextBuilder schemaBuilder = new TextBuilder();

        /// <summary>
        ///     Field used to hold the primary key for the table.
        /// </summary>
        private string primaryKey = "";

        /// <summary>
        ///     Field to hold the name of the table.
        /// </summary>
        private string tableName = "";

        #endregion

        #region Methods

        /// <summary>
        ///     Default method when an implementation is not needed.
        /// </summary>
        /// <param name="context"></param>
        public void WriteFooter(RequestContext context)
        {
        }

        /// <summary>
        ///     Write the error out to the output stream as the message.
        /// </summary>
        /// <param name="context">Request whose response receives the error.</param>
        /// <param name="error">The error to write.</param>
        public void HandleError(RequestContext context, FileReadException error)
        {
            // Put the content on the stream as error.
            schemaBuilder = new TextBuilder();
            // Anything the prolog buffered is dropped, so the response holds only
            // 'mirorel:ecode::' with the code, a comma, and 'mirorel:emessage::' with the message.
            schemaBuilder.PL(@"mirorel:ecode::" + error.v()).PL(",");
            schemaBuilder.PL(@"mirorel:emessage::" + error.B());
            // Goes out as an attachment just like a schema, named after tableName if Emit set it
            // before failing, otherwise the default name.
            WriteResponse(context);
        }

        /// <summary>
        ///     Write the prolog to the buffer, in this case the web service name
        /// </summary>
        /// <param name="context">Request that holds the service properties.</param>
        public void Initialize(RequestContext context)
        {
            // With no current item, entityName, serviceUrl and appName stay empty and the markup
            // is written with blank names.
            DataRow2 item = context.CurrentItem();

            var entityName = "";
            var serviceUrl = "";
            var appName = "";

            // Get the service name and URL that was stored in the properties.
            if (item != null)
            {
                // The link is cut just after its last 'api.rsc/', so a link ending in
                // api.rsc/Accounts leaves a service root ending in api.rsc/; a link without that
                // marker is kept whole.
                if (!StringUtil.wG(item.S("odata:link")))
                {
                    serviceUrl = item.S("odata:link");

                    // Strip off the table name.
                    var index = serviceUrl.LastIndexOf("api.rsc/");

                    if (index > -1)
                    {
                        serviceUrl = TextHelper.K(serviceUrl, 0, index) + "api.rsc/";
                    }
                }

                // appName names the model, the system, the system instance and the entity
                // namespace.
                appName = item.S("odata:appname");
                // The entity name keeps the case of odata:table, unlike tableName, which Emit
                // lowercases.
                entityName = item.S("odata:table");
            }

            // Open the Sharepoint schema.
            schemaBuilder.PL(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            // The model name is appName followed by ' OData Schema', the same text used as the
            // Entity Namespace further down.
            schemaBuilder.PL(@"<Model xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" Name=""" + appName + @" OData Schema"" xmlns=""http://schemas.microsoft.com/windows/2007/BusinessDataCatalog"">");

            // Write the system information.
            schemaBuilder.PL(@"  <LobSystems>");
            schemaBuilder.PL(@"    <LobSystem Name=""").PL(appName).PL(@""" Type=""OData"">");
            schemaBuilder.PL(@"      <Properties>");
            // The metadata address is the service root followed by $metadata, so it depends on the
            // trimming above.
            schemaBuilder.PL(@"        <Property Name=""ODataServiceMetadataUrl"" Type=""System.String"">" + serviceUrl + @"$metadata</Property>");
            schemaBuilder.PL(@"        <Property Name=""ODataServiceMetadataAuthenticationMode"" Type=""System.String"">PassThrough</Property>");
            schemaBuilder.PL(@"        <Property Name=""ODataServicesVersion"" Type=""System.String"">2.0</Property>");
            schemaBuilder.PL(@"        <Property Name=""AllowInsecureTokenExchange"" Type=""System.Boolean"">true</Property>");
            schemaBuilder.PL(@"      </Properties>");
            schemaBuilder.PL(@"      <AccessControlList>");
            // The same access entry, granting Edit, Execute, SelectableInClients and
            // SetPermissions, is repeated at system, entity, method and method instance level.
            schemaBuilder.PL(@"        <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"          <Right BdcRight=""Edit"" />");
            schemaBuilder.PL(@"          <Right BdcRight=""Execute"" />");
            schemaBuilder.PL(@"          <Right BdcRight=""SelectableInClients"" />");
            schemaBuilder.PL(@"          <Right BdcRight=""SetPermissions"" />");
            schemaBuilder.PL(@"        </AccessControlEntry>");
            schemaBuilder.PL(@"      </AccessControlList>");

            // Write the configuration.
            schemaBuilder.PL(@"        <LobSystemInstances>");
            schemaBuilder.PL(@"          <LobSystemInstance Name=""" + appName + @" account"">" + "\n ");
            schemaBuilder.PL(@"            <Properties>");
            // The system instance points at the service root itself and asks for
            // application/atom+xml.
            schemaBuilder.PL(@"              <Property Name=""ODataServiceUrl"" Type=""System.String"">" + serviceUrl + "</Property>");
            schemaBuilder.PL(@"              <Property Name=""ODataServiceAuthenticationMode"" Type=""System.String"">PassThrough</Property>");
            schemaBuilder.PL(@"              <Property Name=""ODataFormat"" Type=""System.String"">application/atom+xml</Property>");
            schemaBuilder.PL(@"              <Property Name=""HttpHeaderSetAcceptLanguage"" Type=""System.Boolean"">true</Property>");
            schemaBuilder.PL(@"              <Property Name=""AllowInsecureTokenExchange"" Type=""System.Boolean"">true</Property>");
            schemaBuilder.PL(@"            </Properties>");
            schemaBuilder.PL(@"          </LobSystemInstance>");
            schemaBuilder.PL(@"        </LobSystemInstances>");

            // Write the entity level schema information.
            schemaBuilder.PL(@"        <Entities>");
            // The Entity element stays open; WriteCreateMethod continues inside it and
            // WriteDeleteMethod closes it.
            schemaBuilder.PL(@"          <Entity Name=""" + entityName + @""" DefaultDisplayName=""" + entityName + @""" Namespace=""" + appName + @" OData Schema"" Version=""1.0.0.0"" EstimatedInstanceCount=""2000"">");
            schemaBuilder.PL(@"            <Properties>");
            schemaBuilder.PL(@"              <Property Name=""ExcludeFromOfflineClientForList"" Type=""System.String"">False</Property>");
            schemaBuilder.PL(@"            </Properties>");
            schemaBuilder.PL(@"            <AccessControlList>");
            schemaBuilder.PL(@"              <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"              </AccessControlEntry>");
            schemaBuilder.PL(@"            </AccessControlList>");
        }

        /// <summary>
        ///     Writes the methods of the table and sends the schema to the response.
        /// </summary>
        /// <param name="context">Request whose response receives the schema.</param>
        /// <param name="item">Item that describes the table.</param>
        public void Emit(RequestContext context, DataRow2 item)
        {
            try
            {
                // The key check comes first, so an item missing both the key and the table name
                // reports the key. Either failure is caught below and reported through HandleError
                // instead of being thrown.
                if (StringUtil.wG(item.S("odata:cprimaryKey")))
                {
                    throw new FileReadException("GetSharePointSchema", "The table must have a key column.");
                }

                primaryKey = item.S("odata:cprimaryKey");

                if (StringUtil.wG(item.S("odata:table")))
                {
                    throw new FileReadException("GetSharePointSchema", "The table must have a table name.");
                }

                // tableName is lowercased and reused in every method name, URL and the attachment
                // file name; for odata:table 'Accounts' the create method is named Createaccounts.
                tableName = item.S("odata:table").ToLower();

                // The order follows the nesting: Create writes Identifiers and opens Methods, the
                // three in between add methods inside Methods, and Delete writes the closing tags
                // back to Model.
                this.WriteCreateMethod(item);
                this.WriteReadSpecificMethod(item);
                WriteReadAllMethod(item);
                WriteUpdateMethod(item);
                WriteDeleteMethod(item);
                // The schema is sent once, after all five writers have run.
                WriteResponse(context);
            }
            catch (FileReadException error)
            {
                // Only FileReadException is caught here; other exception types reach the caller.
                HandleError(context, error);
            }
        }

        #endregion

        #region Read Method

        private void WriteReadAllMethod(DataRow2 item)
        {
            // Create the name of the table.
            var collectionName = tableName + "s";

            // Create the name of the limit parameter.
            var limitName = "Limit" + collectionName;

            // Create the number of rows to return.
            var entityUrl = tableName + "?$top=@" + limitName;

            // Write the read method.
            schemaBuilder.PL(@"              <Method Name=""ReadAll").PL(tableName).PL(@"""  DefaultDisplayName=""Read All ").PL(tableName).PL(@""" IsStatic=""false"">");
            schemaBuilder.PL(@"                <Properties>");
            schemaBuilder.PL(@"                  <Property Name=""ODataEntityUrl"" Type=""System.String"">/").PL(entityUrl).PL(@"</Property>");
            schemaBuilder.PL(@"                </Properties>");
            schemaBuilder.PL(@"                <AccessControlList>");
            schemaBuilder.PL(@"                  <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                    <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                  </AccessControlEntry>");
            schemaBuilder.PL(@"                </AccessControlList>");
            schemaBuilder.PL(@"                <FilterDescriptors>");
            // The input TypeDescriptor below points to this descriptor by its name, LimitFilter,
            // through AssociatedFilter.
            schemaBuilder.PL(@"                  <FilterDescriptor Name=""LimitFilter"" DefaultDisplayName=""LimitFilter"" Type=""Limit""/>");
            schemaBuilder.PL(@"                </FilterDescriptors>");

            // Write the parameters.
            schemaBuilder.PL(@"                <Parameters>");
            // The parameter name carries '@' and matches the placeholder in the entity URL; the
            // TypeDescriptor name has no '@'.
            schemaBuilder.PL(@"                  <Parameter Name=""@" + limitName + @""" Direction=""In"">");
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""" + limitName + @""" DefaultDisplayName=""" + limitName + @""" TypeName=""System.Int32"" AssociatedFilter=""LimitFilter"">");
            schemaBuilder.PL(@"                      <Properties>");
            schemaBuilder.PL(@"                        <Property Name=""LogicalOperatorWithPrevious"" Type=""System.String"">None</Property>");
            schemaBuilder.PL(@"                        <Property Name=""Order"" Type=""System.String"">0</Property>");
            schemaBuilder.PL(@"                      </Properties>");
            schemaBuilder.PL(@"                     <DefaultValues>");
            // The default of 500 is tied by name to the ReadAll method instance, so it must match
            // the MethodInstance name below.
            schemaBuilder.PL(@"                       <DefaultValue MethodInstanceName=""ReadAll" + tableName + @""" Type=""System.Int32"">500</DefaultValue>");
            schemaBuilder.PL(@"                     </DefaultValues>");
            schemaBuilder.PL(@"                    </TypeDescriptor>");
            schemaBuilder.PL(@"                  </Parameter>");
            schemaBuilder.PL(@"                  <Parameter Name=""@" + collectionName + @""" Direction=""Return"">");
            // The return value is a collection of DynamicType records whose fields come from
            // WriteTypeDescriptors.
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""" + collectionName + @""" DefaultDisplayName=""" + collectionName + @""" TypeName=""Microsoft.BusinessData.Runtime.IDynamicTypeEnumerator""  IsCollection=""true"">");

            schemaBuilder.PL(@"                      <TypeDescriptors>");
            schemaBuilder.PL(@"                        <TypeDescriptor Name=""" + tableName + @""" DefaultDisplayName=""" + tableName + @""" TypeName=""Microsoft.BusinessData.Runtime.DynamicType"">");
            schemaBuilder.PL(@"                          <TypeDescriptors>");

            // Write the data entry fields.
            WriteTypeDescriptors(item);

            // These first two closings end the record's field list and the record; the next two
            // end the collection's.
            schemaBuilder.PL(@"                          </TypeDescriptors>");
            schemaBuilder.PL(@"                       </TypeDescriptor>");

            schemaBuilder.PL(@"                          </TypeDescriptors>");
            schemaBuilder.PL(@"                        </TypeDescriptor>");
            schemaBuilder.PL(@"                  </Parameter>");
            schemaBuilder.PL(@"                </Parameters>");

            // Write the method instances.
            schemaBuilder.PL(@"                <MethodInstances>");
            // ReturnTypeDescriptorPath names the record descriptor, tableName, not the collection.
            schemaBuilder.PL(@"                  <MethodInstance Name=""ReadAll" + tableName + @""" Type=""Finder"" Default=""true"" ReturnParameterName=""@" + collectionName + @""" ReturnTypeDescriptorPath=""" + tableName + @""">");
            schemaBuilder.PL(@"                  <AccessControlList>");
            schemaBuilder.PL(@"                    <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                      <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                     </AccessControlEntry>");
            schemaBuilder.PL(@"                   </AccessControlList>");
            schemaBuilder.PL(@"                 </MethodInstance>");
            schemaBuilder.PL(@"                </MethodInstances>");
            schemaBuilder.PL(@"               </Method>");
        }

        #endregion

        #region Delete Method

        /// <summary>
        /// Writes the Deleter method, which takes only the key; as the last writer Emit calls, it
        /// also closes Methods, Entity, Entities, LobSystem, LobSystems and Model.
        /// </summary>
        private void WriteDeleteMethod(DataRow2 item)
        {
            schemaBuilder.PL(@"              <Method Name=""Delete").PL(tableName).PL(@"""  DefaultDisplayName=""Delete ").PL(tableName).PL(@""" IsStatic=""false"">");
            schemaBuilder.PL(@"                <Properties>");
            // For table 'account' and key 'ListID' the URL is /account(ListID='@ListID');
            // ReadSpecific and Update use the same form.
            schemaBuilder.PL(@"                  <Property Name=""ODataEntityUrl"" Type=""System.String"">/").PL(tableName).PL(@"(" + this.primaryKey + @"='@" + this.primaryKey + @"')</Property>");
            schemaBuilder.PL(@"                </Properties>");
            schemaBuilder.PL(@"                <AccessControlList>");
            schemaBuilder.PL(@"                  <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                    <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                  </AccessControlEntry>");
            schemaBuilder.PL(@"                </AccessControlList>");

            // Write the key and the return parameter.
            schemaBuilder.PL(@"                <Parameters>");
            schemaBuilder.PL(@"                  <Parameter Name=""@" + this.primaryKey + @""" Direction=""In"">");
            // IdentifierName ties the parameter to the Identifier declared in WriteCreateMethod,
            // and both use primaryKey as given.
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""" + this.primaryKey + @""" DefaultDisplayName=""" + this.primaryKey + @""" TypeName=""System.String"" IdentifierName=""" + this.primaryKey + @"""/>");
            schemaBuilder.PL(@"                  </Parameter>");
            schemaBuilder.PL(@"                </Parameters>");

            schemaBuilder.PL(@"                <MethodInstances>");
            schemaBuilder.PL(@"                  <MethodInstance Name=""Delete" + tableName + @""" Type=""Deleter"">");
            schemaBuilder.PL(@"                  <AccessControlList>");
            schemaBuilder.PL(@"                    <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                      <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                     </AccessControlEntry>");
            schemaBuilder.PL(@"                   </AccessControlList>");
            schemaBuilder.PL(@"                 </MethodInstance>");
            schemaBuilder.PL(@"                </MethodInstances>");
            schemaBuilder.PL(@"               </Method>");

            // Close off the Sharepoint schema.
            schemaBuilder.PL(@"              </Methods>");
            schemaBuilder.PL(@"             </Entity>");
            schemaBuilder.PL(@"            </Entities>");
            schemaBuilder.PL(@"           </LobSystem>");
            schemaBuilder.PL(@"          </LobSystems>");
            schemaBuilder.PL(@"        </Model>");
        }

        #endregion

        #region Update Method

        /// <summary>
        /// Writes the Updater method: every column becomes an In parameter marked UpdaterField, and
        /// there is no return parameter.
        /// </summary>
        private void WriteUpdateMethod(DataRow2 item)
        {
            var fieldAttribute = "UpdaterField";

            schemaBuilder.PL(@"              <Method Name=""Update").PL(tableName).PL(@"""  DefaultDisplayName=""Update ").PL(tableName).PL(@""" IsStatic=""false"">");
            schemaBuilder.PL(@"                <Properties>");
            // Update addresses a single row by key, using the same URL form as Delete.
            schemaBuilder.PL(@"                  <Property Name=""ODataEntityUrl"" Type=""System.String"">/").PL(tableName).PL(@"(" + this.primaryKey + @"='@" + this.primaryKey + @"')</Property>");
            schemaBuilder.PL(@"                </Properties>");
            schemaBuilder.PL(@"                <AccessControlList>");
            schemaBuilder.PL(@"                  <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                    <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                  </AccessControlEntry>");
            schemaBuilder.PL(@"                </AccessControlList>");

            // Write the parameters for the update statement.
            schemaBuilder.PL(@"                <Parameters>");

            // Write the data entry fields.
            WriteParameters(item, fieldAttribute);

            schemaBuilder.PL(@"                </Parameters>");

            schemaBuilder.PL(@"                <MethodInstances>");
            schemaBuilder.PL(@"                  <MethodInstance Name=""Update" + tableName + @""" Type=""Updater"">");
            schemaBuilder.PL(@"                  <AccessControlList>");
            schemaBuilder.PL(@"                    <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                      <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                     </AccessControlEntry>");
            schemaBuilder.PL(@"                   </AccessControlList>");
            schemaBuilder.PL(@"                 </MethodInstance>");
            schemaBuilder.PL(@"                </MethodInstances>");
            schemaBuilder.PL(@"               </Method>");
        }

        #endregion

        #region Specific Read Method

        /// <summary>
        /// Writes the SpecificFinder, which takes the key as an In parameter and returns one
        /// DynamicType record named tableName with a field for each column.
        /// </summary>
        private void WriteReadSpecificMethod(DataRow2 item)
        {
            schemaBuilder.PL(@"              <Method Name=""ReadSpecific").PL(tableName).PL(@"""  DefaultDisplayName=""Read Specific ").PL(tableName).PL(@""" IsStatic=""false"">");
            schemaBuilder.PL(@"                <Properties>");
            schemaBuilder.PL(@"                  <Property Name=""ODataEntityUrl"" Type=""System.String"">/").PL(tableName).PL(@"(" + this.primaryKey + @"='@" + this.primaryKey + @"')</Property>");
            schemaBuilder.PL(@"                </Properties>");
            schemaBuilder.PL(@"                <AccessControlList>");
            schemaBuilder.PL(@"                  <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                    <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                  </AccessControlEntry>");
            schemaBuilder.PL(@"                </AccessControlList>");

            // Write the key and the return parameter.
            schemaBuilder.PL(@"                <Parameters>");
            schemaBuilder.PL(@"                  <Parameter Name=""@" + this.primaryKey + @""" Direction=""In"">");
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""" + this.primaryKey + @""" DefaultDisplayName=""" + this.primaryKey + @""" TypeName=""System.String"" IdentifierName=""" + this.primaryKey + @"""/>");
            schemaBuilder.PL(@"                  </Parameter>");
            // The return parameter and its descriptor are named after tableName, and the
            // ReturnTypeDescriptorPath below must use the same name.
            schemaBuilder.PL(@"                  <Parameter Name=""@" + this.tableName + @""" Direction=""Return"">");
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""" + this.tableName + @""" DefaultDisplayName=""" + this.tableName + @""" TypeName=""Microsoft.BusinessData.Runtime.DynamicType"">");
            schemaBuilder.PL(@"                      <TypeDescriptors>");

            WriteTypeDescriptors(item);

            schemaBuilder.PL(@"                      </TypeDescriptors>");
            schemaBuilder.PL(@"                    </TypeDescriptor>");
            schemaBuilder.PL(@"                  </Parameter>");
            schemaBuilder.PL(@"                </Parameters>");

            schemaBuilder.PL(@"                <MethodInstances>");
            schemaBuilder.PL(@"                  <MethodInstance Name=""ReadSpecific" + tableName + @""" Type=""SpecificFinder"" Default=""true"" ReturnParameterName=""@" + this.tableName + @""" ReturnTypeDescriptorPath=""" + this.tableName + @""">");
            schemaBuilder.PL(@"                  <AccessControlList>");
            schemaBuilder.PL(@"                    <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                      <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                     </AccessControlEntry>");
            schemaBuilder.PL(@"                   </AccessControlList>");
            schemaBuilder.PL(@"                 </MethodInstance>");
            schemaBuilder.PL(@"                </MethodInstances>");
            schemaBuilder.PL(@"               </Method>");
        }

        #endregion

        #region Create Method

        private void WriteCreateMethod(DataRow2 item)
        {
            var methodName = "Create" + tableName;
            var fieldAttribute = "CreatorField";

            schemaBuilder.PL(@"            <Identifiers>");
            // The identifier is always typed System.String, whatever the key column's datatype.
            schemaBuilder.PL(@"              <Identifier Name=""" + this.primaryKey + @""" TypeName=""System.String""/>");
            schemaBuilder.PL(@"            </Identifiers>");
            schemaBuilder.PL(@"            <Methods>");
            schemaBuilder.PL(@"              <Method Name=""Create").PL(tableName).PL(@"""  DefaultDisplayName=""Create ").PL(tableName).PL(@""" IsStatic=""false"">");
            schemaBuilder.PL(@"                <Properties>");
            // Create uses the table URL /tableName with no key.
            schemaBuilder.PL(@"                  <Property Name=""ODataEntityUrl"" Type=""System.String"">/").PL(tableName).PL(@"</Property>");
            schemaBuilder.PL(@"                </Properties>");
            schemaBuilder.PL(@"                <AccessControlList>");
            schemaBuilder.PL(@"                  <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                    <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                    <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                  </AccessControlEntry>");
            schemaBuilder.PL(@"                </AccessControlList>");

            // Write the parameters for the create statement.
            schemaBuilder.PL(@"                <Parameters>");

            // Write the data entry fields.
            WriteParameters(item, fieldAttribute);

            schemaBuilder.PL(@"                  <Parameter Name=""@").PL(methodName).PL(@""" Direction=""Return"">");
            schemaBuilder.PL(@"                    <TypeDescriptor Name=""").PL(methodName).PL(@""" DefaultDisplayName=""").PL(methodName).PL(@""" TypeName=""Microsoft.BusinessData.Runtime.DynamicType"">");
            schemaBuilder.PL(@"                      <TypeDescriptors>");
            WriteTypeDescriptors(item);

            schemaBuilder.PL(@"                      </TypeDescriptors>");
            schemaBuilder.PL(@"                    </TypeDescriptor>");
            schemaBuilder.PL(@"                  </Parameter>");
            schemaBuilder.PL(@"                </Parameters>");

            schemaBuilder.PL(@"                <MethodInstances>");
            // ReturnParameterName and ReturnTypeDescriptorPath both reuse methodName, matching the
            // return parameter and descriptor above.
            schemaBuilder.PL(@"                  <MethodInstance Name=""").PL(methodName).PL(@"""  Type=""Creator"" ReturnParameterName=""@").PL(methodName).PL(@""" ReturnTypeDescriptorPath=""").PL(methodName).PL(@""">");
            schemaBuilder.PL(@"                  <AccessControlList>");
            schemaBuilder.PL(@"                    <AccessControlEntry Principal=""STS|SecurityTokenService|http://sharepoint.microsoft.com/claims/2009/08/isauthenticated|true|http://www.w3.org/2001/XMLSchema#string"">");
            schemaBuilder.PL(@"                      <Right BdcRight=""Edit""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""Execute""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SelectableInClients""/>");
            schemaBuilder.PL(@"                      <Right BdcRight=""SetPermissions""/>");
            schemaBuilder.PL(@"                     </AccessControlEntry>");
            schemaBuilder.PL(@"                   </AccessControlList>");
            schemaBuilder.PL(@"                 </MethodInstance>");
            schemaBuilder.PL(@"                </MethodInstances>");
            schemaBuilder.PL(@"               </Method>");
        }

        #endregion

        #region Helper Methods

        /// <summary>
        ///     Method to write a metadata parameter specification.
        /// </summary>
        /// <param name="item">Item that holds the column names and types.</param>
        /// <param name="fieldAttribute">Attribute that marks the field for the method.</param>
        private void WriteParameters(DataRow2 item, string fieldAttribute)
        {
            // Get the properties.
            var names = item.Yj("odata:cname", false);
            // odata:cname and odata:cdatatype are read as parallel lists: the loop bound comes
            // from names, and the data type at the same index belongs to that column.
            var dataTypes = item.Yj("odata:cdatatype", false);

            // Process each property.
            for (var index = 0; index < names.U(); index++)
            {
                var columnName = (string) names.t(index);
                var dataType = (string) dataTypes.t(index);
                // typeName is the mapped .NET type name, while the branch below tests the raw
                // dataType exactly, so only the lowercase forms datetime and data get the
                // NormalizeDateTime block.
                var typeName = MapSharePointType(dataType);

                // Write the parameter start.
                schemaBuilder.PL(@"<Parameter Name=""@").PL(columnName).PL(@""" Direction=""In"">");

                // Write the type descriptor.
                if (dataType.Equals("datetime") || dataType.Equals("data"))
                {
                    // Date columns get an Interpretation block that sets LobDateTimeMode to UTC.
                    schemaBuilder.PL(@"<TypeDescriptor Name=""").PL(columnName).PL(@""" DefaultDisplayName=""").PL(columnName).PL(@""" TypeName=""").PL(typeName).PL(@""" ").PL(fieldAttribute).PL(@"=""true"">");
                    schemaBuilder.PL(@"  <Interpretation>");
                    schemaBuilder.PL(@"    <NormalizeDateTime LobDateTimeMode=""UTC""/>");
                    schemaBuilder.PL(@"  </Interpretation>");
                    schemaBuilder.PL(@"</TypeDescriptor>");
                }
                else
                {
                    // Other columns get the same descriptor with nothing inside; fieldAttribute
                    // adds CreatorField="true" or UpdaterField="true".
                    schemaBuilder.PL(@"<TypeDescriptor Name=""").PL(columnName).PL(@""" DefaultDisplayName=""").PL(columnName).PL(@""" TypeName=""").PL(typeName).PL(@""" ").PL(fieldAttribute).PL(@"=""true"">");
                    schemaBuilder.PL(@"</TypeDescriptor>");
                }

                // Write the parameter end.
                schemaBuilder.PL(@"</Parameter>");
            }
        }

        /// <summary>
        ///     Method to write a metadata result specification.
        /// </summary>
        /// <param name="item">Item that holds the column names and types.</param>
        private void WriteTypeDescriptors(DataRow2 item)
        {
            // Get the properties.
            var names = item.Yj("odata:cname", false);
            // Uses the same parallel lists and date test as WriteParameters, but these descriptors
            // carry no field attribute because they describe returned records, not inputs.
            var dataTypes = item.Yj("odata:cdatatype", false);

            // Process each property.
            for (var index = 0; index < names.U(); index++)
            {
                var columnName = (string) names.t(index);
                var dataType = (string) dataTypes.t(index);
                var typeName = MapSharePointType(dataType);

                // Write the metadata field.
                if (dataType.Equals("datetime") || dataType.Equals("data"))
                {
                    schemaBuilder.PL(@"<TypeDescriptor Name=""").PL(columnName).PL(@""" DefaultDisplayName=""").PL(columnName).PL(@""" TypeName=""").PL(typeName).PL(@""">");
                    schemaBuilder.PL(@"  <Interpretation>");
                    schemaBuilder.PL(@"    <NormalizeDateTime LobDateTimeMode=""UTC""/>");
                    schemaBuilder.PL(@"  </Interpretation>");
                    schemaBuilder.PL(@"</TypeDescriptor>");
                }
                else
                {
                    // Non-date fields are written as an empty element pair on one line.
                    schemaBuilder.PL(@"<TypeDescriptor Name=""").PL(columnName).PL(@""" DefaultDisplayName=""").PL(columnName).PL(@""" TypeName=""").PL(typeName).PL(@"""></TypeDescriptor>");
                }
            }
        }

        /// <summary>
        ///     Function to write the schema to the response as a file attachment.
        /// </summary>
        /// <param name="context">Request whose response receives the schema.</param>
        private void WriteResponse(RequestContext context)
        {
            try
            {
                // Write the schema.
                var fileName = "EvdeFen.ect";

                // Use the table name for the file name.
                if (!StringUtil.wG(tableName))
                {
                    // The file name is tableName plus '.ect', such as account.ect; the fixed
                    // default is used only when StringUtil.wG flags tableName, as for an error
                    // raised before Emit set it.
                    fileName = tableName + ".ect";
                }

                // The attachment Content-Disposition pair is passed to FindItem("").YZ only when
                // that lookup is non-null.
                if (context.FindItem("") != null)
                {
                    context.FindItem("").YZ("Content-Disposition", "attachment; filename=" + fileName);
                }

                Byte[] content;

                // The text becomes bytes through ByteConverter.D; a null outputStream skips the
                // write, but the buffer is still replaced.
                content = ByteConverter.D(schemaBuilder.ToString());

                if (context.outputStream != null)
                {
                    context.outputStream.Write(content);
                    context.outputStream.Flush();
                }

                // Reinitialize the object.
                schemaBuilder = new TextBuilder();
            }
            catch (Exception ex)
            {
                // Any failure while sending becomes a FileReadException carrying the text from
                // ExceptionFormatter.B for the cause.
                throw new FileReadException("mirorel:console_repsonse", "Unable to write ect to the response." + "The write failed because of the following error." + ExceptionFormatter.B(ex));
            }
        }

        /// <summary>
        ///     This function maps the SQLTypes to SharePoint types.
        /// </summary>
        /// <param name="dataType">The data type.</param>
        /// <returns>SharePoint Type.</returns>
        private string MapSharePointType(string dataType)
        {
            // Names are matched after lowercasing, so 'INT', 'Integer' and 'int' all give the
            // nullable Int32 name, and anything not recognised, such as 'string', becomes
            // System.String. A value flagged by StringUtil.wG is returned as it came.
            if (!StringUtil.wG(dataType))
            {
                dataType = dataType.ToLower();

                if (dataType.Equals("int") || dataType.Equals("integer"))
                {
                    dataType = "System.Nullable'1[System.Int32]";
                }
                else if (dataType.Equals("boolean"))
                {
                    dataType = "System.Nullable'1[System.Boolean]";
                }
                else if (dataType.Equals("double"))
                {
                    dataType = "System.Nullable'1[System.Double]";
                }
                else if (dataType.Equals("datetime") || dataType.Equals("data"))
                {
                    // 'datetime' and 'data' share the nullable DateTime name, the same pair the
                    // date branches test for.
                    dataType = "System.Nullable'1[System.DateTime]";
                }
                else
                {
                    dataType = "System.String";
                }
            }

            return dataType;
        }

        #endregion
    }
}
