using System.ComponentModel;
using System.Drawing.Design;
using System.Data.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;
using QuickBooksRequests;
using System.ComponentModel.Design.Serialization;

namespace System.Data.CData.QuickBooks{
	/// <summary>
	/// A strongly-typed ConnectionStringBuilder for QuickBooksConnection.
	/// </summary>
	[TypeConverter(typeof(QuickBooksConnectionStringBuilderPropertySorter))]
	[DefaultProperty("URL")]
	public class QuickBooksConnectionStringBuilder : DbConnectionStringBuilder {

		//Define member variables for all supported connection properties. Use backing fields to store the property value. Inside the property use SetValue to update the base (this)
		private string _ApplicationName;
		/// <summary>
		/// Each field is paired with a display-name key in Keys, a reset in Clear and Remove, and a
		/// branch in TryGetValue and TrySetValue. A new property needs all of them.
		/// </summary>
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private string _CompanyFile;
		private string _CustomFieldMode;
		private string _DelayAfterClose;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private bool _HideLineTotals;
		private bool _IncludeLineItems;
		private bool _IncludeLinkedTxns;
		private string _Location;
		private string _Logfile;
		private string _MaxLogFileSize;
		private bool _Offline;
		private string _Other;
		private string _Pagesize;
		private string _Password;
		private string _ProxyAuthScheme;
		private bool _ProxyAutoDetect;
		private string _ProxyPassword;
		private string _ProxyPort;
		private string _ProxyServer;
		private string _ProxySSLType;
		private string _ProxyUser;
		private string _PseudoColumns;
		private string _QBXMLVersion;
		private string _QueryCache;
		private bool _Readonly;
		private string _RTK;
		private string _SSLAcceptServerCert;
		private string _SSLServerCert;
		private bool _SupportEnhancedSQL;
		private string _Tables;
		private string _Timeout;
		private string _URL;
		private string _User;
		private bool _UseRDS;
		private string _Verbosity;
		/// <summary>
		/// Holds keys that TrySetValue accepted but did not write to the base store. It is null
		/// until first use and again after Clear.
		/// </summary>
		private Dictionary<string,string> _undocumentedProperties;

		/// <summary>
		/// Filled on first use from the defaults plus the provider setting, then kept for the life
		/// of the instance.
		/// </summary>
		private List<string> _providerUndocumentedPropertyList;
		/// <summary>
		/// Initializes a new instance of the <see cref="QuickBooksConnectionStringBuilder" /> class.
		/// </summary>
		public QuickBooksConnectionStringBuilder() : this("") {}
		
		/// <summary>
		/// Only the constructor turns this off. When it is off, TrySetValue accepts any keyword
		/// instead of rejecting unknown ones.
		/// </summary>
		private bool validateConnectionProperties = true;
		/// <summary>
		/// Stays null until Keys is first read.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Ordinal and case-insensitive, so keyword matching does not depend on the current
		/// culture.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickBooksConnectionStringBuilder" /> class, with the specified connection string.
		/// </summary>
		/// <param name="connString">The initial <see cref="System.Data.CData.QuickBooksConnectionStringBuilder.ConnectionString"/> for the new instance.</param>
		public QuickBooksConnectionStringBuilder(string connString) {
			// Clear runs first so that every backing field holds its default before parsing.
			// GetDefaultConnectionString reads Offline from that state when the input is empty.
			this.Clear();
			// The flag must be cleared before ConnectionString is assigned, because TrySetValue
			// reads it for every pair parsed there. With the flag false, an unrecognized keyword
			// is kept in UndocumentedProperties instead of throwing, so dynamic properties survive
			// construction.
			if (OperationRegistry.ProviderSettings.IsEnabled("HasDynamicProperty"))
			{
				//avoid removing dynamic property provider connect property.
				validateConnectionProperties = false;
			}
			this.ConnectionString = connString;
		}

		/// <summary>
		/// Gets or sets the information required to open a connection to the data store. 
		/// </summary>
		/// <value>The connection string for the data store.</value>
		/// <remarks>
		/// This member overrides <see cref="System.Data.Common.DbConnectionStringBuilder.ConnectionString"/> and includes additional properties  for type-safety and debugging purposes.
		/// </remarks>
		public string ConnectionString {
			// This property hides the base ConnectionString rather than overriding it. The
			// re-quoting in the setter runs only when the builder is used through this type. Code
			// holding a DbConnectionStringBuilder reference reaches the base property directly.
			get {
				return base.ConnectionString;
			}set {
        // Null or empty input does not leave the builder empty. It becomes the default string,
        // which after the constructor's Clear is "Offline=False", so the Offline key is always
        // stored afterwards.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = GetDefaultConnectionString();
          return;
        }
        // Each pair is re-emitted with its value in single quotes and embedded quotes doubled. A
        // value O'Neil under User becomes User='O''Neil'; and a pair whose value is null becomes
        // User='';. Because every value is quoted, the base parser always sees a value and assigns
        // the pair instead of removing it. The keyword is passed on as written, such as
        // "ApplicationName" or "application name", which is why TrySetValue strips whitespace
        // before matching.
        ConnectionStringParser p = new ConnectionStringParser(value);
        NameValuePair t;
        string keyWord;
        string connStr = "";
        while ((t = p.ParseNextPair())!=null)
        {
          keyWord = t.name;
          connStr += keyWord + "=" + (t.value == null? "''" : "'" + t.value.Replace("'", "''") +"'") + ";";
        }
        // The base setter calls the overridden Clear, so all typed fields and the undocumented
        // properties reset before any pair is applied. Each pair then goes through the overridden
        // indexer in input order, so a keyword that appears twice ends with its last value. An
        // unsupported keyword makes the indexer throw ArgumentException, and that exception leaves
        // this setter.
        base.ConnectionString =connStr;
			}
		}

    /// <summary>
    /// Returns default connection string
    /// </summary>
    public string GetDefaultConnectionString() {
      // Reads the current Offline value, so the result depends on state. With the fields at their
      // Clear defaults it yields "Offline=False", because a bool formats as True or False.
      return string.Format("Offline={0}", this.Offline);
		}
		/// <summary>
		/// Gets or sets the value of the ApplicationName property, which corresponds to the "Application Name" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ApplicationName" /> property.</value>
		[DefaultValue("")]
		[Category("Authentication")]
		[DisplayName("Application Name")]
		[Description("The name of the developer's application.")]
		[RefreshProperties(RefreshProperties.All)]
		public string ApplicationName {
  		get { return _ApplicationName; }
  		set {
  			// The field and the base entry are updated together. The field feeds the typed getter
  			// and TryGetValue, and the base entry feeds ConnectionString; updating only one leaves
  			// them out of step. A null assigned directly stays null in the field, while the base
  			// stores an empty string.
  			_ApplicationName = value;
  			SetValue("Application Name", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the AutoCache property, which corresponds to the "Auto Cache" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="AutoCache" /> property.</value>
		[Category("Caching")]
		[DisplayName("Auto Cache")]
		[Description("The AutoCache property controls automatic caching of data.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoCache {
  		get { return _AutoCache; }
  		set {
  			// Stored in the base as "True" or "False", which TrySetValue can read back with
  			// Convert.ToBoolean when the string is parsed again.
  			_AutoCache = value;
  			SetValue("Auto Cache", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CacheConnection property, which corresponds to the "Cache Connection" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CacheConnection" /> property.</value>
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[Description("The connection string for the cache database.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheConnection {
  		get { return _CacheConnection; }
  		set {
  			_CacheConnection = value;
  			SetValue("Cache Connection", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CacheLocation property, which corresponds to the "Cache Location" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CacheLocation" /> property.</value>
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[Description("Specifies the path to the cache when caching to a file.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheLocation {
  		get { return _CacheLocation; }
  		set {
  			_CacheLocation = value;
  			SetValue("Cache Location", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CacheMetadata property, which corresponds to the "Cache Metadata" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CacheMetadata" /> property.</value>
		[Category("Caching")]
		[DisplayName("Cache Metadata")]
		[Description("Whether or not to cache the table metadata. The cache will be stored in memory unless CacheConnection or CacheLocation are set.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool CacheMetadata {
  		get { return _CacheMetadata; }
  		set {
  			_CacheMetadata = value;
  			SetValue("Cache Metadata", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CacheProvider property, which corresponds to the "Cache Provider" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CacheProvider" /> property.</value>
		[Category("Caching")]
		[DisplayName("Cache Provider")]
		[Description("The name of the provider to be used to cache data.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string CacheProvider {
  		get { return _CacheProvider; }
  		set {
  			_CacheProvider = value;
  			SetValue("Cache Provider", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CompanyFile property, which corresponds to the "Company File" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CompanyFile" /> property.</value>
		[Category("Authentication")]
		[DisplayName("Company File")]
		[Description("The name of the CompanyFile to open.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector),typeof(UITypeEditor))]
		public string CompanyFile {
  		get { return _CompanyFile; }
  		set {
  			_CompanyFile = value;
  			SetValue("Company File", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the CustomFieldMode property, which corresponds to the "Custom Field Mode" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="CustomFieldMode" /> property.</value>
		[Category("")]
		[DisplayName("Custom Field Mode")]
		[Description("How custom fields should display.")]
		[DefaultValue("XML")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(QuickBooksConnectionStringBuilderConverter))]
		[CandidateValue("XML,JSON")]
		public string CustomFieldMode {
  		get { return _CustomFieldMode; }
  		set {
  			_CustomFieldMode = value;
  			SetValue("Custom Field Mode", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the DelayAfterClose property, which corresponds to the "Delay After Close" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="DelayAfterClose" /> property.</value>
		[Category("")]
		[DisplayName("Delay After Close")]
		[Description("A delay in milliseconds to be applied each time a connection to QuickBooks is closed.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string DelayAfterClose {
  		get { return _DelayAfterClose; }
  		set {
  			_DelayAfterClose = value;
  			SetValue("Delay After Close", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the FirewallPassword property, which corresponds to the "Firewall Password" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="FirewallPassword" /> property.</value>
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[Description("A password, if authentication is required to connect through a firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string FirewallPassword {
  		get { return _FirewallPassword; }
  		set {
  			_FirewallPassword = value;
  			SetValue("Firewall Password", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the FirewallPort property, which corresponds to the "Firewall Port" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="FirewallPort" /> property.</value>
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[Description("The TCP port for the firewall FirewallServer -- see the description of the FirewallServer option for details.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallPort {
  		get { return _FirewallPort; }
  		set {
  			_FirewallPort = value;
  			SetValue("Firewall Port", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the FirewallServer property, which corresponds to the "Firewall Server" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="FirewallServer" /> property.</value>
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[Description("Specify a firewall name or IP address to authenticate requested connections, if necessary.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallServer {
  		get { return _FirewallServer; }
  		set {
  			_FirewallServer = value;
  			SetValue("Firewall Server", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the FirewallType property, which corresponds to the "Firewall Type" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="FirewallType" /> property.</value>
		[Category("Firewall")]
		[DisplayName("Firewall Type")]
		[Description("The type of firewall to connect through.")]
		[DefaultValue("NONE")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(QuickBooksConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		public string FirewallType {
  		get { return _FirewallType; }
  		set {
  			_FirewallType = value;
  			SetValue("Firewall Type", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the FirewallUser property, which corresponds to the "Firewall User" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="FirewallUser" /> property.</value>
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[Description("The user name to authenticate with the firewall.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string FirewallUser {
  		get { return _FirewallUser; }
  		set {
  			_FirewallUser = value;
  			SetValue("Firewall User", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the HideLineTotals property, which corresponds to the "Hide Line Totals" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="HideLineTotals" /> property.</value>
		[Category("")]
		[DisplayName("Hide Line Totals")]
		[Description("Whether or not to hide line totals on line item tables. This only applies to QuickBooks Online.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool HideLineTotals {
  		get { return _HideLineTotals; }
  		set {
  			_HideLineTotals = value;
  			SetValue("Hide Line Totals", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the IncludeLineItems property, which corresponds to the "Include Line Items" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="IncludeLineItems" /> property.</value>
		[Category("")]
		[DisplayName("Include Line Items")]
		[Description("Whether or not to request Line Item responses from QuickBooks when retrieving a base transaction, such as Invoices.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeLineItems {
  		get { return _IncludeLineItems; }
  		set {
  			_IncludeLineItems = value;
  			SetValue("Include Line Items", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the IncludeLinkedTxns property, which corresponds to the "Include Linked Txns" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="IncludeLinkedTxns" /> property.</value>
		[Category("")]
		[DisplayName("Include Linked Txns")]
		[Description("Whether or not to request Linked Transactions from QuickBooks when retrieving a base transaction, such as Invoices.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool IncludeLinkedTxns {
  		get { return _IncludeLinkedTxns; }
  		set {
  			_IncludeLinkedTxns = value;
  			SetValue("Include Linked Txns", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Location property, which corresponds to the "Location" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Location" /> property.</value>
		[Category("Schema")]
		[DisplayName("Location")]
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FolderSelector),typeof(UITypeEditor))]
		public string Location {
  		get { return _Location; }
  		set {
  			_Location = value;
  			SetValue("Location", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Logfile property, which corresponds to the "Logfile" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Logfile" /> property.</value>
		[Category("Logging")]
		[DisplayName("Logfile")]
		[Description("A path to the log file.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(FileSelector),typeof(UITypeEditor))]
		public string Logfile {
  		get { return _Logfile; }
  		set {
  			_Logfile = value;
  			SetValue("Logfile", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the MaxLogFileSize property, which corresponds to the "Max Log File Size" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="MaxLogFileSize" /> property.</value>
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string MaxLogFileSize {
  		get { return _MaxLogFileSize; }
  		set {
  			_MaxLogFileSize = value;
  			SetValue("Max Log File Size", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Offline property, which corresponds to the "Offline" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Offline" /> property.</value>
		[Category("Caching")]
		[DisplayName("Offline")]
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Offline {
  		get { return _Offline; }
  		set {
  			_Offline = value;
  			SetValue("Offline", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Other property, which corresponds to the "Other" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Other" /> property.</value>
		[Category("")]
		[DisplayName("Other")]
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Other {
  		get { return _Other; }
  		set {
  			_Other = value;
  			SetValue("Other", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Pagesize property, which corresponds to the "Pagesize" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Pagesize" /> property.</value>
		[Category("")]
		[DisplayName("Pagesize")]
		[Description("The maximum number of results to return per page from QuickBooks.")]
		[DefaultValue("500")]
		[RefreshProperties(RefreshProperties.All)]
		public string Pagesize {
  		get { return _Pagesize; }
  		set {
  			// Kept as text with no numeric or range check, so any string is stored as given.
  			_Pagesize = value;
  			SetValue("Pagesize", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Password property, which corresponds to the "Password" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Password" /> property.</value>
		[Category("Authentication")]
		[DisplayName("Password")]
		[Description("A password for the Remote Connector connection.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[MyBrowsable]
		public string Password {
  		get { return _Password; }
  		set {
  			_Password = value;
  			SetValue("Password", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyAuthScheme property, which corresponds to the "Proxy Auth Scheme" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyAuthScheme" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy Auth Scheme")]
		[Description("The proxy server authorization scheme (default: BASIC).")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(QuickBooksConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		public string ProxyAuthScheme {
  		get { return _ProxyAuthScheme; }
  		set {
  			_ProxyAuthScheme = value;
  			SetValue("Proxy Auth Scheme", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyAutoDetect property, which corresponds to the "Proxy Auto Detect" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyAutoDetect" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[Description("This indicates whether to use the default system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[DefaultValue(true)]
		[RefreshProperties(RefreshProperties.All)]
		public bool ProxyAutoDetect {
  		get { return _ProxyAutoDetect; }
  		set {
  			_ProxyAutoDetect = value;
  			SetValue("Proxy Auto Detect", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyPassword property, which corresponds to the "Proxy Password" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyPassword" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		[Description("A password, if authenticating with a proxy server.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		public string ProxyPassword {
  		get { return _ProxyPassword; }
  		set {
  			_ProxyPassword = value;
  			SetValue("Proxy Password", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyPort property, which corresponds to the "Proxy Port" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyPort" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[Description("The TCP port for the proxy ProxyServer (default: 80).")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyPort {
  		get { return _ProxyPort; }
  		set {
  			_ProxyPort = value;
  			SetValue("Proxy Port", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyServer property, which corresponds to the "Proxy Server" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyServer" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		[Description("If a proxy server is given, then the HTTP request is sent to the proxy instead of the specified server.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyServer {
  		get { return _ProxyServer; }
  		set {
  			_ProxyServer = value;
  			SetValue("Proxy Server", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxySSLType property, which corresponds to the "Proxy SSL Type" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxySSLType" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy SSL Type")]
		[Description("The SSL type to use when connecting to the proxy server (default: AUTO).")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(QuickBooksConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		public string ProxySSLType {
  		get { return _ProxySSLType; }
  		set {
  			_ProxySSLType = value;
  			SetValue("Proxy SSL Type", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the ProxyUser property, which corresponds to the "Proxy User" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="ProxyUser" /> property.</value>
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		[Description("A user name, if authentication is to be used for the proxy.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string ProxyUser {
  		get { return _ProxyUser; }
  		set {
  			_ProxyUser = value;
  			SetValue("Proxy User", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the PseudoColumns property, which corresponds to the "Pseudo Columns" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="PseudoColumns" /> property.</value>
		[Category("")]
		[DisplayName("Pseudo Columns")]
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string PseudoColumns {
  		get { return _PseudoColumns; }
  		set {
  			_PseudoColumns = value;
  			SetValue("Pseudo Columns", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the QBXMLVersion property, which corresponds to the "QBXML Version" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="QBXMLVersion" /> property.</value>
		[Category("")]
		[DisplayName("QBXML Version")]
		[Description("The version of QBXML used in the outgoing message. This is only applicable to Desktop Edition.")]
		[DefaultValue("QBDEFAULT")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(QuickBooksConnectionStringBuilderConverter))]
		[CandidateValue("QBDEFAULT,1.0,1.1,2.0,3.0,4.0,4.1,5.0,6.0,7.0,8.0,9.0,10.0,11.0,12.0,13.0,CA2.0,CA3.0,UK2.0,UK3.0,OZ2.0,AU3.0")]
		public string QBXMLVersion {
  		get { return _QBXMLVersion; }
  		set {
  			_QBXMLVersion = value;
  			SetValue("QBXML Version", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the QueryCache property, which corresponds to the "Query Cache" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="QueryCache" /> property.</value>
		[Category("Caching")]
		[DisplayName("Query Cache")]
		[Description("The time duration, in seconds, for which the in-memory cached data is reused.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string QueryCache {
  		get { return _QueryCache; }
  		set {
  			_QueryCache = value;
  			SetValue("Query Cache", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Readonly property, which corresponds to the "Readonly" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Readonly" /> property.</value>
		[Category("")]
		[DisplayName("Readonly")]
		[Description("You can use this property to enforce read-only access to QuickBooks from the provider.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool Readonly {
  		get { return _Readonly; }
  		set {
  			_Readonly = value;
  			SetValue("Readonly", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the RTK property, which corresponds to the "RTK" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="RTK" /> property.</value>
		[Category("")]
		[DisplayName("RTK")]
		[Description("The runtime key used for licensing.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string RTK {
  		get { return _RTK; }
  		set {
  			_RTK = value;
  			SetValue("RTK", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the SSLAcceptServerCert property, which corresponds to the "SSL Accept Server Cert" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="SSLAcceptServerCert" /> property.</value>
		[Category("")]
		[DisplayName("SSL Accept Server Cert")]
		[Description("The SSL certificate being used by the Remote Connector.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string SSLAcceptServerCert {
  		get { return _SSLAcceptServerCert; }
  		set {
  			_SSLAcceptServerCert = value;
  			SetValue("SSL Accept Server Cert", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the SSLServerCert property, which corresponds to the "SSL Server Cert" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="SSLServerCert" /> property.</value>
		[Category("")]
		[DisplayName("SSL Server Cert")]
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor),typeof(UITypeEditor))]
		public string SSLServerCert {
  		get { return _SSLServerCert; }
  		set {
  			_SSLServerCert = value;
  			SetValue("SSL Server Cert", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the SupportEnhancedSQL property, which corresponds to the "Support Enhanced SQL" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="SupportEnhancedSQL" /> property.</value>
		[Category("Data")]
		[DisplayName("Support Enhanced SQL")]
		[Description("If the property is set to true, the provider will be able to handle SQL queries using a temporary database.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool SupportEnhancedSQL {
  		get { return _SupportEnhancedSQL; }
  		set {
  			_SupportEnhancedSQL = value;
  			SetValue("Support Enhanced SQL", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Tables property, which corresponds to the "Tables" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Tables" /> property.</value>
		[Category("Schema")]
		[DisplayName("Tables")]
		[Description("Comma-separated list of tables to be listed. For example: Tables=TableA,TableB,TableC.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		public string Tables {
  		get { return _Tables; }
  		set {
  			_Tables = value;
  			SetValue("Tables", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Timeout property, which corresponds to the "Timeout" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Timeout" /> property.</value>
		[Category("")]
		[DisplayName("Timeout")]
		[Description("A timeout, in seconds, for the provider to keep open the connection to the Remote Connector or QuickBooks. The value must be greater than 0. If not set or set to 0, the Timeout will default to 60.")]
		[DefaultValue("60")]
		[RefreshProperties(RefreshProperties.All)]
		public string Timeout {
  		get { return _Timeout; }
  		set {
  			// No check happens here: "0", a negative number or non-numeric text is stored exactly
  			// as given.
  			_Timeout = value;
  			SetValue("Timeout", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the URL property, which corresponds to the "URL" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="URL" /> property.</value>
		[Category("Authentication")]
		[DisplayName("URL")]
		[Description("The URL for the Remote Connector. For example, http://localhost:2080.")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string URL {
  		get { return _URL; }
  		set {
  			_URL = value;
  			SetValue("URL", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the User property, which corresponds to the "User" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="User" /> property.</value>
		[Category("Authentication")]
		[DisplayName("User")]
		[Description("A username for the Remote Connector connection (if required by the Remote Connector).")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.All)]
		[MyBrowsable]
		public string User {
  		get { return _User; }
  		set {
  			_User = value;
  			SetValue("User", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the UseRDS property, which corresponds to the "Use RDS" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="UseRDS" /> property.</value>
		[Category("")]
		[DisplayName("Use RDS")]
		[Description("Whether to connect using Remote Data Sharing (RDS). Cannot be used together with the Remote Connector.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool UseRDS {
  		get { return _UseRDS; }
  		set {
  			_UseRDS = value;
  			SetValue("Use RDS", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value of the Verbosity property, which corresponds to the "Verbosity" connection string property.
		/// </summary>
		/// <value>The value of the <see cref="Verbosity" /> property.</value>
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[DefaultValue("1")]
		[RefreshProperties(RefreshProperties.All)]
		public string Verbosity {
  		get { return _Verbosity; }
  		set {
  			_Verbosity = value;
  			SetValue("Verbosity", value);
  		}
		}

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <value>The value of the <see cref="System.Data.CData.QuickBooksConnectionStringBuilder"/> item corresponding to the supplied key.</value>
		public override object this[string key] {
  		// Only documented properties are looked up. A key that the setter accepted into
  		// UndocumentedProperties is not found here, so reading it back through the indexer throws
  		// ArgumentException.
  		get {
  			object value = null;
  			if (this.TryGetValue(key, out value))
  			    return value;
  			else
  				throw InvalidKeyword(key);
  		}
  		// An unknown key throws ArgumentException unless TrySetValue accepts it as undocumented.
  		// Conversion failures for flag properties surface as FormatException, not as an invalid
  		// keyword.
  		set {
  			if (!TrySetValue(key, value))
  				throw InvalidKeyword(key);
  		}
		}

		/// <summary>
		/// Clears the contents of the <see cref="System.Data.CData.QuickBooksConnectionStringBuilder"/> instance.
		/// </summary>
		/// <remarks>
		/// This overrides the <see cref="System.Data.Common.DbConnectionStringBuilder.Clear"/> method in order to reset all properties to their default values.
		/// </remarks>
		public override void Clear() {
			// base.Clear drops every stored pair. The fields are then set to the same defaults
			// that Remove restores and DefaultValue declares. Nothing is written back to the base,
			// so right after Clear the properties report defaults while ConnectionString is empty.
			base.Clear();
			this._ApplicationName = "";
			this._AutoCache = false;
			this._CacheConnection = "";
			this._CacheLocation = "";
			this._CacheMetadata = false;
			this._CacheProvider = "";
			this._CompanyFile = "";
			this._CustomFieldMode = "XML";
			this._DelayAfterClose = "";
			this._FirewallPassword = "";
			this._FirewallPort = "";
			this._FirewallServer = "";
			this._FirewallType = "NONE";
			this._FirewallUser = "";
			this._HideLineTotals = false;
			this._IncludeLineItems = false;
			this._IncludeLinkedTxns = false;
			this._Location = "";
			this._Logfile = "";
			this._MaxLogFileSize = "";
			this._Offline = false;
			this._Other = "";
			this._Pagesize = "500";
			this._Password = "";
			this._ProxyAuthScheme = "";
			this._ProxyAutoDetect = true;
			this._ProxyPassword = "";
			this._ProxyPort = "";
			this._ProxyServer = "";
			this._ProxySSLType = "";
			this._ProxyUser = "";
			this._PseudoColumns = "";
			this._QBXMLVersion = "QBDEFAULT";
			this._QueryCache = "";
			this._Readonly = false;
			this._RTK = "";
			this._SSLAcceptServerCert = "";
			this._SSLServerCert = "";
			this._SupportEnhancedSQL = false;
			this._Tables = "";
			this._Timeout = "60";
			this._URL = "";
			this._User = "";
			this._UseRDS = false;
			this._Verbosity = "1";
			// Set to null rather than emptied; the UndocumentedProperties getter recreates it on
			// demand. Clear does not reset validateConnectionProperties or the cached provider
			// list.
			this._undocumentedProperties = null;
		}

		/// <summary>
		/// Gets an <see cref="ICollection" /> that contains the keys in the <see cref="System.Data.CData.QuickBooksConnectionStringBuilder" />.
		/// </summary>
		/// <value>An <see cref="ICollection" /> that contains the keys in the <see cref="System.Data.CData.QuickBooksConnectionStringBuilder" />.</value>
		public override System.Collections.ICollection Keys {
			get {
                // Built once per instance and then cached. It lists every supported display name
                // whether or not that name has been set, unlike the base Keys, which reports only
                // stored entries. Undocumented properties are never included. The names here must
                // stay identical to the keys passed to SetValue and compared in Remove.
                if (_validKeyWords == null)
                {
  				  var keys = new List<string>();
  				  keys.Add("Application Name");
  				  keys.Add("Auto Cache");
  				  keys.Add("Cache Connection");
  				  keys.Add("Cache Location");
  				  keys.Add("Cache Metadata");
  				  keys.Add("Cache Provider");
  				  keys.Add("Company File");
  				  keys.Add("Custom Field Mode");
  				  keys.Add("Delay After Close");
  				  keys.Add("Firewall Password");
  				  keys.Add("Firewall Port");
  				  keys.Add("Firewall Server");
  				  keys.Add("Firewall Type");
  				  keys.Add("Firewall User");
  				  keys.Add("Hide Line Totals");
  				  keys.Add("Include Line Items");
  				  keys.Add("Include Linked Txns");
  				  keys.Add("Location");
  				  keys.Add("Logfile");
  				  keys.Add("Max Log File Size");
  				  keys.Add("Offline");
  				  keys.Add("Other");
  				  keys.Add("Pagesize");
  				  keys.Add("Password");
  				  keys.Add("Proxy Auth Scheme");
  				  keys.Add("Proxy Auto Detect");
  				  keys.Add("Proxy Password");
  				  keys.Add("Proxy Port");
  				  keys.Add("Proxy Server");
  				  keys.Add("Proxy SSL Type");
  				  keys.Add("Proxy User");
  				  keys.Add("Pseudo Columns");
  				  keys.Add("QBXML Version");
  				  keys.Add("Query Cache");
  				  keys.Add("Readonly");
  				  keys.Add("RTK");
  				  keys.Add("SSL Accept Server Cert");
  				  keys.Add("SSL Server Cert");
  				  keys.Add("Support Enhanced SQL");
  				  keys.Add("Tables");
  				  keys.Add("Timeout");
  				  keys.Add("URL");
  				  keys.Add("User");
  				  keys.Add("Use RDS");
  				  keys.Add("Verbosity");
                  _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
                }
                return _validKeyWords;
			}
		}

		/// <summary>
        /// Removes the entry with the specified key from the <see cref="System.Data.CData.QuickBooksConnectionStringBuilder" /> instance.
		/// </summary>
		/// <param name="keyword">The key of the key/value pair to be removed from the connection string in this <see cref="System.Data.CData.QuickBooksConnectionStringBuilder" />.</param>
		/// <returns><b>true</b> if the key existed within the connection string and was removed; <b>false</b> if the key did not exist.</returns>
		public override bool Remove(string key) {
			// Remove compares against the spaced display names and does not strip whitespace. So
			// "ApplicationName" is not matched here even though the indexer accepts it, and such a
			// key returns false. A field is reset only when base.Remove succeeds. If the key was
			// never stored, the chain falls through and returns false with the field unchanged.
			// Undocumented properties are not removable here. Each reset value must equal the one
			// in Clear and the DefaultValue attribute.
			if (_comparer.Compare(key, "Application Name") == 0 && base.Remove(key)) {
				this._ApplicationName = "";
				return true;
			}
			else if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) {
				this._AutoCache = false;
				return true;
			}
			else if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) {
				this._CacheConnection = "";
				return true;
			}
			else if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) {
				this._CacheLocation = "";
				return true;
			}
			else if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) {
				this._CacheMetadata = false;
				return true;
			}
			else if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) {
				this._CacheProvider = "";
				return true;
			}
			else if (_comparer.Compare(key, "Company File") == 0 && base.Remove(key)) {
				this._CompanyFile = "";
				return true;
			}
			else if (_comparer.Compare(key, "Custom Field Mode") == 0 && base.Remove(key)) {
				this._CustomFieldMode = "XML";
				return true;
			}
			else if (_comparer.Compare(key, "Delay After Close") == 0 && base.Remove(key)) {
				this._DelayAfterClose = "";
				return true;
			}
			else if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) {
				this._FirewallPassword = "";
				return true;
			}
			else if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) {
				this._FirewallPort = "";
				return true;
			}
			else if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) {
				this._FirewallServer = "";
				return true;
			}
			else if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) {
				this._FirewallType = "NONE";
				return true;
			}
			else if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) {
				this._FirewallUser = "";
				return true;
			}
			else if (_comparer.Compare(key, "Hide Line Totals") == 0 && base.Remove(key)) {
				this._HideLineTotals = false;
				return true;
			}
			else if (_comparer.Compare(key, "Include Line Items") == 0 && base.Remove(key)) {
				this._IncludeLineItems = false;
				return true;
			}
			else if (_comparer.Compare(key, "Include Linked Txns") == 0 && base.Remove(key)) {
				this._IncludeLinkedTxns = false;
				return true;
			}
			else if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) {
				this._Location = "";
				return true;
			}
			else if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) {
				this._Logfile = "";
				return true;
			}
			else if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) {
				this._MaxLogFileSize = "";
				return true;
			}
			else if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) {
				this._Offline = false;
				return true;
			}
			else if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) {
				this._Other = "";
				return true;
			}
			else if (_comparer.Compare(key, "Pagesize") == 0 && base.Remove(key)) {
				this._Pagesize = "500";
				return true;
			}
			else if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) {
				this._Password = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) {
				this._ProxyAuthScheme = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) {
				this._ProxyAutoDetect = true;
				return true;
			}
			else if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) {
				this._ProxyPassword = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) {
				this._ProxyPort = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) {
				this._ProxyServer = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) {
				this._ProxySSLType = "";
				return true;
			}
			else if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) {
				this._ProxyUser = "";
				return true;
			}
			else if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) {
				this._PseudoColumns = "";
				return true;
			}
			else if (_comparer.Compare(key, "QBXML Version") == 0 && base.Remove(key)) {
				this._QBXMLVersion = "QBDEFAULT";
				return true;
			}
			else if (_comparer.Compare(key, "Query Cache") == 0 && base.Remove(key)) {
				this._QueryCache = "";
				return true;
			}
			else if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) {
				this._Readonly = false;
				return true;
			}
			else if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) {
				this._RTK = "";
				return true;
			}
			else if (_comparer.Compare(key, "SSL Accept Server Cert") == 0 && base.Remove(key)) {
				this._SSLAcceptServerCert = "";
				return true;
			}
			else if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) {
				this._SSLServerCert = "";
				return true;
			}
			else if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) {
				this._SupportEnhancedSQL = false;
				return true;
			}
			else if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) {
				this._Tables = "";
				return true;
			}
			else if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) {
				this._Timeout = "60";
				return true;
			}
			else if (_comparer.Compare(key, "URL") == 0 && base.Remove(key)) {
				this._URL = "";
				return true;
			}
			else if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) {
				this._User = "";
				return true;
			}
			else if (_comparer.Compare(key, "Use RDS") == 0 && base.Remove(key)) {
				this._UseRDS = false;
				return true;
			}
			else if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) {
				this._Verbosity = "1";
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns the exception rather than throwing it, so call sites read throw
		/// InvalidKeyword(key). It is an ArgumentException, which is the type the base
		/// ConnectionString setter reacts to.
		/// </summary>
		private Exception InvalidKeyword(string keyword) {
			return new ArgumentException(MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes through base[...] and not this[...]: the overridden indexer would route back into
		/// TrySetValue and the property setter, which would call SetValue again without end. Every
		/// value is stored as text through Convert.ToString. Bools land as "True" or "False", and a
		/// null becomes an empty string, so the key stays present with an empty value instead of
		/// being removed.
		/// </summary>
		private void SetValue(string key, object value) {
			base[key] = Convert.ToString(value);
		}

		/// <summary>
		/// Retrieves a value corresponding to the supplied key from this <see cref="System.Data.CData.QuickBooksConnectionStringBuilder"/>.
		/// </summary>
		/// <param name="keyword">The key of the item to retrieve.</param>
		/// <param name="value">The value corresponding to the key.</param>
		/// <returns><b>true</b> if keyword was found within the connection string, <b>false</b> otherwise.</returns>
		public override bool TryGetValue(string key, out object value) {
      // Keys are matched with all whitespace removed and case ignored, so "Use RDS", "UseRDS" and
      // "use rds" all reach the "userds" branch. The whole normalized key must equal the branch
      // text, so "User" and "Use RDS" never collide. The value returned is the typed property
      // value, a boxed bool for flag properties, not the stored string.
      key = Regex.Replace(key,@"\s+",string.Empty);
			value = null;
			if (_comparer.Compare(key, "applicationname") == 0) {
				value = this.ApplicationName;
				return true;
			}
			else if (_comparer.Compare(key, "autocache") == 0) {
				value = this.AutoCache;
				return true;
			}
			else if (_comparer.Compare(key, "cacheconnection") == 0) {
				value = this.CacheConnection;
				return true;
			}
			else if (_comparer.Compare(key, "cachelocation") == 0) {
				value = this.CacheLocation;
				return true;
			}
			else if (_comparer.Compare(key, "cachemetadata") == 0) {
				value = this.CacheMetadata;
				return true;
			}
			else if (_comparer.Compare(key, "cacheprovider") == 0) {
				value = this.CacheProvider;
				return true;
			}
			else if (_comparer.Compare(key, "companyfile") == 0) {
				value = this.CompanyFile;
				return true;
			}
			else if (_comparer.Compare(key, "customfieldmode") == 0) {
				value = this.CustomFieldMode;
				return true;
			}
			else if (_comparer.Compare(key, "delayafterclose") == 0) {
				value = this.DelayAfterClose;
				return true;
			}
			else if (_comparer.Compare(key, "firewallpassword") == 0) {
				value = this.FirewallPassword;
				return true;
			}
			else if (_comparer.Compare(key, "firewallport") == 0) {
				value = this.FirewallPort;
				return true;
			}
			else if (_comparer.Compare(key, "firewallserver") == 0) {
				value = this.FirewallServer;
				return true;
			}
			else if (_comparer.Compare(key, "firewalltype") == 0) {
				value = this.FirewallType;
				return true;
			}
			else if (_comparer.Compare(key, "firewalluser") == 0) {
				value = this.FirewallUser;
				return true;
			}
			else if (_comparer.Compare(key, "hidelinetotals") == 0) {
				value = this.HideLineTotals;
				return true;
			}
			else if (_comparer.Compare(key, "includelineitems") == 0) {
				value = this.IncludeLineItems;
				return true;
			}
			else if (_comparer.Compare(key, "includelinkedtxns") == 0) {
				value = this.IncludeLinkedTxns;
				return true;
			}
			else if (_comparer.Compare(key, "location") == 0) {
				value = this.Location;
				return true;
			}
			else if (_comparer.Compare(key, "logfile") == 0) {
				value = this.Logfile;
				return true;
			}
			else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
				value = this.MaxLogFileSize;
				return true;
			}
			else if (_comparer.Compare(key, "offline") == 0) {
				value = this.Offline;
				return true;
			}
			else if (_comparer.Compare(key, "other") == 0) {
				value = this.Other;
				return true;
			}
			else if (_comparer.Compare(key, "pagesize") == 0) {
				value = this.Pagesize;
				return true;
			}
			else if (_comparer.Compare(key, "password") == 0) {
				value = this.Password;
				return true;
			}
			else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
				value = this.ProxyAuthScheme;
				return true;
			}
			else if (_comparer.Compare(key, "proxyautodetect") == 0) {
				value = this.ProxyAutoDetect;
				return true;
			}
			else if (_comparer.Compare(key, "proxypassword") == 0) {
				value = this.ProxyPassword;
				return true;
			}
			else if (_comparer.Compare(key, "proxyport") == 0) {
				value = this.ProxyPort;
				return true;
			}
			else if (_comparer.Compare(key, "proxyserver") == 0) {
				value = this.ProxyServer;
				return true;
			}
			else if (_comparer.Compare(key, "proxyssltype") == 0) {
				value = this.ProxySSLType;
				return true;
			}
			else if (_comparer.Compare(key, "proxyuser") == 0) {
				value = this.ProxyUser;
				return true;
			}
			else if (_comparer.Compare(key, "pseudocolumns") == 0) {
				value = this.PseudoColumns;
				return true;
			}
			else if (_comparer.Compare(key, "qbxmlversion") == 0) {
				value = this.QBXMLVersion;
				return true;
			}
			else if (_comparer.Compare(key, "querycache") == 0) {
				value = this.QueryCache;
				return true;
			}
			else if (_comparer.Compare(key, "readonly") == 0) {
				value = this.Readonly;
				return true;
			}
			else if (_comparer.Compare(key, "rtk") == 0) {
				value = this.RTK;
				return true;
			}
			else if (_comparer.Compare(key, "sslacceptservercert") == 0) {
				value = this.SSLAcceptServerCert;
				return true;
			}
			else if (_comparer.Compare(key, "sslservercert") == 0) {
				value = this.SSLServerCert;
				return true;
			}
			else if (_comparer.Compare(key, "supportenhancedsql") == 0) {
				value = this.SupportEnhancedSQL;
				return true;
			}
			else if (_comparer.Compare(key, "tables") == 0) {
				value = this.Tables;
				return true;
			}
			else if (_comparer.Compare(key, "timeout") == 0) {
				value = this.Timeout;
				return true;
			}
			else if (_comparer.Compare(key, "url") == 0) {
				value = this.URL;
				return true;
			}
			else if (_comparer.Compare(key, "user") == 0) {
				value = this.User;
				return true;
			}
			else if (_comparer.Compare(key, "userds") == 0) {
				value = this.UseRDS;
				return true;
			}
			else if (_comparer.Compare(key, "verbosity") == 0) {
				value = this.Verbosity;
				return true;
			}
			else
				return false;  // keyword not found
		}
		internal Dictionary<string, string> UndocumentedProperties{
   		get {
   			// Created lazily. Clear sets the field back to null, so a dictionary reference
   			// obtained before Clear no longer belongs to the builder.
   			if(_undocumentedProperties == null) {
     			_undocumentedProperties = new Dictionary<string,string>();
   			}
   			return _undocumentedProperties;
   		 }
		}
		private List<string> ProviderUndocumentedPropertyList {
    get {
        // Built once per instance on first use, from the fixed defaults plus any comma-separated
        // names in the provider setting. A setting changed later is not seen by an instance that
        // has already built its list.
        if (_providerUndocumentedPropertyList == null)
        {
            _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
            string undocumentedProperties = OperationRegistry.ProviderSettings.GetValue("UndocumentedProperties");
            if (!String.IsNullOrEmpty(undocumentedProperties))
            {
            string[] property = StringUtil.Split(undocumentedProperties, true, ",");
            for (int i = 0; i < property.Length; i++)
            {
               string prop = property[i];
               // Lower-cased with all whitespace removed so that entries compare equal to the key
               // as TrySetValue normalizes and lower-cases it. A setting entry "Max Rows" becomes
               // "maxrows". A duplicate entry does no harm, since the list is only used with
               // Contains.
               var formatedProp = Regex.Replace(prop.ToLower(), @"\s+", string.Empty);
               _providerUndocumentedPropertyList.Add(formatedProp);
            }
           } 
        }
        return _providerUndocumentedPropertyList;
    }
		}
		private static List<string> GetDefaultUndocumentedPropertyList(){
		  // A new list is returned on each call, so appending provider entries never changes
		  // another instance's list. Every entry must be lowercase with no whitespace, or
		  // TrySetValue will never match it.
		  return new List<string>(
		       new string[]{
                 "allowreadonlycolumnsinupdate",
                 "cachecommandtimeout",
                 "cachetransactionsize",
                 "clientculture",
                 "culture",
                 "defaultcolumnsize",
                 "enablemultiplesyncs",
                 "executestoredprocforschema",
                 "ignoretypes",
                 "initiateoauth",
                 "logfile",
                 "maxlogsize",
                 "maxprecision",
                 "oauthrefreshtoken",
                 "oauthsettingslocation",
                 "preloaddatalocation",
                 "replaceinvaliddateswithnull",
                 "replicateignoredeletederrors",
                 "replicateinterval",
                 "replicatestartdate",
                 "schemacacheduration",
                 "sslcert",
                 "supportaccesslinkedmode",
                 "timeout",
                 "verbosity"
		});
		} 
		private bool TrySetValue(string key, object value) {
			  // Same normalization as TryGetValue: all whitespace is removed and case is ignored.
			  // The documented branches are tested before the undocumented list. So "logfile",
			  // "timeout" and "verbosity", which also appear in that list, always set the typed
			  // properties.
			  key = Regex.Replace(key,@"\s+",string.Empty);
			if (_comparer.Compare(key, "applicationname") == 0) {
				this.ApplicationName = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "autocache") == 0) {
				// Convert.ToBoolean accepts a bool or the text "True"/"False" in any case, and a
				// null gives false. An empty string, "1" or "yes" throws FormatException, which is
				// not caught here or in the indexer. The same holds for every flag branch below.
				this.AutoCache = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "cacheconnection") == 0) {
				this.CacheConnection = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "cachelocation") == 0) {
				this.CacheLocation = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "cachemetadata") == 0) {
				this.CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "cacheprovider") == 0) {
				this.CacheProvider = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "companyfile") == 0) {
				this.CompanyFile = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "customfieldmode") == 0) {
				this.CustomFieldMode = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "delayafterclose") == 0) {
				this.DelayAfterClose = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "firewallpassword") == 0) {
				this.FirewallPassword = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "firewallport") == 0) {
				this.FirewallPort = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "firewallserver") == 0) {
				this.FirewallServer = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "firewalltype") == 0) {
				this.FirewallType = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "firewalluser") == 0) {
				this.FirewallUser = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "hidelinetotals") == 0) {
				this.HideLineTotals = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "includelineitems") == 0) {
				this.IncludeLineItems = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "includelinkedtxns") == 0) {
				this.IncludeLinkedTxns = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "location") == 0) {
				this.Location = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "logfile") == 0) {
				this.Logfile = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "maxlogfilesize") == 0) {
				this.MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "offline") == 0) {
				this.Offline = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "other") == 0) {
				this.Other = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "pagesize") == 0) {
				this.Pagesize = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "password") == 0) {
				this.Password = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyauthscheme") == 0) {
				this.ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyautodetect") == 0) {
				this.ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxypassword") == 0) {
				this.ProxyPassword = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyport") == 0) {
				this.ProxyPort = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyserver") == 0) {
				this.ProxyServer = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyssltype") == 0) {
				this.ProxySSLType = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "proxyuser") == 0) {
				this.ProxyUser = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "pseudocolumns") == 0) {
				this.PseudoColumns = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "qbxmlversion") == 0) {
				this.QBXMLVersion = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "querycache") == 0) {
				this.QueryCache = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "readonly") == 0) {
				this.Readonly = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "rtk") == 0) {
				this.RTK = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "sslacceptservercert") == 0) {
				this.SSLAcceptServerCert = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "sslservercert") == 0) {
				this.SSLServerCert = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "supportenhancedsql") == 0) {
				this.SupportEnhancedSQL = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "tables") == 0) {
				this.Tables = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "timeout") == 0) {
				this.Timeout = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "url") == 0) {
				this.URL = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "user") == 0) {
				this.User = Convert.ToString(value);
				return true;
			}
			else if (_comparer.Compare(key, "userds") == 0) {
				this.UseRDS = Convert.ToBoolean(value);
				return true;
			}
			else if (_comparer.Compare(key, "verbosity") == 0) {
				this.Verbosity = Convert.ToString(value);
				return true;
			}
			else if (ProviderUndocumentedPropertyList.Contains(key.ToLower()) || !validateConnectionProperties) {
				UndocumentedProperties[key] = Convert.ToString(value);
				return true;
			}
			else
				return false;
		}
	}
}
