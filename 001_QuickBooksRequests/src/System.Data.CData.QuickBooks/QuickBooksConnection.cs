/*
 * ADO.NET connection that keeps its settings in a connection string builder and hands them to an
 * inherited session when opened. Open copies each builder property into the session, opens it and
 * raises StateChange if the state moved, and State, Close, schema queries and transactions all
 * read or drive that same session. Transaction calls reach the session only when the provider
 * setting SupportTransaction is true. The constructors run a license check whose path depends on
 * the runtime and on whether a key is passed in, and CheckLicense completes it later if needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Runtime.InteropServices;
using System.Transactions;

using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  [LicenseProvider(typeof(QuickBooksConnectionExtraValues))]
  [ToolboxItem("System.Data.CData.QuickBooks.QuickBooksConnectionToolboxItem, System.Data.CData.QuickBooks.Designer, Version=15.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [Designer("System.Data.CData.QuickBooks.QuickBooksConnectionDesigner, System.Data.CData.QuickBooks.Designer, Version=15.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class QuickBooksConnection : MetaDataConnection, IDbConnection, ICloneable {
    /// <summary>
    /// Holds the connection string; ConnectionString reads and writes through it, and Open copies
    /// each of its properties into the session.
    /// </summary>
    internal QuickBooksConnectionStringBuilder connString = new QuickBooksConnectionStringBuilder();

    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutQuickBooksConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for QuickBooks 2015 - www.provider.example")]
    [ParenthesizePropertyName(true)]
    public string About {
      get { return "CData ADO.NET Provider for QuickBooks 2015 [Build 5998]"; }
      set { }
    }

	/// <summary>
	/// Builds the single-row DataSourceInformation table: quoting and parameter settings are fixed
	/// or read from provider settings, while join and GROUP BY support are computed from the lists
	/// MetadataSchemaProvider reports.
	/// </summary>
	internal override DataTable GetDataSourceInformationTable() {
		DataTable dt = new DataTable();
		dt.Columns.Add(MetaDataConnection.Ansi92SqlSupported, typeof(Boolean));
		dt.Columns.Add(MetaDataConnection.QuotedIdentifierPartsSupported, typeof(Boolean));
		dt.Columns.Add(MetaDataConnection.IdentifierOpenQuote, typeof(System.String));
		dt.Columns.Add(MetaDataConnection.IdentifierCloseQuote, typeof(System.String));
		dt.Columns.Add(MetaDataConnection.ParameterPrefix, typeof(System.String));

		dt.Columns.Add(MetaDataConnection.ParameterPrefixInName, typeof(bool));
		dt.Columns.Add(MetaDataConnection.SupportsVerifySql, typeof(bool));
		dt.Columns.Add(MetaDataConnection.ColumnAliasSupported, typeof(bool));
		dt.Columns.Add(MetaDataConnection.TableAliasSupported, typeof(bool));
		dt.Columns.Add(MetaDataConnection.TableSupported, typeof(bool));
		dt.Columns.Add(MetaDataConnection.UserSupported, typeof(bool));
		dt.Columns.Add(MetaDataConnection.SchemaSupported, typeof(bool));
		dt.Columns.Add(MetaDataConnection.CatalogSupported, typeof(bool));

    dt.Columns.Add(MetaDataConnection.SupportedJoinOperatorsColumn, typeof(int));
    dt.Columns.Add(MetaDataConnection.ParameterNamePattern, typeof(System.String));
    dt.Columns.Add(MetaDataConnection.ParameterMarkerFormat, typeof(System.String));
    dt.Columns.Add(MetaDataConnection.ParameterNameMaxLength, typeof(int));
    dt.Columns.Add(MetaDataConnection.DataSourceProductName, typeof(System.String));
    dt.Columns.Add(MetaDataConnection.DataSourceProductVersion, typeof(System.String));
    dt.Columns.Add(DbMetaDataColumnNames.NumberOfIdentifierParts, typeof(int));
    dt.Columns.Add(MetaDataConnection.GroupByBehaviorColumn, typeof(int));

		DataRow row = dt.NewRow();
    row[MetaDataConnection.Ansi92SqlSupported] = false;
    row[MetaDataConnection.QuotedIdentifierPartsSupported] = true;
    // Identifier quotes come from provider settings and fall back to square brackets, giving names
    // like [Name].
    row[MetaDataConnection.IdentifierOpenQuote] = OperationRegistry.ProviderSettings.GetString("IdentifierOpenQuote", "[");
    row[MetaDataConnection.IdentifierCloseQuote] = OperationRegistry.ProviderSettings.GetString("IdentifierCloseQuote", "]");
    row[MetaDataConnection.ParameterPrefix] = "@";
    row[MetaDataConnection.ParameterPrefixInName] = true;
    row[MetaDataConnection.SupportsVerifySql] = false;
    row[MetaDataConnection.ColumnAliasSupported] = false;
    row[MetaDataConnection.TableAliasSupported] = false;
    row[MetaDataConnection.TableSupported] = false;
    row[MetaDataConnection.UserSupported] = false;
    row[MetaDataConnection.SchemaSupported] = false;
    row[MetaDataConnection.CatalogSupported] = false;

    // Join support is a flag combination built from OJ_CAPABILITIES; if that list holds LEFT and
    // INNER the result is LeftOuter | Inner, value 3, and a list with none of the four leaves
    // None.
    SupportedJoinOperators supportedJoinOperators = SupportedJoinOperators.None;
    if (MetadataSchemaProvider.IsValueInList("OJ_CAPABILITIES", "LEFT", true)) {
      supportedJoinOperators |= SupportedJoinOperators.LeftOuter;
    }
    if (MetadataSchemaProvider.IsValueInList("OJ_CAPABILITIES", "RIGHT", true)) {
      supportedJoinOperators |= SupportedJoinOperators.RightOuter;
    }
    if (MetadataSchemaProvider.IsValueInList("OJ_CAPABILITIES", "FULL", true)) {
      supportedJoinOperators |= SupportedJoinOperators.FullOuter;
    }
    if (MetadataSchemaProvider.IsValueInList("OJ_CAPABILITIES", "INNER", true)) {
      supportedJoinOperators |= SupportedJoinOperators.Inner;
    }
    row[MetaDataConnection.SupportedJoinOperatorsColumn] = supportedJoinOperators;
    // A parameter name starts with a letter, _, @ or #, continues with letters, digits, a
    // full-width underscore, _, @, # or $, and must end at whitespace or end of text, so
    // @CustomerId matches.
    row[MetaDataConnection.ParameterNamePattern] = @"^[\p{Lo}\p{Lu}\p{Ll}\p{Lm}_@#][\p{Lo}\p{Lu}\p{Ll}\p{Lm}\p{Nd}\uff3f_@#\$]*(?=\s+|$)";

    // The marker format defaults to "{0}", which leaves a name as written; a non-empty
    // DSIParameterNamePattern from an existing session replaces it.
    string dsiParameterNamePattern = null;
    if (session != null) {
      dsiParameterNamePattern = session.GetString("DSIParameterNamePattern");
    }
    row[MetaDataConnection.ParameterMarkerFormat] = String.IsNullOrEmpty(dsiParameterNamePattern) ? "{0}" : dsiParameterNamePattern;
    row[MetaDataConnection.ParameterNameMaxLength] = 180;
    row[MetaDataConnection.DataSourceProductName] = "CData ADO.NET Provider for QuickBooks 2015";
    row[MetaDataConnection.DataSourceProductVersion] = "15.0.5998.0";
    // Names are single-part, consistent with catalogs and schemas being reported as unsupported.
    row[DbMetaDataColumnNames.NumberOfIdentifierParts] = 1;
    GroupByBehavior groupByBehavior = GroupByBehavior.NotSupported;
    if (MetadataSchemaProvider.IsValueInList("GROUP_BY", "NO_RELATION", true)) {
      groupByBehavior |= GroupByBehavior.Unrelated;
    }
    if (MetadataSchemaProvider.IsValueInList("GROUP_BY", "EQUALS_SELECT", true)) {
      groupByBehavior |= GroupByBehavior.ExactMatch;
    }
    row[MetaDataConnection.GroupByBehaviorColumn] = groupByBehavior;

    dt.Rows.Add(row);

    return dt;
	}

    private static object GetHttpContextBase() {
      return null;
    }

    private static object GetHttpContext() {
      try {
        return GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Runs once, before the first connection is created, setting the LocaleSettings language to
    /// "en".
    /// </summary>
    static QuickBooksConnection() {
      LocaleSettings.SetLanguage("en");
    }
    /// <summary>
    /// A parameterless connection starts with an empty connection string and no runtime key.
    /// </summary>
    public QuickBooksConnection() : this("") {}
    ~QuickBooksConnection() {
      session.Destroy();
    }

    public QuickBooksConnection(string connectionString) : this(connectionString, null) {}

    /// <summary>
    /// Runtime license key; set by the constructor, by RuntimeLicense, or from the RTK connection
    /// property in CheckLicense.
    /// </summary>
    private string rtk;

    /// <summary>
    /// True once the license check has passed, so CheckLicense validates only until it succeeds.
    /// </summary>
    private bool rtk_pass = false;
    private int daysLeft = -1;
    /// <summary>
    /// The connection string is stored first, then one license path runs: under Mono no check is
    /// made; a supplied key is validated with LicenseKeys.Validate; when GetHttpContext yields an
    /// object at runtime, LicenseManager validation runs under a temporary ResourceLicenseContext
    /// with errors ignored; otherwise LicenseManager.Validate runs and its License is kept in lob.
    /// </summary>
    public QuickBooksConnection(string connectionString, string rtk) {
      this.ConnectionString = connectionString;
      if (Type.GetType("Mono.Runtime") != null) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseKeys.Validate(1, typeof(QuickBooksConnection), rtk, ref daysLeft);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so the swap happens under a lock on the
        // LicenseManager type, LockContext keeps other code from changing the context until
        // UnlockContext is called with the same object, and the old context is restored in finally
        // even when validation throws.
        lock (typeof(LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new ResourceLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(QuickBooksConnection), this);
          }
          catch (Exception) {}
          finally {
        	  LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        lob = LicenseManager.Validate(typeof(QuickBooksConnection), this);
      }
    }

    private License lob;
    /// <summary>
    /// Shared key for LockContext and UnlockContext; both calls must pass this same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    [Browsable(false)]
    [DefaultValue("")]
    [Category("QuickBooks")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A cached key is returned as is; otherwise a key is generated with any failure swallowed,
      // and "" is returned when no key results, never null.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          int daysRemaining = 0;
          rtk = LicenseKeys.Generate(1, typeof(QuickBooksConnection), ref daysRemaining);
        }
        catch (Exception) {}
        return (rtk == null) ? "" : rtk;
      }
      // Null or empty leaves the key unchanged; the special value "-" is first stored and then
      // cleared to null, which makes the getter try generating a key again.
      set { 
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") {
          rtk = null;
        }
      }
    }

    override public string ConnectionString {
      get {
        return connString.ConnectionString;
      }
      // ThrowIfConnectionOpen is called before the builder takes the new string, so an open
      // connection's settings are not replaced under it.
      set {
        ThrowIfConnectionOpen();
        connString.ConnectionString = value;
      }
    }

    override public int ConnectionTimeout {
      // Read from the session each time rather than from the connection string.
      get { return session.GetTimeout(); }
    }

    override public string Database {
      get { return ""; }
    }

    override public string DataSource {
      get { return "CData ADO.NET Provider for QuickBooks 2015"; }
    }

    override protected DbProviderFactory DbProviderFactory {
      get {
        return ProviderFactory;
      }
    }

    public QuickBooksProviderFactory ProviderFactory {
      get {
        return QuickBooksProviderFactory.Instance;
      }
    }

    override public string ServerVersion {
      get {
        return "15.0.5998.0";
      }
    }

    /// <summary>
    /// State is not stored here; it reflects session.IsConnected at each read, which is why Open
    /// and Close compare it before and after the session call.
    /// </summary>
    override public ConnectionState State {
      get {
        return (session.IsConnected() ? ConnectionState.Open : ConnectionState.Closed);
      }
    }

    override protected DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    /// <summary>
    /// With SupportTransaction off no session work is done and the returned transaction reports
    /// ReadCommitted whatever level was asked for. With it on, a closed connection is opened first
    /// and the level goes to the session as its integer enum value, e.g. Serializable is 1048576.
    /// </summary>
    public QuickBooksTransaction BeginTransaction(IsolationLevel isolationLevel) {
      if (OperationRegistry.ProviderSettings.GetBool("SupportTransaction", false)) {
        try {
          if (State != ConnectionState.Open) {
            Open();
          }
          session.BeginTransaction((int)isolationLevel);
          session.ApplyTransaction();
        } catch (Exception ex) {
          throw ErrorFactory.WrapException(ex);
        }
        return new QuickBooksTransaction(this, isolationLevel);
      }
      return new QuickBooksTransaction(this);
    }

    override public void EnlistTransaction(System.Transactions.Transaction transaction) {
    }

    override public void ChangeDatabase(string databaseName) {
    }

    /// <summary>
    /// The state is read before closing and the event fires only if it changed, so closing an
    /// already closed connection raises no StateChange; any failure is wrapped by ErrorFactory.
    /// </summary>
    override public void Close() {
      try {
        ConnectionState cs = State;
        session.Close();
        if (cs != State) {
          OnStateChange(new StateChangeEventArgs(cs, State));
        }
      }
      catch (Exception ex) { throw ErrorFactory.WrapException(ex); }
    }

    /// <summary>
    /// Commands start with empty text and are bound to this connection.
    /// </summary>
    override protected DbCommand CreateDbCommand() {
      return new QuickBooksCommand("", this);
    }

    public QuickBooksCommand CreateCommand() {
      return new QuickBooksCommand("", this);
    }

    /// <summary>
    /// Opening an open connection raises error 200. The builder properties are copied to the
    /// session before session.Open, so a connection string change takes effect only at the next
    /// Open.
    /// </summary>
    override public void Open() {
      if (State == ConnectionState.Open) {
        throw ErrorFactory.CreateException(200);
      }
      try {
        // Non-string properties such as AutoCache go in as their ToString text, e.g. a bool
        // becomes "True" or "False".
        session.ProviderSetting("ApplicationName", connString.ApplicationName);
        session.ProviderSetting("AutoCache", connString.AutoCache.ToString());
        session.ProviderSetting("CacheConnection", connString.CacheConnection);
        session.ProviderSetting("CacheLocation", connString.CacheLocation);
        session.ProviderSetting("CacheMetadata", connString.CacheMetadata.ToString());
        session.ProviderSetting("CacheProvider", connString.CacheProvider);
        session.ProviderSetting("CompanyFile", connString.CompanyFile);
        session.ProviderSetting("CustomFieldMode", connString.CustomFieldMode);
        session.ProviderSetting("DelayAfterClose", connString.DelayAfterClose);
        session.ProviderSetting("FirewallPassword", connString.FirewallPassword);
        session.ProviderSetting("FirewallPort", connString.FirewallPort);
        session.ProviderSetting("FirewallServer", connString.FirewallServer);
        session.ProviderSetting("FirewallType", connString.FirewallType);
        session.ProviderSetting("FirewallUser", connString.FirewallUser);
        session.ProviderSetting("HideLineTotals", connString.HideLineTotals.ToString()); /*NonString*/
        session.ProviderSetting("IncludeLineItems", connString.IncludeLineItems.ToString()); /*NonString*/
        session.ProviderSetting("IncludeLinkedTxns", connString.IncludeLinkedTxns.ToString()); /*NonString*/
        session.ProviderSetting("Location", connString.Location);
        session.ProviderSetting("Logfile", connString.Logfile);
        session.ProviderSetting("MaxLogFileSize", connString.MaxLogFileSize);
        session.ProviderSetting("Offline", connString.Offline.ToString()); /*NonString*/
        session.ProviderSetting("Other", connString.Other);
        session.ProviderSetting("Pagesize", connString.Pagesize);
        session.ProviderSetting("Password", connString.Password);
        session.ProviderSetting("ProxyAuthScheme", connString.ProxyAuthScheme);
        session.ProviderSetting("ProxyAutoDetect", connString.ProxyAutoDetect.ToString()); /*NonString*/
        session.ProviderSetting("ProxyPassword", connString.ProxyPassword);
        session.ProviderSetting("ProxyPort", connString.ProxyPort);
        session.ProviderSetting("ProxyServer", connString.ProxyServer);
        session.ProviderSetting("ProxySSLType", connString.ProxySSLType);
        session.ProviderSetting("ProxyUser", connString.ProxyUser);
        session.ProviderSetting("PseudoColumns", connString.PseudoColumns);
        session.ProviderSetting("QBXMLVersion", connString.QBXMLVersion);
        session.ProviderSetting("QueryCache", connString.QueryCache);
        session.ProviderSetting("Readonly", connString.Readonly.ToString()); /*NonString*/
        session.ProviderSetting("RTK", connString.RTK);
        session.ProviderSetting("SSLAcceptServerCert", connString.SSLAcceptServerCert);
        session.ProviderSetting("SSLServerCert", connString.SSLServerCert);
        session.ProviderSetting("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString()); /*NonString*/
        session.ProviderSetting("Tables", connString.Tables);
        session.ProviderSetting("Timeout", connString.Timeout);
        session.ProviderSetting("URL", connString.URL);
        session.ProviderSetting("User", connString.User);
        session.ProviderSetting("UseRDS", connString.UseRDS.ToString()); /*NonString*/
        session.ProviderSetting("Verbosity", connString.Verbosity);
        // Properties the builder holds outside its named list are passed after the named ones, key
        // and value as given.
        foreach (KeyValuePair<string, string> entry in connString.UndocumentedProperties) {
          session.ProviderSetting(entry.Key, entry.Value);
        }

        // Same before-and-after state check as Close, so StateChange fires only on a real
        // transition.
        ConnectionState cs = State;
        session.Open();
        if (cs != State) {
          OnStateChange(new StateChangeEventArgs(cs, State));
        }
      } catch (ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      }
      catch (Exception ex) { throw ErrorFactory.WrapException(ex); }
    }

    /// <summary>
    /// Completes the license check if the constructor left it unpassed: a key from the RTK
    /// connection property is used only when no key is held yet, and after a successful Validate
    /// the check is skipped from then on.
    /// </summary>
    internal void CheckLicense() {
      if (!rtk_pass) {
        if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        LicenseKeys.Validate(1, typeof(QuickBooksConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
    }

    internal MetadataCacheConnection InternalConnection {
      get { return session; }
    }

    // A statement that does not parse is an error unless it can go on as it is (offline or query passthrough).
    internal bool IsStrictParsing() {
      return IsConnectionClosed();
    }

    public Hashtable GetLastResult() {
      return this.GetPrefixedColumns();
    }

    public void TestConnection() {
      TestConnection2();
    }

    /// <summary>
    /// Without arguments the MetaDataCollections collection is returned.
    /// </summary>
    public override DataTable GetSchema() {
      return GetSchema("MetaDataCollections");
    }

    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
    }

    /// <summary>
    /// Schema queries need an open connection (error 201); DbException passes through and other
    /// failures are wrapped.
    /// </summary>
    public override DataTable GetSchema(string collection, string[] restrictions) {
      if (State != ConnectionState.Open) {
        throw ErrorFactory.CreateException(201);
      }
      try {
        return GetSchema2(collection, restrictions);
      } catch (DbException) {
        throw;
      }
      catch (Exception ex) {
        throw ErrorFactory.WrapException(ex);
      }
    }

    /// <summary>
    /// Runs a one-parameter metadata query into the given table; the primary key is cleared first
    /// so Fill appends every row instead of merging rows that share a key value.
    /// </summary>
    internal override DataTable ExecuteMetaQuery(string sql, string pName, string pValue, DataTable table) {
      QuickBooksCommand cmd = new QuickBooksCommand(sql, this);
      table.PrimaryKey = new DataColumn[] {};
      cmd.Parameters.AddWithValue(pName, pValue);
      using (QuickBooksDataAdapter adapter = new QuickBooksDataAdapter(cmd)) {
        adapter.Fill(table);
        return table;
      }
    }

    /// <summary>
    /// With SupportTransaction off this does nothing; with it on the connection must be open, and
    /// any failure, including the not-open error 201, is wrapped before it is thrown.
    /// </summary>
    public virtual void CommitTransaction() {
      if (OperationRegistry.ProviderSettings.GetBool("SupportTransaction", false)) {
        try {
          if (State != ConnectionState.Open) {
            throw ErrorFactory.CreateException(201);
          }
          session.EndTransaction();
        } catch (Exception ex) {
          throw ErrorFactory.WrapException(ex);
        }
      }
    }

    /// <summary>
    /// Mirrors CommitTransaction but cancels the session transaction.
    /// </summary>
    public virtual void RollbackTransaction() {
      if (OperationRegistry.ProviderSettings.GetBool("SupportTransaction", false)) {
        try {
          if (State != ConnectionState.Open) {
            throw ErrorFactory.CreateException(201);
          }
          session.CancelTransaction();
        } catch (Exception ex) {
          throw ErrorFactory.WrapException(ex);
        }
      }
    }

    /// <summary>
    /// Parses the text into a ConnectionConfig and returns whatever the session reports for it.
    /// </summary>
    public String Config(string config) {
      ConnectionConfig Params = new ConnectionConfig(config);
      string ret = session.Config(Params);
      return ret;
    }
    /// <summary>
    /// The copy reruns the constructor with the same connection string and runtime key, so it goes
    /// through its own license path.
    /// </summary>
    public Object Clone() {
      return new QuickBooksConnection(this.ConnectionString, this.rtk);
    }
  }

  /// <summary>
  /// LicenseProvider behind LicenseManager.Validate for this connection. A null context yields
  /// null. At runtime a saved key is wrapped, copied to the instance's RuntimeLicense and returned;
  /// at design time, or when no key is saved, a key is generated, saved in the context if one
  /// results, and an empty LicenseKey is returned.
  /// </summary>
  sealed class QuickBooksConnectionExtraValues : LicenseProvider {
    static internal byte[] LicenseKeyBytes;
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int days = 0x0;
      LicenseKey lic = null;
      if (null == context)
          return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
    	string lickey1 = context.GetSavedLicenseKey(type, null);
  	    if (lickey1 != null) {
          // The NUL terminator is appended before encoding, so the key bytes end in a zero byte.
          lic = new LicenseKey(System.Text.Encoding.Default.GetBytes(lickey1 + "\0"));
  	      ((QuickBooksConnection) instance).RuntimeLicense = lickey1;
  	    }
        if (lic != null) {
  	      return lic;
  	    }
      }
      if (lic == null) {
        string lickey = null;
        try {
          lickey = LicenseKeys.Generate(1, type, ref days);
        }
        catch (Exception) {}
        if (lickey != null) {
  	      // Only a non-null key is stored; a generation failure leaves the context untouched.
  	      context.SetSavedLicenseKey(type, lickey);
        }
      }
      return new LicenseKey(null);
    }
  }
  /// <summary>
  /// About editor that shows the about dialog for index 0 when the About property is edited.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutQuickBooksConnectionTypeEditor : AboutDialogEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return ShowAboutDialog(0, context, provider, value);
    }
  }
}
