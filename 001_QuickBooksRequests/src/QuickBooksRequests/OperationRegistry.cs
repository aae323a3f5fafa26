/*
 * Static registry that sets up provider-wide state once, when the class is first used. The static
 * constructor fills ConnectionSettings with "Name=Value" strings and passes a new
 * CreateOperationFactory to ProviderRegistry.u. It then registers COUNT as a global
 * ParameterDefinition and pairs upper-case operation keys with the command types in
 * OperationTypes. ProviderSettings exposes the same ConnectionSettings instance, so code using
 * either name sees the same entries.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace QuickBooksRequests{
using Type = System.Type;
using TypeMap = KeyedCollection<string, System.Type>;

/// <summary>Registers the operations, functions and provider settings of the data source.</summary>
internal class OperationRegistry{

    public static bool IsEnabled = false;

    public static bool IsDebug = false;

    /// <summary>
    /// COUNT appears here and is also registered in the static constructor as a global function, so
    /// the two lists must be edited together.
    /// </summary>
    public static string[] AggregateFunctions = {"COUNT"};

    public static string[] SchemaFileNames = {"CreateSimpleReportSchema.MIROREL"};

    /// <summary>
    /// Static field initializers run before the static constructor body, so this map and
    /// ConnectionSettings already exist when the constructor adds to them.
    /// </summary>
    public static TypeMap OperationTypes = new TypeMap();
    public static TypeMap OverrideOperationTypes = null;

    public static NamedValueStore ConnectionSettings = new NamedValueStore();

    /// <summary>
    /// Returns the ConnectionSettings object itself rather than a copy, so additions through this
    /// property change ConnectionSettings too.
    /// </summary>
    public static NamedValueStore ProviderSettings { get { return ConnectionSettings; } }

        //---------------------------------------
        //Begin static constructor

        static OperationRegistry(){

            // Each setting is one string with the name and value joined by '=', for example name
            // UseOAuth with value Online.
            ConnectionSettings.Add("UseOAuth=Online");
            ConnectionSettings.Add("HasEmbeddedOAuthToken=False");
            ConnectionSettings.Add("AllowMultipleSchemas=true");
            ConnectionSettings.Add("ReplicationTimeCheckColumn=TimeModified");
            ConnectionSettings.Add("ReplicationSupportDeleted=true");
            ConnectionSettings.Add("CanProcessQuery=false");
            ProviderRegistry.u(new CreateOperationFactory());

            // COUNT returns int and takes exactly one argument (minimum 1, maximum 1). The final
            // true makes it scalar, so ParameterDefinition.Render reads its value from the record
            // under the name DataHelper.BuildSafeName builds from the call.
            FunctionRegistry.RegisterGlobal(new ParameterDefinition("COUNT","int",1,1,true));

                                //Data register function
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPADD",typeof(QbSearchCommand));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPCLOSECONNECTION",typeof(QbCloseConnectionCommand));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPCREATEREPORTSCHEMA",typeof(ReportSchemaGenerator));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPDELETE",typeof(DeleteOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPEXECUTEREPORT",typeof(PushProcedureOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPEXECUTESTOREDPROCEDURE",typeof(StoredProcedureOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPGETDELETED",typeof(DeletedEntitySearch));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPLISTMERGE",typeof(ListMergeOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPSEARCH",typeof(SearchOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPTESTCONNECTION",typeof(ConnectionTestOperation));
                                
                                OperationTypes.e("MELMETRO.QUICKBOOKSADOOPS.DESKTOPUPDATE",typeof(UpdateOperation));

                                // operations under the names of their error sources (adoGetTables, adoGetTableColumns, mirorelProfile)
                                OperationTypes.e("MELMETRO.ADOOPS.GETTABLES",typeof(TablesCommand));
                                OperationTypes.e("MELMETRO.ADOOPS.GETTABLECOLUMNS",typeof(TableColumnsCommand));
                                OperationTypes.e("MELMETRO.MIRORELOPS.PROFILE",typeof(ProfileOperation));

    }//End static constructor

}//End class

}//End Namespace
