/*
 * Holds one connection's string properties, resolves its data, cache and log locations, and
 * answers table, view, column and procedure schema questions by running system script files,
 * on-disk schema files or embedded schemas. Open fills the property map from settings sections and
 * runtime settings, creates the ProviderHost session, then sets up the cache database, schema
 * cache key, logging, limits and function registry, in that order. Schema lookups in LoadSchema
 * and LoadColumnSchema first consult CacheStore instances keyed by connectionHash and a
 * per-instance sharedCache, and only then reach ExecuteSchemaQuery and ExecuteRequest. Static
 * state (SyncRoot, connectionCounter, SchemaLocks, tableCaches) is shared by every instance in the
 * process and guarded by SyncRoot. Paging runs through pendingPage and requestState, and
 * replication logging writes SQL statements to changeLog between BeginChangeSet and EndChangeSet.
 */
using System;
using System.Globalization;

using System.Text;
using System.IO;
using System.Data;
using System.Reflection;
using System.Threading;

using System.Collections.Generic;

namespace QuickBooksRequests
{
	internal partial class MetadataCacheConnection : IParameterSetter, IRequestEventSink
	{
		#region Fields

		/// <summary>
		/// When set, executionHandler and resultHandler are appended after requestState to the
		/// resolver array that ExecuteRequest registers with the session.
		/// </summary>
		public UpdateFieldProvider executionHandler = null;
		public WhereClauseProvider resultHandler = null;
		/// <summary>
		/// Paired with lastResults by SetLastResults; GetRecentResults hands back lastResults only
		/// when the requested name is empty or matches this one.
		/// </summary>
		public string lastQueryName = null;
		/// <summary>
		/// Created in Open only when a cache connection string resolves; ApplyClientFilter needs
		/// its connection manager, and DisposeResources releases it.
		/// </summary>
		internal QueryCache CacheDatabase = null;
		internal QueryCache SecondaryDatabase = null;
		/// <summary>
		/// File-backed metadata cache managed by EnsureMetadataCache and filled by
		/// SyncMetadataCache.
		/// </summary>
		internal QueryCache MetadataDatabase = null;
		/// <summary>
		/// Built by CreateTempDatabase and closed by DisposeResources, which logs the outcome at
		/// level 3.
		/// </summary>
		internal QueryCache TempDatabase = null;
		internal SchemaCache CommandCache = null;
		/// <summary>
		/// Supplies parameters and the current SqlStatement to ExecuteRequest; FetchPage overwrites
		/// it with the owner of the page being fetched, and LoadColumnSchema stores raw column rows
		/// in its cache.
		/// </summary>
		public QueryProvider requestState = null;
		/// <summary>
		/// Writable only between BeginChangeSet and EndChangeSet; while it is null the row-logging
		/// methods write nothing.
		/// </summary>
		private TextWriter changeLog;
		/// <summary>
		/// Per-instance store used alongside the per-connection store when schemaCacheDuration is
		/// 0; it is always read with a fixed 7200 lifetime, and PruneCaches prunes it with the same
		/// value.
		/// </summary>
		internal CacheStore sharedCache = new CacheStore();

		public int traceLevel = 2;
		/// <summary>
		/// -1 turns the limit off; otherwise ExecuteRequest sets rowLimitExceeded when a GetResults
		/// call returns more rows than this.
		/// </summary>
		public int rowLimit = -1;
		public bool rowLimitExceeded = false;
		/// <summary>
		/// Start of the whole-query time span reported by LogQueryResults; pageStartTicks is reset
		/// by every ExecuteRequest for per-page timing.
		/// </summary>
		public long executionStartTicks = 0;
		public long pageStartTicks = 0;
		/// <summary>
		/// Accumulated over pages by LogQueryResults; comparing it with the current page size
		/// decides whether a page line is logged.
		/// </summary>
		public long rowsReturned = 0;

		/// <summary>
		/// Set in Open only when the querycache property holds a positive number; the TableCache
		/// instance is shared by every connection with the same connectionHash.
		/// </summary>
		internal TableCache QueryCache = null;
		/// <summary>
		/// Appended to a directory-valued cache location in GetCacheConnectionString and used as
		/// the file name in ResolveCacheLocation.
		/// </summary>
		private string cacheFileName = "cache.db";
		/// <summary>
		/// Stamp set by BeginChangeSet and reused by EndChangeSet to rebuild the same .log.tmp
		/// name, so the two calls must pair on one connection.
		/// </summary>
		private string changeSetStamp = "";
		/// <summary>
		/// Next-page request: SetNextPage sets it when the last row carries a new rows@next token,
		/// FetchPage and FetchNextPage consume it, and LogQueryResults treats a non-null value as
		/// more pages to come.
		/// </summary>
		internal SourceMapping pendingPage = null;

		/// <summary>
		/// Created in Open; CreateCommand forwards metadata statements to it.
		/// </summary>
		private MetadataSchemaProvider schemaProvider = null;
		/// <summary>
		/// Created by CreateSessionForLocation; ExecuteRequest calls Open first while it is still
		/// null, and resets it before and after every request.
		/// </summary>
		internal ProviderHost requestSession = null;
		/// <summary>
		/// Set at the end of Open and cleared by ReleaseSession; Close runs the disconnect script
		/// only while it is true.
		/// </summary>
		private bool opened = false;
		private bool flatProcedureResults = false;

		private bool usesDefaultCacheLocation = false; //Determines whether the temp cachelocation is used for this connection
		/// <summary>
		/// Record taken from the CacheWriter at the end of each ExecuteRequest.
		/// </summary>
		private IPropertyMap lastRecord = null;

		/// <summary>
		/// Schema cache key from GetConnectionString(true), built over the sorted cache-relevant
		/// properties; it names the per-connection CacheStore, so two connections with the same
		/// relevant settings share cached schema.
		/// </summary>
		private string connectionHash = "";

		/// <summary>
		/// Reader registered by SetCommandContext; DisposeResources resets and drops it.
		/// </summary>
		private DataReaderBase currentReader = null;
		/// <summary>
		/// Keyed by the names SetProperty normalizes; ResetState replaces it with an empty
		/// collection, so every setting is gone after ReleaseSession.
		/// </summary>
		private KeyedCollection<string, string> properties = new KeyedCollection<string, string>();
		private ItemList<IPropertyMap> lastResults = null;
		/// <summary>
		/// Static lock for connectionCounter, SchemaLocks and tableCaches, and held across the
		/// whole of LoadSchema, so table schema queries from all connections in the process run one
		/// at a time.
		/// </summary>
		private static object SyncRoot = new object();
		private static long connectionCounter = 1; // Track unique numbers for use by Connection.getConnectionValue
		/// <summary>
		/// One lock object per upper-cased table name, shared by all connections; LoadColumnSchema
		/// serializes lookups of the same table on it while other tables proceed.
		/// </summary>
		private static KeyedCollection<string, object> SchemaLocks = new KeyedCollection<string, object>();
		/// <summary>
		/// BuildConnectionString skips this key in every mode.
		/// </summary>
		public static string ConnectionObjectKey = "connectionobject";
		public static string ConnectionUidKey = "connectionuid";

		/// <summary>
		/// Built on the first MapIgnoredType call and kept afterwards, so a later change to
		/// ignoretypes does not reach this instance.
		/// </summary>
		private ItemList<string> ignoredTypes = null;
		/// <summary>
		/// -1 means not yet read; AdjustColumnSize loads it once from maxprecision, where 0 means
		/// no override.
		/// </summary>
		private int maxPrecision = -1;

		private string userConnectionId = null;
		private string edition = null;
		/// <summary>
		/// Rebuilt by PrepareQuery for each statement and read by upper-cased name in GetProcedure
		/// and GetFunction.
		/// </summary>
		private KeyedCollection<string, FunctionCall> functionCalls = new KeyedCollection<string, FunctionCall>();
		private KeyedCollection<string, SqlToken> constantTokens = new KeyedCollection<string, SqlToken>();
		/// <summary>
		/// Built lazily by GetSchemaProvider from the schema name and cleared by ReleaseSession so
		/// the next use rebuilds it.
		/// </summary>
		private LookupIndex schemaIndex = null;
		internal FunctionRegistry functionRegistry = null;
		internal ValueModes emptyValueMode = ValueModes.emptyMode;
		internal ValueModes nullValueMode = ValueModes.nullMode;
		/// <summary>
		/// Key under which Open registers this instance in ConnectionRegistry and ReleaseSession
		/// removes it; SetupLogging also builds the sinkevent log target from it.
		/// </summary>
		internal string sessionId = KeyGenerator.Generate();
		internal OAuthManager oAuthManager = null;
		private string logName = null;
		private bool hasPassthroughQuery = false;
		/// <summary>
		/// -1 until Open reads the querycache property.
		/// </summary>
		internal int queryCacheSize = -1;
		/// <summary>
		/// Lifetime passed to CacheStore lookups; 0 routes schema caching through sharedCache as
		/// well, see CacheTable and GetCachedColumns. Open overwrites it from schemacacheduration.
		/// </summary>
		internal int schemaCacheDuration = 3600;
		internal bool isDirty = false;

		private IErrorReporter errorReporter = null;
		private IDiagnosticsSink diagnosticsSink = null;

		/// <summary>
		/// Static map from lower-cased key (in practice a connectionHash) to CacheStore, shared by
		/// all instances and guarded by SyncRoot.
		/// </summary>
		internal static KeyedCollection<string, CacheStore> tableCaches = new KeyedCollection<string, CacheStore>();
		#endregion

		#region public methods

		public int GetTimeout()
		{
			// 15 stays the result when the timeout property is missing or when converting it
			// throws; the catch swallows any exception.
			int result = 15;
            try
            {
                result = BoolParser.R(GetProperty("timeout"));
            }
            catch (Exception)
            {
            }
			return result;
		}

		private string GetUserConnectionId()
		{
			// Cached after the first read; ResetState replaces properties but leaves this cached
			// value in place.
			if(userConnectionId == null) {
				userConnectionId = GetProperty("_userconnection");
			}

			return userConnectionId;
		}

		public bool UsesUpperCaseIdentifiers()
		{
			bool result = GetBoolProperty("UpperCaseIdentifiers", false);
			return result;
		}

		/// <summary>
		/// Decides whether a property takes part in connectionHash. With a CacheKeyProperties
		/// setting, a property counts when its lower-cased name occurs anywhere in that string, a
		/// substring match, so 'user' also counts when the setting lists 'username'. Without the
		/// setting every property counts except schemacacheduration and other.
		/// </summary>
		private bool IsCacheKeyProperty(string p_iv)
		{
			bool result = false;
			string property = OperationRegistry.ConnectionSettings.g("CacheKeyProperties");

			if (!(property == null || property.Equals(""))) {
				if(property.IndexOf(p_iv.ToLower())!=-1) {
					result = true;
				}
			} else if (!(p_iv.ToLower().Equals("schemacacheduration") || p_iv.ToLower().Equals("other"))) {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Called with the column size first, then the scale, then the data type. For decimal,
		/// double and float the scale is capped one below the size: size 10 with scale 12 gives 9,
		/// size 10 with scale 4 keeps 4. Any other type, or an empty size or scale, yields null.
		/// </summary>
		private string AdjustScale(string dtype, string p_db, string p_mdb)
		{
			if (p_db == null || p_db.Equals("") || dtype == null || dtype.Equals("")) {
				return null;
			}

			p_mdb = p_mdb.ToLower();
			if (p_mdb.Equals("decimal") || p_mdb.Equals("double") || p_mdb.Equals("float")) {
				try {
					int ic = BoolParser.R(p_db);
					int sc = BoolParser.R(dtype);
					if (ic > sc) {
						return (sc - 1) + "";
					}
					return p_db != null ? p_db : "";


				} catch (Exception) {
					// Any exception while converting the size or scale surfaces as
					// InvalidConnectionProperty.
					throw MessageFormatter.i("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
				}



			}

			return null;
		}

		private string AdjustColumnSize(string pc, string pt)
		{
			// The size is kept unchanged when int.Parse fails on it, because the catch below
			// accepts non-numeric sizes.
			string result = pc;
			try {
				int cd = 0;
				if (pc != null && pc.Length > 0) {

					cd = int.Parse(result);
				}
				// A size of zero or less on a type that TextHelper.W matches to "string" is
				// replaced by GetDefaultColumnSize, 2000 unless defaultcolumnsize is set.
				if (cd <= 0 && TextHelper.W(pt, "string")) {
					result = GetDefaultColumnSize() + "";
				}
			} catch (Exception) {
				; // That's ok - column doesn't necessarily need to be numeric
			}

			// maxprecision is read once per instance; an empty value leaves 0, and a non-integer
			// raises InvalidConnectionProperty.
			if (maxPrecision == -1) {
				string propval = GetProperty("maxprecision");
				maxPrecision = 0;
				if (propval != null && !propval.Equals("")) {
					try {
						maxPrecision = BoolParser.R(propval);
					} catch (Exception) {
						throw MessageFormatter.i("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[] { propval });
					}
				}
			}

			// A positive maxprecision replaces the size of every decimal, double or float column:
			// with maxprecision 18 a decimal of size 10 reports 18.
			if (maxPrecision > 0) {
				pt = pt.ToLower();
				if (pt.Equals("decimal") || pt.Equals("double") || pt.Equals("float")) {
					result = maxPrecision + "";
				}
			}
			return result;
		}

		/// <summary>
		/// Types named in the comma-separated ignoretypes property are reported as string; both the
		/// list and the incoming type are lower-cased, so ignoretypes=Decimal remaps 'decimal' and
		/// 'DECIMAL' alike.
		/// </summary>
		private string MapIgnoredType(string pd)
		{
			string result = pd;
			// The list is built once; an unset property leaves it empty, so no type is remapped.
			if (ignoredTypes == null) {
				ignoredTypes = new ItemList<string>();
				string value = GetProperty("ignoretypes");
				if (value != null && !value.Equals("")) {
					value = value.ToLower();
					try {
						String[] types = StringUtil.kA(value, ',');
						for (int l = 0; l < types.Length; l++) {
							ignoredTypes.Add(types[l]);
						}
					} catch (Exception) {
						throw MessageFormatter.i("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { value });
					}
				}
			}

			if (ignoredTypes.I() > 0) {
				if (ignoredTypes.Contains(pd.ToLower())) {
					result = "string";
				}
			}
			return result;
		}

		#endregion

		#region private methods


		/// <summary>
		/// Returns the store for a key, creating and registering it under the lower-cased key on
		/// first use; holding SyncRoot keeps two connections with the same hash from each creating
		/// a store of their own.
		/// </summary>
		private static CacheStore GetCacheStore(string p_hv)
		{
			string lower = p_hv.ToLower();
			CacheStore cache;
			object obj = default(object);
			bool lockTaken = false;
			try {
				// Monitor.Enter with the lockTaken flag makes the finally block release the lock
				// only when it was actually acquired.
				Monitor.Enter(obj = SyncRoot, ref lockTaken);
				cache = tableCaches.c(lower);
				if (cache == null)	// use lower case for connection name
				{
					cache = new CacheStore();
					tableCaches.e(lower, cache);
				}
			} finally {
				if (lockTaken) {
					Monitor.Exit(obj);
				}
			}

			return cache;
		}

		/// <summary>
		/// Prunes every per-connection store with the given age when it is positive, and prunes
		/// sharedCache with 7200 in every case; LoadColumnSchema calls it with 7200 before each
		/// column lookup.
		/// </summary>
		private void PruneCaches(int p_hv)
		{
            object syncObject = default(object);
            bool syncLockTaken = false;
            try {
                Monitor.Enter(syncObject = SyncRoot, ref syncLockTaken);
                if (p_hv > 0) {
                    foreach (string c in tableCaches.H()) {
                        tableCaches.c(c).PruneAll(p_hv);
                    }
                }
                sharedCache.PruneAll(7200);
            } finally {
                if (syncLockTaken) {
                    Monitor.Exit(syncObject);
                }
            }
		}


		/// <summary>
		/// A non-zero duration reads the store named by cacheTable with that duration; zero reads
		/// sharedCache with 7200. A hit is passed through SchemaInfo.CloneRows before return and
		/// logged at level 5.
		/// </summary>
		private ItemList<IPropertyMap> GetCachedColumns(string cacheTable, string p_mv, int updateMinutes)
		{
			ItemList<IPropertyMap> cd = null;

			if (updateMinutes != 0) {
				cd = GetCacheStore(cacheTable).GetSlot(p_mv.ToUpper(), updateMinutes);
			} else {
				cd = sharedCache.GetSlot(p_mv.ToUpper(), 7200);
			}

			if (cd != null) {
				cd = SchemaInfo.CloneRows(cd);
				SetParameter("Retrieved " + cd.I() + " cached columns of the table " + p_mv + ".", 5);
			}
			return cd;
		}

		/// <summary>
		/// Table lookups use the upper-cased name and the value slot; view lookups use the
		/// alternate slot. A found row is rebuilt into a new DataServiceAdapter before it is
		/// returned.
		/// </summary>
		private IPropertyMap GetCachedTable(string cacheTable, string pnull, LookupKind method, int updateMinutes)
		{
			IPropertyMap table = default(IPropertyMap);
			if (pnull == null || pnull.Length <= 0) {
				return null;
			}
			if (method == LookupKind.Table) {
				if (updateMinutes != 0) {
					table = GetCacheStore(cacheTable).GetValue(pnull.ToUpper(), updateMinutes);
				} else {
					table = sharedCache.GetValue(pnull.ToUpper(), 7200);
				}
			} else if (method == LookupKind.View) {
				if (updateMinutes != 0) {
					table = GetCacheStore(cacheTable).GetAlt(pnull, updateMinutes);
				} else {
					table = sharedCache.GetAlt(pnull.ToUpper(), 7200);
				}
			}

			if (table != null) {
				table = new DataServiceAdapter(DataRow2.R(((DataServiceAdapter)table).x(), false));
			}

			return table;
		}

		private void CacheColumns(string cacheTable, string p_mv, ItemList<IPropertyMap> pnull, int updateMinutes)
		{
			// Empty lists or names are not cached, so a table with no columns is queried again on
			// the next lookup.
			if(pnull == null || pnull.I() == 0 || p_mv == null || p_mv.Length == 0) {
				return;
			}
			CacheStore cache = GetCacheStore(cacheTable);
			// Rows always go into the per-connection store; with duration 0 they also go into
			// sharedCache, which GetCachedColumns reads in that case.
			cache.SetSlot(p_mv.ToUpper(), pnull);
			if (updateMinutes == 0) {
				sharedCache.SetSlot(p_mv.ToUpper(), pnull);	// Without a duration the columns are kept in the shared memory cache
			}
			SetParameter("Caching " + pnull.I() +
				" columns of the table " + p_mv + ".", 5);
		}

		/// <summary>
		/// Stores a table row under the upper-cased name, as a value for tables and in the
		/// alternate slot for views; with duration 0 the row also goes into sharedCache.
		/// </summary>
		private void CacheTable(string cacheTable, string p_mv, IPropertyMap p, LookupKind method, int updateMinutes)
		{
			if (p == null || p_mv.Length == 0)
			{
				return;
			}

			CacheStore cache = GetCacheStore(cacheTable);
			if (method == LookupKind.Table) {
				cache.SetValue(p_mv.ToUpper(), p);
				if (updateMinutes == 0) {
					sharedCache.SetValue(p_mv.ToUpper(), p);	// Without a duration the table is kept in the shared memory cache
				}
			} else if (method == LookupKind.View) {
				cache.SetAlt(p_mv.ToUpper(), p);
				if (updateMinutes == 0) {
					sharedCache.SetAlt(p_mv.ToUpper(), p);	// Without a duration the table is kept in the shared memory cache
				}
			}
		}


		#endregion

		/// <summary>
		/// Returns ReplicationMode.f only when both identifier quote settings pass StringUtil.kh
		/// against a backtick; any other pair gives ReplicationMode.i.
		/// </summary>
		public ReplicationMode GetIdentifierQuoteStyle()
		{
			string chars = OperationRegistry.ConnectionSettings.g("IdentifierOpenQuote");
			string chars1 = OperationRegistry.ConnectionSettings.g("IdentifierCloseQuote");
			if (StringUtil.kh("`", chars) && StringUtil.kh("`", chars1)) {
				return ReplicationMode.f;
			}
			return ReplicationMode.i;
		}

		public void SetTimeout(int time)
		{
			SetProperty("timeout", "" + time);
		}

		/// <summary>
		/// Paths starting with ~ go through ResolveVirtualPath; a missing location comes back as an
		/// empty string, never null.
		/// </summary>
		public string GetLocation()
		{
			string location = GetProperty("location");
			location = ResolveVirtualPath(location);
			return location == null ? "" : location;
		}

		/// <summary>
		/// When the schema name matches the built-in default schema name (the same literal
		/// GetSchemaProvider and EnsureSchema fall back to) the location itself is used; any other
		/// schema name is joined onto the location with StringUtil.x.
		/// </summary>
		public string GetDataLocation()
		{
			string result = "";
			string application = GetSchemaName();

			if (TextHelper.W(application, "QuickBooks")) {
				result = GetLocation();
			} else {
				result = StringUtil.x(GetLocation(), application);
			}

			return result;
		}

		public string GetLogFile()
		{
			string value = GetProperty("logfile");
			value = ResolveVirtualPath(value);
			return value == null? "": value;
		}



		public bool ShouldNormalizeSchema()
		{
			bool t = false;
			// Returns false before StringUtil.kO is consulted whenever StringUtil.wG accepts the
			// normalizeschema value.
			if(StringUtil.wG(GetProperty("normalizeschema"))) {
				return t;
			}
			return StringUtil.kO(GetProperty("normalizeschema"), false);

		}

		public string GetPseudoColumns()
		{
			string result = "";
			result = this.GetProperty("PseudoColumns");
			return result;
		}

		/// <summary>
		/// Maps a virtual path to a physical path when running inside a web application.
		/// </summary>
		/// <param name="p_hv">Input value.</param>
		/// <returns></returns>
		private string MapWebPath(string p_hv)
		{
			try
			{
				Assembly asmSystemWeb = null;
				Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < asms.Length; i++)
				{
					if (asms[i].FullName.StartsWith("System.Web"))
					{
						asmSystemWeb = asms[i];
					}
				}

				if (asmSystemWeb == null) {
					return null;
				}
				// The token bytes are written as lower-case two-digit hex, the form
				// assembly-qualified names expect.
				byte[] token = asmSystemWeb.GetName().GetPublicKeyToken();
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < token.Length; i++)
				{
					sb.Append(token[i].ToString("x2"));
				}

				// The version part is Environment.Version major.minor followed by .0.0, so the
				// type only resolves when the System.Web assembly carries that version.
				string str = "System.Web.HttpContext"
					+ ", System.Web"
					+ ", Version=" + Environment.Version.Major
					+ "." + Environment.Version.Minor + ".0.0"
					+ ", Culture=neutral"
					+ ", PublicKeyToken=" + sb.ToString();

				Type t = Type.GetType(str);
				if (t == null) {
					return p_hv; // Not in web context, so just return input
				}
				PropertyInfo p = t.GetProperty("Current");
				Object objCur = p.GetValue(null, null);
				if (objCur == null) {
					return null;
				}
				Type objCurType = objCur.GetType();
				if (objCurType == null) {
					return null;
				}

				PropertyInfo oServer = objCurType.GetProperty("Server");
				if (oServer == null) {
					return null;
				}

				Object server = oServer.GetValue(objCur, null);
				if (server == null) {
					return null;
				}

				objCurType = server.GetType();
				MethodInfo method = objCurType.GetMethod("MapPath");

				// A bare file name with no slash of either kind is placed under ~/app_data/, so
				// 'data.db' is mapped as ~/app_data/data.db.
				if (!(p_hv.Contains("/") || p_hv.Contains("\\")))
				{
					p_hv = "~/app_data/" + p_hv;
				}
				Object oResult = default(object);
				try {
					oResult = method.Invoke(server, new object[] { p_hv });
				} catch (Exception tiex) {
					// Reflection wraps the callee's exception; the inner one is rethrown, and the
					// outer catch then turns it into null.
					if (tiex.InnerException != null) {
						throw tiex.InnerException;
					} else {
						throw tiex;
					}
				}
				return oResult as string;
			}
			catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Only values starting with ~ go through MapWebPath, and a null mapping keeps the original
		/// text, so outside a web host '~/x' stays '~/x'.
		/// </summary>
		private string ResolveVirtualPath(string pd)
		{
			if (pd == null || pd.Length <= 0) {
				return pd;
			}

			if (pd[0] == '~') {
				string result = MapWebPath(pd);
				if (result != null) {
					pd = result;
				}
			}
			return pd;
		}

		internal string GetWorkingDirectory()
		{
			string p_iv = GetLocation();
			if (p_iv != null) {
				return p_iv;
			}
			return Directory.GetCurrentDirectory();
		}

		/// <summary>
		/// Tries, in order: the value itself when StringUtil.wG or StringUtil.wD accept it, a
		/// web-mapped path, the value under the current directory when trycwd is set and
		/// StringUtil.Q accepts it, that same path when StringUtil.wm accepts it, and finally the
		/// value beside the executing assembly. Any exception gives null.
		/// </summary>
		internal string FindFilePath(string hx, bool trycwd)
		{
			try
			{
				if (StringUtil.wG(hx))
				{
					return hx;
				}

				if (StringUtil.wD(hx))
				{
					return hx;
				}

				string result = MapWebPath(hx);
				if (result != null)
				{
					return result;
				}

				string fullpath = StringUtil.x(Directory.GetCurrentDirectory(), hx);
				if (trycwd && StringUtil.Q(fullpath))
				{
					return fullpath;
				}

				if (StringUtil.wm(fullpath))
				{
					return fullpath;
				}

				return System.IO.Path.Combine(
					Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), hx);
			} catch (Exception)	{
				return null;
			}
		}

		/// <summary>
		/// Builds ParserOptions for cache databases: explicit properties first, EnforcePrimaryKeys
		/// falling back to the global setting, then each cacheoptions token. Tokens are applied
		/// last, so cacheoptions=StoresUppercaseIdentifiers forces SetFlagOne(true) even when
		/// storesuppercaseidentifiers is false.
		/// </summary>
		private ParserOptions CreateCacheOptions()
		{
			ParserOptions iy = new ParserOptions();

			string value = GetStoresUpperCase();
			if(value != null && value.Length > 0) {
				// ParseBool turns an unreadable value into false and ParseIntOrDefault turns one
				// into 0, so a bad property here never stops the cache from opening.
				iy.SetFlagOne(ParseBool(value));
			}
			value = GetStoresLowerCase();
			if(value != null && value.Length > 0) {
				iy.SetFlagTwo(ParseBool(value));
			}
			value = GetCacheTransactionSize();
			if(value != null && value.Length > 0) {
				iy.SetOffset(ParseIntOrDefault(value, 0));
			}
			value = GetCacheCommandTimeout();
			if (value != null && value.Length > 0) {
				iy.SetPageSize(ParseIntOrDefault(value, 0));
			}

			value = GetEnforcePrimaryKeys();
			if (value != null && value.Length > 0) {
				iy.SetQuoting(ParseBool(value));
			} else {
				value = OperationRegistry.ConnectionSettings.g("EnforcePrimaryKeys");
				if (value != null && value.Length > 0) {
					iy.SetQuoting(ParseBool(value));
				}
			}

			value = properties.c("cacheoptions");
			if (value != null && value.Length > 0) {
				// All whitespace is removed before splitting on commas, so 'AutoCommit,
				// DropExisting' yields two tokens; a token that matches no branch is ignored.
				value = StringUtil.q(value, "\\s+", "");
				String[] chars = TextHelper.B(value, ",");

				for (int l = 0; l < chars.Length; l++) {
					String cacheOptions = chars[l];
					if (TextHelper.W(cacheOptions, "AutoCommit")) {
						iy.SetTrimNames(true);
					} else if (TextHelper.W(cacheOptions, "AutoTruncateStrings")) {
						iy.SetUpperCase(true);
					} else if (TextHelper.W(cacheOptions, "AlterSchema")) {
						iy.SetVerbose(true);
					} else if (TextHelper.W(cacheOptions, "WithTruncate")) {
						iy.SetStrict(true);
					} else if (TextHelper.W(cacheOptions, "DropExisting")) {
						iy.SetIndented(true);
					} else if (TextHelper.W(cacheOptions, "ColumnNameIncludeVowels")) {
						iy.SetBracketed(true);
					} else if (cacheOptions.StartsWith("ColumnNameMaxSize")) {
						String[] sa = TextHelper.B(cacheOptions, "=");
						int size = -1;
						try {
							size = StringUtil.wI(sa[1]);
						} catch (FileReadException) {
							size = -1;
						}
						if (size == 0) {	//any other number means that max size overrides default column size
							size = -1;
						}
						iy.SetMaxDepth(size);
					} else if (TextHelper.W(cacheOptions, "EnforcePrimaryKeys")) {
						iy.SetQuoting(true);
					} else if (TextHelper.W(cacheOptions, "ReplaceInvalidDatesWithNull")) {
						iy.SetAllowSubqueries(true);
					} else if (TextHelper.W(cacheOptions,"StoresUppercaseIdentifiers")) {
						iy.SetFlagOne(true);
					} else if (TextHelper.W(cacheOptions, "StoresLowercaseIdentifiers")) {
						iy.SetFlagTwo(true);
					} else if (TextHelper.W(cacheOptions, "ContinueOnError")) {
						iy.SetCommented(true);
					} else if (TextHelper.W(cacheOptions, "TEMP") || TextHelper.W(cacheOptions, "TEMPORARY")) {
						iy.SetBatched(true);
					}
				}
			}

			return iy;

		}

		public void StoreProperty(string pqt, string xt)
		{
			SetProperty(pqt, xt);
		}

		/// <summary>
		/// Sets a connection property to the given value.
		/// </summary>
		/// <param name="pqt">Property name.</param>
		/// <param name="xt">Property value.</param>
		public void SetProperty(string pqt, string xt)
		{
			string v = StringUtil.wT(pqt);
			v = StringUtil.q(v, "\\s+", "");

			if (properties == null) {
				properties = new KeyedCollection<string, string>();
			}
			if (xt != null ) {
					string cp = OperationRegistry.ConnectionSettings.g("CatalogProperty");
					string sp = OperationRegistry.ConnectionSettings.g("SchemaProperty");
					// When the normalized name equals the globally configured catalog or schema
					// property, the value is also kept under 'catalog' or 'schema', which
					// GetCatalogName and GetSchemaName read when no such setting exists.
					if (!StringUtil.wG(cp) && StringUtil.kh(v, cp)) {
						properties.e("catalog", xt);
					} else if (!StringUtil.wG(sp) && StringUtil.kh(v, sp)) {
						properties.e("schema", xt);
					}
					properties.e(v, xt);

					// uid and pwd are compared against the name as passed in, before
					// normalization, and mirrored to user and password.
					if (pqt.Equals("uid")) {
						properties.e("user", xt);
					}
					if (pqt.Equals("pwd")) {
						properties.e("password", xt);
					}
			}

			// connectionHash is recomputed here depending on its current value, so property
			// changes after Open feed into the schema cache key.
			if(!StringUtil.wG(connectionHash)) { //Connection String Hash in this case
				connectionHash = GetConnectionString(true);
			}
		}

		public string GetProperty(string vy_key)
		{
			// Uses the same StringUtil.wT normalization as SetProperty but no whitespace removal.
			return properties.c(StringUtil.wT(vy_key));
		}

		/// <summary>
		/// Expands the other, applicationsettings and profilesettings properties, each a connection
		/// string of its own, into single properties in that order; a key in a later section
		/// overwrites the same key from an earlier one.
		/// </summary>
		public void ApplySettingsSections()
		{
			if (properties.ContainsKey("other"))
				ApplySettingsString(properties.c("other"));

			if (properties.ContainsKey("applicationsettings"))
				ApplySettingsString(properties.c("applicationsettings"));

			if (properties.ContainsKey("profilesettings"))
				ApplySettingsString(properties.c("profilesettings"));
		}

		public void ApplySettingsString(string pqt)
		{
			// Every key of the parsed string goes through SetProperty, so catalog/schema mirroring
			// and the hash update apply to each.
			IKeyReference op = DataHelper.ParseConnectionString(pqt);
			KeyIterator st = op.G();

			while (st.Pr()) {
				string cs = (string) st.Ph();
				SetProperty(cs, (string) op.a(cs));
			}
		}

		/// <summary>
		/// Reads the file named by runtimesettings; an unset property does nothing, while a file
		/// that IChannelToken does not confirm raises ConnectionException. Values go through
		/// StoreProperty, so they override anything set earlier.
		/// </summary>
		public void LoadRuntimeSettings()
		{
			string p_tv = properties.c("runtimesettings");

			if (p_tv == null || p_tv.Length <= 0) {
				return;
			}

			IChannelToken pathtocheck = new IChannelToken(p_tv);
			if(!pathtocheck.a()) {
				throw MessageFormatter.i("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { p_tv });
			}
			string content = StringUtil.G(p_tv);

			int index = 0;
			// Trims leading and trailing whitespace by hand: index moves past the leading run and
			// lastIndex back over the trailing run.
			while (index < content.Length && char.IsWhiteSpace(content[index])) {
				index++;
			}

			int lastIndex = content.Length - 1;
			while (lastIndex > index && char.IsWhiteSpace(content[lastIndex])) {
				lastIndex--;
			}

			// CRLF is collapsed first so a Windows line ending gives one separator, not a stray
			// \r; 'a=1' and 'b=2' on separate lines then parse as 'a=1;b=2'.
			content = TextHelper.K(content, index, lastIndex + 1)
				.Replace("\r\n", "\n")
				.Replace("\n", ";");

			IKeyReference op = DataHelper.ParseConnectionString(content);
			KeyIterator st = op.G();

			while (st.Pr()) {
				string cs = (string) st.Ph();
				StoreProperty(cs, (string) op.a(cs));
			}

			return;
		}

		/// <summary>
		/// Runs only when the global HasDynamicProperty flag is set; each input row of sys_connect
		/// supplies a default for its property.
		/// </summary>
		public void LoadDynamicProperties()
		{
			if (!OperationRegistry.ConnectionSettings.k("HasDynamicProperty")) {
				return;
			}

			ItemList<IPropertyMap> props = GetConnectInputs();

            foreach (IPropertyMap p8 in props) {
				string name = p8.PX("info:name");
				if (name == null) {
					continue;
				}

				// The name is lower-cased and stripped of whitespace to match the keys SetProperty
				// produces.
				name = StringUtil.q(name.ToLower(), "\\s+", "");
				string value = p8.PX("info:default");
				if (value == null) {
					value = "";
				}

				// A name such as 'option:pagesize' with default 100 also passes 'pagesize=100' to
				// ConnectionSettings.O.
				if (name.StartsWith("option:")) 	{
					OperationRegistry.ConnectionSettings.O(TextHelper.t(name, "option:".Length) + "="
								+ value);
				}

				// A property that already exists keeps its value, so a default never replaces what
				// the caller set.
				if (!properties.ContainsKey(name)) {
					properties.e(name, value);
				}
            }
		}

		/// <summary>
		/// Gets the list of available dynamic properties.
		/// </summary>
		/// <returns>List of available dynamic properties.</returns>
		public ItemList<IPropertyMap> GetConnectInputs()
		{
			// Returns an empty list unless sys_connect.rsd exists in the data location or the
			// schema provider's J accepts it; then QuerySchema runs it in info mode and only rows
			// whose info:type matches 'input' are kept.
			ItemList<IPropertyMap> props = new ItemList<IPropertyMap>();
            string file = "sys_connect.rsd";
			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file)) {
				ItemList<IPropertyMap> cs = QuerySchema("sys_connect", true);

                foreach (IPropertyMap ips in cs) {
					string type = null;
					type = ips.PX("info:type");
					if (type != null && TextHelper.W(type, "input")) {
						props.Add(ips);
					}
                }
			}

			return props;
		}

		public string GetCacheProvider()
		{
			// An unset cacheprovider falls back to the SQLite client connection type name, which
			// GetCacheConnectionString and Open compare against.
			string value = null;
			value = GetProperty("cacheprovider");
			if (value == null || value.Length <= 0) {
				return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			return value;
		}

		public string GetCacheConnectionString()
		{
			string pqt = GetProperty("cacheconnection");
			// Only for the default SQLite provider and when StringUtil.wG accepts the
			// cacheconnection value is a connection string built here; another provider's value is
			// returned as given.
			if (StringUtil.wG(pqt) && GetCacheProvider().ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
				pqt = GetCacheLocation();
				// With no usable cachelocation the default from ResolveCacheLocation is stored
				// back into cachelocation, so later calls and the connection string see the same
				// path.
				if (StringUtil.wG(pqt)) {
					usesDefaultCacheLocation = true;
					pqt = ResolveCacheLocation();
					SetProperty("cachelocation", pqt);
				}
				// A directory gets cacheFileName appended: cachelocation C:\data becomes data
				// source=file:C:\data\cache.db.
				if (System.IO.Directory.Exists(pqt)) {

					pqt = pqt + "\\" + cacheFileName;
				}
				pqt = "data source=file:" + pqt;
			}
			return pqt;
		}

		private void ValidateLocation()
		{
			string value = GetLocation();

			// Raises ConnectionException when a location is given and StringUtil.Q rejects the
			// folder StringUtil.wb derives from it; Open and ResolveCacheLocation call this first
			// so a bad location fails before any setup.
			if (!StringUtil.wG(value)) {
				string folder = StringUtil.wb(value);

				if(!StringUtil.Q(folder)) {
					throw MessageFormatter.i("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { value });
				}
			}
		}

		/// <summary>
		/// Picks a default cache file: beside the location's folder when one is derived; otherwise
		/// a probe tries to create &lt;assembly name&gt;.db via FindFilePath, and when that fails
		/// or the assembly is in the global assembly cache, a fixed folder under the user's
		/// ApplicationData is used. Returns an empty string when even that fails.
		/// </summary>
		internal string ResolveCacheLocation()
		{
			ValidateLocation();
			string filepath = "";
			string location = GetLocation();

			string folder = StringUtil.wb(location);

			string datafolder1 = FindFilePath(GetLocation(), false);

			if (!StringUtil.wG(folder)) {
				return StringUtil.x(folder, cacheFileName);
			}
			if (!StringUtil.wG(datafolder1)) {
				StringUtil.x(datafolder1, cacheFileName);
			}

			// Default file name kept if reading the assembly name throws before f is reassigned.
			string f = "cache.db";
			bool canWrite = false;
			bool existed = false;
			FileStream fs = null;

				try {
					Assembly thisExe;
					thisExe = System.Reflection.Assembly.GetExecutingAssembly();

					f = thisExe.GetName().Name + ".db";
					if (!thisExe.GlobalAssemblyCache) {
						filepath = FindFilePath(f, true);
						existed = System.IO.File.Exists(filepath);
						// OpenOrCreate with read-write access is the probe: reaching the next line
						// is the only signal that the spot is writable.
						fs = System.IO.File.Open(filepath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						canWrite = true;
					}

				} catch (Exception) {
					;
				} finally {
					if (fs != null) {
						// The handle is closed before any delete, since File.Delete on Windows
						// fails on a file that is still open.
						fs.Close();
						try {
							// only the file that the probe made goes; an existing cache stays
							if (!existed) System.IO.File.Delete(filepath);
						} catch {;}
					}
				}

			// Reached only when the probe failed or was skipped; the folder is created here, but
			// the returned file is not.
			if (!canWrite) {
				try {
					string parentEvdeFenFolder = System.IO.Path.Combine(
						Environment.GetFolderPath(
							Environment.SpecialFolder.ApplicationData), "EvdeFen");
					filepath = System.IO.Path.Combine(parentEvdeFenFolder, f);

					if (!(Directory.Exists(parentEvdeFenFolder))) {
						Directory.CreateDirectory(parentEvdeFenFolder);
					}
				} catch (Exception) {
					filepath = "";
				}
			}
			return filepath;
		}

		public string GetCacheLocation()
		{
			string p_iv = GetProperty("cachelocation");
			p_iv = ResolveVirtualPath(p_iv);
			return p_iv;

		}

		/// <summary>
		/// Any parse failure gives false.
		/// </summary>
		private bool ParseBool(string hx)
		{
			bool result = false;
			try {
				result = BoolParser.I(hx);
			} catch (Exception) {
				;
			}
			return result;
		}

		/// <summary>
		/// Any parse failure gives hy.
		/// </summary>
		private int ParseIntOrDefault(string hx, int hy)
		{
			int result = hy;
			try {
				result = int.Parse(hx);
			} catch (Exception) {
				;
			}
			return result;
		}

		public bool UsesCacheMetadata()
		{
			return GetBoolProperty("cachemetadata", false);
		}

		public bool ReplacesInvalidDatesWithNull()
		{
			try {
				return GetBoolProperty("replaceinvaliddateswithnull", false);
			} catch (Exception) {
				;
			}
			return false;
		}

		public bool ConvertsDateTimeToGmt()
		{
			return GetBoolProperty("convertdatetimetogmt", false);
		}

		public bool IsDateTimeConvertedToGmt()
		{
			return ConvertsDateTimeToGmt();
		}


		/// <summary>
		/// Defaults to true when enablemultiplesyncs is unset; an unreadable value gives false
		/// through ParseBool.
		/// </summary>
		public bool AllowsMultipleSyncs()
		{
			string result = GetProperty("enablemultiplesyncs");
			bool flag = true;
			if (result != null && result.Length > 0) {
				flag = ParseBool(result);
			}

			return flag;
		}

		public string GetStoresUpperCase()
		{
			return properties.c("storesuppercaseidentifiers");
		}

		public string GetStoresLowerCase()
		{
			return properties.c("storeslowercaseidentifiers");
		}

		public string GetEnforcePrimaryKeys()
		{
			return properties.c("enforceprimarykeys");
		}

		public string GetCacheTransactionSize()
		{
			return properties.c("cachetransactionsize");
		}

		public string GetCacheCommandTimeout()
		{
			return properties.c("cachecommandtimeout");
		}

		/// <summary>
		/// 2000 when defaultcolumnsize is unset; AdjustColumnSize uses this for string columns
		/// without a positive size.
		/// </summary>
		public int GetDefaultColumnSize()
		{
			string value = properties.c("defaultcolumnsize");
			if (value == null || value.Length <= 0) {
				value = "2000";
			}

			return DataHelper.ParseInt(value);
		}

		public bool IsOffline()
		{
			return ParseBool(GetProperty("offline"));
		}

		internal ItemList<IPropertyMap> GetSchemaTables(string p_mi)
		{
			return GetSchemaForTable(p_mi);
		}

		/// <summary>
		/// Reads the property named by the global CatalogProperty setting, or 'catalog' when
		/// StringUtil.wG accepts that setting name, and upper-cases the result when
		/// UpperCaseIdentifiers is on.
		/// </summary>
		public string GetCatalogName()
		{
			string value;

			string property = OperationRegistry.ConnectionSettings.g("CatalogProperty");
			if (StringUtil.wG(property)) {
				value = GetProperty("catalog");
			} else {
				value = GetProperty(property);
			}
			if (StringUtil.wG(value)) {
				value = "";
			}
			if (UsesUpperCaseIdentifiers()) {
				value = value.ToUpper();
			}
			return value;
		}

		/// <summary>
		/// A profile schema from GetProfileSchema takes priority; otherwise the lookup mirrors
		/// GetCatalogName using SchemaProperty and 'schema'.
		/// </summary>
		public string GetSchemaName()
		{
			string value1 = GetProfileSchema();

			if (value1 == null || value1.Length <= 0) {
				string property = OperationRegistry.ConnectionSettings.g("SchemaProperty");
				if (StringUtil.wG(property)) {
					value1 = GetProperty("schema");
				} else {
					value1 = GetProperty(property);
				}
			}
			if (StringUtil.wG(value1)) {
				value1 = "";
			}
			if (UsesUpperCaseIdentifiers()) {
				value1 = value1.ToUpper();
			}
			return value1;
		}

		/// <summary>
		/// Only with the global AllowMultipleSchemas flag does this return schema, falling back to
		/// profile; without it the result is an empty string, which GetSchemaFiles tests to pick
		/// between the data location and the plain location.
		/// </summary>
		private string GetProfileSchema()
		{
			if (OperationRegistry.ConnectionSettings.k("AllowMultipleSchemas")) {
				string value = GetProperty("schema");
				if (value == null || value.Length <= 0) {
					value = GetProperty("profile");
				}
				return value;
			}
			return "";
		}

		/// <summary>
		/// Built once from the schema name, falling back to the built-in default name, and reused
		/// until ReleaseSession clears it.
		/// </summary>
		public LookupIndex GetSchemaProvider()
		{
			if (schemaIndex == null) {
				String value = GetSchemaName();
				if (StringUtil.wG(value)) {
					value = "QuickBooks";
				}
				schemaIndex = LookupIndex.v(value);
			}

			return schemaIndex;
		}

		/// <summary>
		/// 1 when verbosity is unset or StringUtil.t throws FileReadException; SetParameter
		/// compares message classes against this value.
		/// </summary>
		public int GetVerbosity()
		{
			int p_mv = 1;
			try {
				string hz = GetProperty("verbosity");
				if (!(hz == null || hz.Equals(""))) {
					p_mv = StringUtil.t(GetProperty("verbosity"), 1);
				}
			} catch (FileReadException) {
				p_mv = 1;
			}

			return p_mv;
		}

		public string GetMaxLogFileSize()
		{
			string p_mv = GetProperty("maxlogfilesize");
			return p_mv;
		}
		public MetadataCacheConnection() : this(null)
		{
		}

		/// <summary>
		/// Each instance gets a process-wide _userconnection number at construction; Open assigns
		/// another only when that property is missing by then.
		/// </summary>
		public MetadataCacheConnection(string servername)
		{
			edition = servername;

			this.StoreProperty("_userconnection", NextConnectionId());
		}

		/** Retrieves a unique string to distinguish a Connection from others
		 *  */

		private string NextConnectionId() {
			string result = "";
            object syncObject = default(object);
            bool syncLockTaken = false;
            try {
                Monitor.Enter(syncObject = SyncRoot, ref syncLockTaken);
                result = System.Convert.ToString(connectionCounter++);
            } finally {
				if (syncLockTaken) {
					Monitor.Exit(syncObject);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the same lock object for every name equal ignoring case, creating it on first
		/// request under SyncRoot.
		/// </summary>
		private object GetSchemaLock(string clause)
		{
			object result = default(object);
            string iv;
            object syncObject = default(object);
            bool syncLockTaken = false;
            try {
                Monitor.Enter(syncObject = SyncRoot, ref syncLockTaken);
                iv = clause.ToUpper();
                if (!SchemaLocks.ContainsKey(iv)) {
					SchemaLocks.e(iv, result = new object());
				} else {
					result = SchemaLocks.c(iv);
				}
            } finally {
				if (syncLockTaken) {
					Monitor.Exit(syncObject);
				}
			}

			return result;

		}

		public ItemList<IPropertyMap> GetTableSchema(string p_mi)
		{
			// Uses the PseudoColumns property as the pseudo-column filter.
			return GetTableSchema(p_mi, GetPseudoColumns());
		}

		public ItemList<IPropertyMap> GetTableSchema(string p_mi, string p_mv)
		{
			ItemList<IPropertyMap> cd = QuerySchema(p_mi, true);
			return FilterSchemaRows(p_mi, cd, p_mv);
		}

		/// <summary>
		/// Turns raw script info rows into column rows. Hidden columns are skipped before an
		/// ordinal is taken, so the emitted ordinals stay contiguous from 0.
		/// </summary>
		public ItemList<IPropertyMap> FilterSchemaRows(string p_mi, ItemList<IPropertyMap> cd, string p_mv)
		{
			ItemList<PseudoColumn> pseudo_cols = SchemaInfo.GetPseudoColumnsFor(p_mv, p_mi);

			ItemList<IPropertyMap> pnull = new ItemList<IPropertyMap>();
			ItemList<IPropertyMap> pnull1 = new ItemList<IPropertyMap>();
			int ordinal = 0;
			bool pfClient = ShouldNormalizeSchema();

			for (int l = 0; l < cd.I(); l++) {
				string value_0 = "false";

				IPropertyMap p = cd.W(l);
				string ztype = p.PX("info:type").ToUpper();

				// Only OUTPUT and DATA rows are kept, plus INPUT rows that match a pseudo column
				// from p_mv.
				if (!(ztype.Equals("OUTPUT") || ztype.Equals("DATA")) &&
					!(ztype.Equals("INPUT") && SchemaInfo.HasMatchingPseudoColumn(pseudo_cols, p))) {
					continue;
				}

				string p_hv = p.PX("info:name");

				// Names containing * are dropped unless p_mv is exactly '*=*', the value
				// GetPseudoColumnsFor passes.
				if (p_hv.Contains("*") && !"*=*".Equals(p_mv)) {
					continue;
				}

				// A trailing # marks a list column: 'Lines#' becomes 'Lines' with islist set to
				// true.
				if (p_hv.EndsWith("#")) {
					p_hv = TextHelper.K(p_hv, 0, p_hv.Length - 1);
					value_0 = "true";
				}

				string type = p.PX("info:datatype");
				if (type == null || type.Equals("")) {
					type = "string"; // default, needed for generic SQL
				}

				// Translate any ignored types to string.
				type = this.MapIgnoredType(type);

				bool pd = StringUtil.kO(p.PX("info:iskey"), false);
				bool ro = StringUtil.kO(p.PX("info:isreadonly"), false);

				string pa = p.PX("info:isnullable");
				string od = p.PX("info:description");
				if (od == null || od.Length <= 0) {
					od = p_hv;
				}
				string op = p.PX("info:properties");
				string ny = p.PX("info:columnsize");
				// The size is adjusted first because AdjustScale caps the scale against the
				// adjusted size.
				ny = AdjustColumnSize(ny, type);
				string np = p.PX("info:scale");
				np = AdjustScale(ny, np, type);
				string nm = p.PX("IsOwnedByDB");
				bool hdn = StringUtil.kO(p.PX("IsHidden"), false);

				// With normalizeschema on, a column is hidden when info:normalized is given and
				// StringUtil.kO yields false for it.
				if (!hdn && pfClient) {
					String normalized = p.PX("info:normalized");
					if (!(StringUtil.wG(normalized) || StringUtil.kO(normalized, true))) {
						hdn = true;
					}
				}

				if (hdn) {
					continue;
				}

				// p_mi is upper-cased in place, so every later row also carries the upper-cased
				// table name.
				if (UsesUpperCaseIdentifiers()) {
					p_mi = p_mi.ToUpper();
					p_hv = p_hv.ToUpper();
				}

				IPropertyMap t = SchemaInfo.BuildColumnRow(GetCatalogName(), GetSchemaName(), p_mi, p_hv, ny, ordinal++, type, pd, ro, pa, od, op, np, false, nm, hdn);
				t.Po("islist", value_0);
				t.Po("info:type", ztype);

				// Key columns are collected separately so the unique flag can be fixed after the
				// loop.
				if (pd) {
					pnull.Add(t);							// if key column, add its ordinal to unique constraint list
				}
				string value_1 = p.PX("info:other");
				if(value_1 != null) {
					t.Po("other", value_1);
				}
				string value_2 = p.PX("info:alias");
				if(value_2 != null) {
					t.Po("alias", value_2);
				}
				string value_3 = p.PX("info:required");
				if(value_3 != null) {
					t.Po("required", value_3);
				}
				string value_4 = p.PX("info:references");
				if(value_4 != null) {
					t.Po("references", value_4);
				}

				// Each name Pg returns for 'other:*' is copied onto the row with its value.
				string[] value_5 = p.Pg("other:*");
				for (int m = 0; m < value_5.Length; m++) {
					t.Po(value_5[m], p.PX(value_5[m]));
				}

				pnull1.Add(t);
			}

			// With two or more key columns no single column is unique, so each is marked
			// IsUnique=false; a single key column keeps what BuildColumnRow set.
			if (pnull.I() > 1) {
				foreach (IPropertyMap f in pnull) {
					f.Po("IsUnique", "false");
				}
			}

			return pnull1;
		}

		public ItemList<IPropertyMap> GetAllTableSchemas()
		{
			return GetSchemaOfType(LookupKind.Both);
		}

		public ItemList<IPropertyMap> QuerySchema(string ow, bool om)
		{
			IKeyReference ma = new IKeyReference();
			ma.l("@info", "1");
			return ExecuteSchemaQuery(GetSchemaPath(ow, om), ma, 1, ExecuteFlags.ResultsStructure);
		}

		public ItemList<IPropertyMap> QuerySchemaByName(string p_mv)
		{
			IKeyReference ma = new IKeyReference();
			ma.l("@info", "1");
			return ExecuteSchemaQuery(p_mv, ma, 1, ExecuteFlags.ResultsStructure);
		}

		/// <summary>
		/// fo is a one-element out flag: when the script file is missing, lu is set and a sys_data
		/// file exists, it becomes true and sys_data.rsd is returned; otherwise it becomes false
		/// and GetSchemaPath's path is returned.
		/// </summary>
		public string ResolveSchemaPath(string hq, bool lu, bool[] fo)
		{
			string file = hq + ".rsd";
			bool exists = StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file);
			if (!exists && lu && SchemaInfo.HasSystemDataFile(GetDataLocation(), GetSchemaProvider())) {
				fo[0] = true;	// custom
				return StringUtil.x(GetDataLocation(), "sys_data.rsd");
			}
			fo[0] = false; 		// standard
			return GetSchemaPath(hq, lu);
		}

		/// <summary>
		/// Reparses the statement from its text in two cases decided by its members; when the
		/// second reparse yields no tree, the parser's own error is thrown if it has one, else a
		/// FileReadException.
		/// </summary>
		public SqlStatement ParseQueryStatement(SqlStatement p_0)
		{
			if (p_0.A == null && !StringUtil.y(p_0.n())) {
				p_0 = SqlStatement.E(p_0.n());
			}

			if (p_0.e() != null && p_0.e().u != null) {
				p_0 = SqlStatement.E(p_0.Yg());
				if (p_0.A == null) {
					if (p_0.t() != null) {
						throw p_0.t();
					}
					throw new FileReadException("SQLParser", "The query could not be processed.");
				}
			}

			return p_0;
		}

		/// <summary>
		/// Clears and rebuilds the per-statement maps: each function column becomes a FunctionCall
		/// and each constant column keeps its token, both keyed by the upper-cased at.f.
		/// </summary>
		public void PrepareQuery(SqlStatement p_0)
		{
			functionCalls.Clear();
			constantTokens.Clear();

			ItemList<ColumnRef> types = null;
			string typename = "";

			if (p_0.e() != null) {
				types = p_0.e().adv;
				typename = p_0.e().adx;
			} else if (p_0.O() != null && p_0.O().r != null) {
				types = p_0.O().r.adv;
				typename = p_0.O().r.adx;
			}

			if (types != null) {
				ItemList<IPropertyMap> cd = null;

				foreach (ColumnRef at in types) {
					if (at is FunctionCall2) {
						// The target table's column schema is fetched at most once, and only when
						// a function column appears and a table name exists, so constant-only
						// queries trigger no schema lookup.
						if (cd == null && !StringUtil.wG(typename)) {
							cd = GetColumnSchema(typename, MetadataSchemaProvider.SearchMode.ResultColumns);
						}
						functionCalls.e(at.f.ToUpper(), FunctionCall.Create((FunctionCall2)at, functionRegistry, typename, cd));
					} else if (at.W == ColumnKind.Constant) {
						constantTokens.e(at.f.ToUpper(), at.w);
					}
				}
			}

			if(p_0.e() != null && p_0.e().V != null) {
				p_0.e().V.d(functionRegistry);
			}
		}

		public FunctionCall GetProcedure(string p_hv)
		{
			string iv = p_hv.ToUpper();
			if (functionCalls.ContainsKey(iv)) {
				return functionCalls.c(iv);
			}
			return null;
		}

		public SqlToken GetFunction(string p_hv)
		{
			string iv = p_hv.ToUpper();
			if(constantTokens.ContainsKey(iv)) {
				return constantTokens.c(iv);
			}
			return null;
		}



		/// <summary>
		/// A name that already contains a dot is used as given; otherwise .rsd or .mirorel is
		/// appended by dr, so ('Customers', true) gives &lt;data location&gt;/Customers.rsd.
		/// </summary>
		public string GetSchemaPath(string hv, bool dr)
		{
			if (hv.IndexOf('.') >= 0) {
				return CombinePaths(GetDataLocation(), hv);
			}
			return CombinePaths(GetDataLocation(), hv) + (dr ? ".rsd":".mirorel");
		}

		/// <summary>
		/// Drops one trailing '/' and a trailing 'db.rsc' from the base. A leading '/' on hv is
		/// concatenated directly ('C:/data' + '/sub/f' gives 'C:/data/sub/f'); otherwise '/' is
		/// inserted unless StringUtil.wG accepts the base, so 'C:/data' + 'Customers' gives
		/// 'C:/data/Customers'.
		/// </summary>
		public static string CombinePaths(string hf, string hv)
		{
			if (hf.EndsWith("/")) {
				hf = TextHelper.K(hf, 0, hf.Length - 1);
			}
			if (hf.EndsWith("db.rsc")) {
				hf = TextHelper.K(hf, 0, hf.Length - "db.rsc".Length);
			}
			if (hv.StartsWith("/")) {	// /path takes precedence over location
				return hf + hv;
			}
			if (!StringUtil.wG(hf)) {
				return hf + "/" + hv;
			}
			return hv;
		}

		internal void CreateSessionForLocation()
		{
			// use the location folder first, then its bin folder
			string p_iv = null;
			// p_iv stays null when no folder qualifies or anything throws; the ProviderHost is
			// still created.
			try {
				string reallocation = StringUtil.wb(GetLocation());
				if (!StringUtil.wG(reallocation)) {
					string parentfolder = StringUtil.x(reallocation, "bin");
					if (StringUtil.p(reallocation, "*.dll").Length > 0) {
						p_iv = reallocation;
					} else {
						if (StringUtil.wm(parentfolder)) {
							if (StringUtil.p(parentfolder, "*.dll").Length > 0) {
								p_iv = parentfolder;
							}
						}
					}
				}
			} catch (Exception) {
				;
			}

			requestSession = new ProviderHost(null, p_iv, GetTypeResolver());
		}

		/// <summary>
		/// Get/set dispatcher for a few properties: when p_0.a() is true the current value is
		/// returned, otherwise the incoming value is applied and an empty string returned.
		/// OAuthRefreshToken has no set branch here.
		/// </summary>
		internal string ResolveOAuthProperty(ConnectionConfig p_0)
		{
			if (p_0.a("Timeout")) {
				if(p_0.a()) {
					return StringUtil.wX(GetTimeout());
				} else {
					SetTimeout(p_0.D());
				}
			} else if (p_0.a("FlatProcedureResults")) {
				if(p_0.a()) {
					return IsFlatProcedureResults() ? "True":"False";
				} else {
					SetFlatProcedureResults(p_0.t());
				}
			} else if (p_0.a("OAuthRefreshToken")) {
				if(p_0.a()) {
					return GetProperty("OAuthRefreshToken");
				}
			} else if (p_0.a("OAuthAccessToken")) {
				if(p_0.a()) {
					return GetProperty("OAuthAccessToken");
				} else {
					StoreProperty("OAuthAccessToken", p_0.J());
				}
			}
			return "";
		}

		/// <summary>
		/// Does nothing unless replicationlogfolder is set. Opens
		/// &lt;folder&gt;/&lt;stamp&gt;.log.tmp for append, the stamp formatted
		/// yyyy_MM_dd_HH_mm_ss_fff; a failure to open is rethrown as FileReadException.
		/// </summary>
		public void BeginChangeSet(string p_mv, IDataTable p, bool zw)
		{
			if(!IsReplicationLogEnabled()) {
				return;
			}

			changeSetStamp = System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_fff");
			var path = GetStringProperty("replicationlogfolder", "");
			var dir = new IChannelToken(path);
			dir.W();
			var filename = StringUtil.x(path, changeSetStamp + ".log.tmp");
			try {
				changeLog = new StreamWriter(filename, true);
			} catch (Exception zn) {
				throw new FileReadException("fireBeginChangeSet", StringUtil.my(zn));
			}
		}

		/// <summary>
		/// zw selects the outcome: true renames the .tmp file to .log, false passes it to
		/// StringUtil.ww. Failures are logged at level 0, not thrown, and changeLog is cleared in
		/// either case so the next change set starts with no writer.
		/// </summary>
		public void EndChangeSet(string p_mv, bool zw)
		{
			if(!IsReplicationLogEnabled()) {
				return;
			}

			if(changeLog != null) {
				try {
					changeLog.Close();
					var filename1 = StringUtil.x(GetStringProperty("replicationlogfolder", ""), changeSetStamp + ".log.tmp");
					var filename2 = StringUtil.x(GetStringProperty("replicationlogfolder", ""), changeSetStamp + ".log");
					if (zw) {
						System.IO.File.Move(filename1, filename2);
					} else {
						StringUtil.ww(filename1);
					}
				} catch (Exception zn) {
					SetParameter("FireEndChangeSet: " + StringUtil.my(zn), 0);
				} finally {
					changeLog = null;
				}
			}
		}

		public void LogRowChange(string p_mv, IResultSet2 zl)
		{
			WriteUpsert(p_mv, zl);
		}

		public void LogRowInsert(string p_mv, IResultSet2 zl)
		{
			WriteUpsert(p_mv, zl);
		}

		/// <summary>
		/// Builds 'INSERT OR REPLACE INTO [table] (c1,c2) VALUES (v1,v2);' where row l of zl's
		/// schema table supplies ColumnName and SystemDataType for value l; LogRowChange and
		/// LogRowInsert both end here.
		/// </summary>
		private void WriteUpsert(string p_mv, IResultSet2 zl)
		{
			if(!IsReplicationLogEnabled()) {
				return;
			}

			if(changeLog != null) {
				TextBuilder cols = new TextBuilder();
				TextBuilder values = new TextBuilder();

				DataTable dt = zl.GetTable();

				for(int l = 0; l < dt.Rows.Count; l++) {
					if(l > 0) {
						values.PL(",");
						cols.PL(",");
					}

					DataRow dr = dt.Rows[l];
					cols.PL(dr["ColumnName"] as string);
					values.PL(FormatSqlValue(zl.GetValue(l), DataHelper.TypeToSchemaName(dr["SystemDataType"] as Type)));
				}

				try {
					changeLog.Write("INSERT OR REPLACE INTO [" + p_mv + "] (" + cols.ToString() + ") VALUES (" +
					values.ToString() + ");" + StringUtil.bgs);
				} catch (Exception zn) {
					throw new FileReadException("fireInsertOrUpdate", StringUtil.my(zn));
				}
			}
		}

		/// <summary>
		/// Uses only the first column of zl as the key: a string key 5 on table Items gives DELETE
		/// FROM [Items] WHERE Id='5'; when that column is Id.
		/// </summary>
		public void LogDelete(string p_mv, IResultSet2 zl)
		{
			if(!IsReplicationLogEnabled()) {
				return;
			}

			if(changeLog != null) {
				string tn = null;
				string value = null;

				DataRow dr = zl.GetTable().Rows[0];
				tn = dr["ColumnName"] as string;
				value = FormatSqlValue(zl.GetValue(0), DataHelper.TypeToSchemaName(dr["SystemDataType"] as Type));

				try {
					changeLog.Write("DELETE FROM [" + p_mv + "] WHERE " + tn + "=" + value + ";" + StringUtil.bgs);
				} catch (Exception ex) {
					throw new FileReadException("fireDelete", StringUtil.my(ex));
				}
			}
		}

		/// <summary>
		/// Only message class 3 is written, as the raw value followed by ';'.
		/// </summary>
		public void LogInfo(int enzi, string value)
		{
			if (enzi != 3) {
				return;
			}
			if(changeLog != null && IsReplicationLogEnabled()) {
				try {
					changeLog.Write(value + ";" + StringUtil.bgs);
				} catch (Exception mg) {
					throw new FileReadException("fireInfo", StringUtil.my(mg));
				}
			}
		}

		/// <summary>
		/// null becomes NULL; a value TextHelper.W matches to NULL stays bare; a value
		/// StringUtil.wG accepts becomes ''. Otherwise booleans become 1 or 0, datetimes are
		/// reformatted and quoted, strings are quoted by QuoteSqlString, and any other type is
		/// written as its ToString text.
		/// </summary>
		private string FormatSqlValue(object p_mi, string jy)
		{
			string result = "";
			if (p_mi == null) {
				result = "NULL";
			} else {
				result = p_mi.ToString();
			}
			if (!StringUtil.wG(result) && !TextHelper.W(result, "NULL")) {
				if (StringUtil.wG(jy)) {
					jy = "string";
				} else {
					jy = jy.ToLower();
				}
				if (jy.Equals("boolean")) {
					if(result.ToLower().Equals("true"))	{
						result = "1";
					} else if(result.ToLower().Equals("false")) {
						result = "0";
					}
				} else if (jy.Equals("datetime")) {
					try {
						bool flag = false;
						// A trailing Z is passed to DateFormatHelper.Q as a flag before the
						// reformatted value is quoted.
						if(result.EndsWith("Z"))	{
							flag = true;
						}
						result = QuoteSqlString(DateFormatHelper.Q(result, flag, true).Rg(""));
					} catch (Exception ax) {
						throw new FileReadException("normalizeValue", StringUtil.my(ax));
					}
				}
				else if (jy.Equals("string")) {
					result = QuoteSqlString(result);
				}
			} else if (StringUtil.wG(result)) {
				result = "''";
			}
			return result;
		}

		/// <summary>
		/// Writes runs of ordinary characters in single quotes and each tab, newline, carriage
		/// return, quote or semicolon as its own hex literal, joined with ||; it's becomes 'it' ||
		/// x'27' || 's', so no quote or semicolon appears inside a quoted run.
		/// </summary>
		private string QuoteSqlString(string value)
		{
			string text = "||";
			string result = "";
			bool flag = false;
			for (int l = 0; l < value.Length; l++) {
				char c = value[l];
				switch (c) {
					case '\t':
					case '\n':
					case '\r':
					case '\'':
					case ';':
						if (flag) {
							result += "' ";
							flag = false;
						}
						if (result.Length > 0) {
							result = result + text + " ";
						}

						result = result + ToHexLiteral(c) + " ";
						break;
					default:
						if (!flag) {
							if (result.Length > 0) {
								result = result + text + " ";
							}

							result += "'";
							flag = true;
						}

						result += c;
						break;
				}
			}
			if (flag) {
				result += "'";
			}

			return result;
		}

		/// <summary>
		/// The cast keeps only the low eight bits, then two upper-case hex digits follow: a newline
		/// gives x'0A'.
		/// </summary>
		private string ToHexLiteral(char c)
		{
			byte b = (byte)c;
			return "x'" + HexDigits[b >> 4 & 0xF] + HexDigits[b & 0xF] + "'";
		}

		private static char[] HexDigits = new char[]
				{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};

		public void Disconnect()
		{
			Close();
		}

		protected internal bool IsRsdSchema(string p_mi)
		{
			// GetExtension lower-cases, so '.RSD' also counts.
			return GetExtension(p_mi).Equals(".rsd");
		}

		#region Procedures

		public ItemList<IPropertyMap> GetViews(string ow)
		{
			return GetSchemaByTypeOptions(LookupKind.View, ow, false, false);
		}

		#endregion
		#region Tables

		public ItemList<IPropertyMap> GetTables(string p_mv)
		{
			return GetSchemaByTypeOptions(LookupKind.Table, p_mv, false, false);
		}

		public void TestConnection()
		{
			// Returns at once when td is set.
			if(td != null) {
				return;
			}

			// sys_connect runs with NoResults, which makes ExecuteRequest pass every connection
			// property as a parameter; an override registered in OverrideOperationTypes for the
			// path runs instead of the file. Without sys_connect error 600 is raised.
			string file = "sys_connect.rsd";
			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file)) {
				string hdlPath = StringUtil.x(GetDataLocation(), file);
				ISessionContext hdl = null;
				if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(hdlPath)) {
					hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(hdlPath));
				}
				if (hdl == null) {
					ExecuteSchemaQuery(hdlPath, null, 0, ExecuteFlags.NoResults);
				}
				else {
					ExecuteSchemaQueryObject(hdl, null, 0, ExecuteFlags.NoResults);
				}
			} else {
				throw MessageFormatter.i("600", "This provider does not support testing connections.", new object[0]);
			}
		}

		private string GetExtension(string hv)
		{
			string result = null;

			result = GetRawExtension(hv);
			return result != null ? result.ToLower() : result;
		}

		/// <summary>
		/// Returns the text from the last dot inclusive and '' without a dot: 'a.b.RSD' gives
		/// '.RSD'.
		/// </summary>
		private string GetRawExtension(string hv)
		{
			if (hv == null) {
				return null;
			}
			int num = hv.LastIndexOf('.');
			if (num == -1) {
				return "";
			}

			return TextHelper.K(hv, num, hv.Length);
		}

		private bool IsReplicationLogEnabled()
		{
			bool flag = false;
			try {
				flag = !StringUtil.wG(GetStringProperty("replicationlogfolder", ""));
			} catch (Exception) {
				;
			}
			return flag;
		}

		/// <summary>
		/// Only lower-cases the key; an unset or empty value, or any exception while reading it,
		/// gives pfl.
		/// </summary>
		public bool GetBoolProperty(string pmi, bool pfl)
		{
			try {
				string val = properties.c(pmi.ToLower());
				return val == null || val.Length <= 0 ? pfl : BoolParser.I(val);
			} catch (Exception) {
				return pfl;
			}
		}

		public string GetStringProperty(string pmi, string pmv)
		{
			// Only null falls back to pmv; an empty string is returned as stored.
			string val = properties.c(pmi.ToLower());
			return val == null ? pmv : val;
		}

		public string GetGlobalSetting(string p_mi)
		{
			string value1 = OperationRegistry.ConnectionSettings.g(p_mi);
			return value1;
		}

		public ItemList<string> GetPropertyNames()
		{
			ItemList<string> pnull = new ItemList<string>();
			KeyIterator ps = properties.W();

			while (ps.Pr()) {
				string p_hv = (string) ps.Ph();
				pnull.Add(p_hv);
			}

			return pnull;
		}

		/// <summary>
		/// Refreshes OAuth when the flag calls for it and hands the parameters to requestState
		/// before running the request; ExecuteSchemaQueryObject follows the same order for a
		/// session context.
		/// </summary>
		public ItemList<IPropertyMap> ExecuteSchemaQuery(string zservice, IKeyReference zparams, int zRQP, ExecuteFlags p_5)
		{
			this.RefreshOAuthToken(p_5);

			if (requestState != null) {
				requestState.SetParameters(zparams);
			}

			return ExecuteRequest(zservice, zparams, zRQP, p_5);
		}

		public ItemList<IPropertyMap> ExecuteSchemaQueryObject(ISessionContext hdl, IKeyReference hdlParams, int zRQP, ExecuteFlags enpa)
		{
			this.RefreshOAuthToken(enpa);

			if (requestState != null) {
				requestState.SetParameters(hdlParams);
			}

			return ExecuteRequest(hdl, hdlParams, zRQP, enpa);
		}

		/// <summary>
		/// Skips the refresh for ResultsStructure and Login, and for GetMetadata unless
		/// UseOAuthForSchemaQuery is set; otherwise, when oAuthManager exists and OAuth applies,
		/// the token is ensured and the persisted token fields are logged at level 5 with secrets
		/// masked.
		/// </summary>
		private void RefreshOAuthToken(ExecuteFlags enpa)
		{
			bool useOAuthForSchemaQuery = OperationRegistry.ConnectionSettings.k("UseOAuthForSchemaQuery");

			bool isGetMetadata = enpa == ExecuteFlags.GetMetadata;
			bool isGetResultsStructure = enpa == ExecuteFlags.ResultsStructure;
			bool isLogin = enpa == ExecuteFlags.Login;

			bool ignoreRQP = isGetResultsStructure || (isGetMetadata && !useOAuthForSchemaQuery) || isLogin;

			if (!(ignoreRQP) && oAuthManager != null && oAuthManager.ShouldUseOAuth()) {
				oAuthManager.EnsureAccessToken();

				SetParameter("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], "
				+ "_persist_token_timestamp: [" + GetProperty("_persist_token_timestamp")
				+ "], _persist_oauthexpiresin: ["
				+ GetProperty("_persist_oauthexpiresin")
				+ "], _persist_oauthrefreshtoken: [*****]", 5);
			}
		}

		/// <summary>
		/// Runs one script or session context on requestSession and returns the collected rows:
		/// open if needed, reset, install a CacheWriter, register resolvers, set the HTTP method,
		/// apply parameters and pseudo properties, execute, optionally filter client-side, and
		/// reset again so no request state carries into the next call.
		/// </summary>
		internal ItemList<IPropertyMap> ExecuteRequest(object zservice, IKeyReference zparams, int zRQP, ExecuteFlags p_5)
		{
			bool zRecordOnly = false;

			if (zparams == null) {
				zparams = new IKeyReference();
			}


			if(requestSession == null) {
				Open();
			}

			requestSession.Reset();
			((ProviderBridge)requestSession.GetSession()).B().responseOptions.i = true;
			((ProviderBridge)requestSession.GetSession()).B().responseOptions.y = true;

			#region OnConnectionInit

			pageStartTicks = Clock.c();
			if (zparams.Contains("@info")) {
				// Any @info parameter, such as the one QuerySchema adds, makes the writer
				// record-only.
				zRecordOnly = true;
			}

			CacheWriter cq = new CacheWriter(requestSession.GetSession(), zRecordOnly);
			requestSession.SetFilter(cq);

			if (properties != null) {
				// With NoResults every property is copied into zparams, overwriting any same-named
				// entry the caller passed.
				if (p_5 == ExecuteFlags.NoResults) {
					// For login, need to add any connection properties as parameters to log in.

					IPropertyMap zinputs = requestSession.GetDataService();
					zinputs.Pu(requestSession.GetProvider());
					KeyIterator ps = properties.W();
					while (ps.Pr()) {
						string p_hv = (string) ps.Ph();
						zparams.l(p_hv, properties.c(p_hv));
					}
				}

				// The resolver array is sized exactly: the first pass counts, the second fills
				// CacheSettingsProvider first, then requestState, executionHandler and
				// resultHandler in that order, so both passes must test the same fields.
				IStringResolver[] qys = null;
				int c = 1;
				if (requestState != null) {
					SqlStatement r = requestState.GetCommand();
					if (r.YB() != null) {
						// A statement where r.YB() is non-null marks hasPassthroughQuery for the
						// rest of the connection's life.
						hasPassthroughQuery = true;
					}
					c++;
				}
				if (executionHandler != null) {
					c++;
				}
				if (resultHandler != null) {
					c++;
				}

				qys = new IStringResolver[c];

				c = 0;
				qys[c++] = new CacheSettingsProvider(this);

				if (requestState != null) {
					qys[c++] = requestState;
				}
				if (executionHandler != null) {
					qys[c++] = executionHandler;
				}
				if (resultHandler != null) {
					qys[c++] = resultHandler;
				}

				requestSession.RegisterBindings(qys);
			}

			// 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED; any other value sets no method.
			switch (zRQP) {
				case 0:
					zparams.l("@x-http-method", "GET");
					break;
				case 1:
					zparams.l("@x-http-method", "POST");
					break;
				case 2:
					zparams.l("@x-http-method", "MERGE");
					break;
				case 3:
					zparams.l("@x-http-method", "DELETE");
					break;
				case 4:
					zparams.l("@x-http-method", "GETDELETED");
					break;
			}

			requestSession.ApplySettings(zparams);

			KeyIterator _ps = properties.W();

			// Add pseudo fields to inputs.
			((DataServiceAdapter)requestSession.GetProvider()).t(true);
			while (_ps.Pr()) {
				string p_hv = (string) _ps.Ph();
				if(p_hv.ToLower().StartsWith("pseudo:")) {
					// A property named 'pseudo:Region' sets input Region to that property's value.
					string p_mv = TextHelper.t(p_hv, "pseudo:".Length);
					requestSession.GetProvider().Po(p_mv, properties.c(p_hv));
				}
			}

			// For result queries the predicate r.e().V is evaluated with functionRegistry first: a
			// result of false sets index 2 and, unless ResultsIncludeSchema is configured, returns
			// an empty list without calling the service; a result of true drops the predicate
			// before execution.
			if (p_5 == ExecuteFlags.GetResults && requestState != null) {

				SqlStatement r = requestState.GetCommand();

				if (r.e() != null && r.e().V != null) {
					object yn = r.e().V.b(functionRegistry);
					if (yn != null) {
						if (yn.Equals(false)) {
							requestState.SetIndex(2);

							// Response processing structure we always want, so only return null if user not asking for results
							if (OperationRegistry.ConnectionSettings.I("ResultsIncludeSchema", null) == null) {
								return new ItemList<IPropertyMap>();
							}
						} else if (yn.Equals(true)) {
							r.e().V = null;
						}
					}
				}

				// Column definitions from r.W() are pushed as repeated '#' inputs, one set of
				// columnname#, datatype# and the rest per column.
				if(r.W() != null) {
					IPropertyMap inputs = requestSession.GetProvider();
					((DataServiceAdapter)inputs).t(true);
					foreach (ColumnDef column in r.W().V) {
						inputs.Po("columnname#", column.C);
						inputs.Po("datatype#", column.i);
						inputs.Po("rsbdatatype#", column.n());
						inputs.Po("iskey#", "" + column.Y);
						inputs.Po("columnsize#", column.d ?? "");
						inputs.Po("isnullable#", "" + column.V);
						inputs.Po("columndefault#", column.e ?? "");
						inputs.Po("autoincrement#", column.Q ?? "");
					}
				}
			}

			if (zservice is ISessionContext) {
				requestSession.Execute((ISessionContext)zservice);
			} else {
				string op = (string)zservice;
				// A MethodStatus call, or a string StringUtil.Q accepts, runs as a script
				// directly.
				if (p_5 == ExecuteFlags.MethodStatus || StringUtil.Q(op)) {
					RunScript(op);
				} else {
					// Otherwise the name is turned into a script file name and an alternate name;
					// a file in the data location wins, then an embedded alternate from the schema
					// provider, and with neither the call fails with 'Invalid object name',
					// prefixed by the profile schema when set, such as 'Sales.Invoices'.
					string fb = FindFilePath(GetDataLocation(), false);
					string rsd = StringUtil.D(requestSession.GetSession(), op);
					string ua = StringUtil.W(requestSession.GetSession(), op); // name of service alternative

					string rsdPath = StringUtil.x(fb, rsd);
					if (StringUtil.Q(rsdPath)) {
						RunScript(rsdPath);
					} else {
						string alternate = GetSchemaProvider().B(rsd);
						if (StringUtil.wG(alternate)) {
							string stmt = ua;
							string scm = GetProfileSchema();
							if (scm != null && scm.Length > 0) {
								stmt = scm + "." + stmt;
							}

							throw MessageFormatter.i("ConnectionException", "Invalid object name '{0}'.", new object[] { stmt });
						}
						RunAlternateScript(alternate, rsd, fb);
					}
				}
			}

			lastRecord = cq.GetRecord();

			ItemList<IPropertyMap> cd = cq.GetEntries();

			// Client-side filtering applies only to GET calls on a string service, when the last
			// row's filter@client and requestState's Table value both pass the StringUtil.wG
			// check.
			if(zRQP == 0 /* GET */) {
				if(cd.I() > 0) {
					string m = cd.W(cd.I()-1).PX("filter@client");
					bool hlm = !(StringUtil.wG(m) || StringUtil.wG(requestState.GetValue("Table")));

					if (hlm && zservice is string) {
						try {
							cd = FilterOnClient(cd, zparams, (string)zservice);
						} catch (Exception) {
							throw;
						}
					}
				}
			}

			cq.Release();
			requestSession.Reset();

			// Reset on every call; only GetResults calls can set it.
			rowLimitExceeded = false;
			if (rowLimit != -1 && cd.I() > rowLimit && p_5 == ExecuteFlags.GetResults) {
				rowLimitExceeded = true;
			}

			return cd;

			#endregion
		}

		/// <summary>
		/// Opens a throwaway connection to back a temporary database session and filters the rows
		/// through it; the throwaway session is released in finally.
		/// </summary>
		private ItemList<IPropertyMap> FilterOnClient(ItemList<IPropertyMap> cd, IKeyReference zparams, string zservice)
		{
			MetadataCacheConnection tmpConnection = new MetadataCacheConnection();
			try {
				tmpConnection.Open();

				if (zparams == null) {
					zparams = new IKeyReference();
				}

				ProviderHost hostTemp = new ProviderHost(null, null, GetTypeResolver());
				hostTemp.RegisterBindings(new CacheSettingsProvider[] { new CacheSettingsProvider(tmpConnection) });
				TempDatabase tempClient = new TempDatabase(hostTemp.GetSession());

				SourceMapping _pagerequest = new SourceMapping();
				_pagerequest.Location = cd.W(cd.I()-1).PX("rows@next");
				if (_pagerequest.Location == null) {
					_pagerequest.Location = "";
				}

				zparams.l("rows@next", _pagerequest.Location);
				_pagerequest.Mapping = zparams;
				_pagerequest.Alias = zservice;
				_pagerequest.Owner = requestState;

				ItemList<IPropertyMap> tiePage =
					ApplyClientFilter(cd, tempClient, requestState.GetValue("Table"));
				// When filtering leaves nothing but a rows@next token exists, the next page is
				// fetched instead, so the caller does not get an empty page while more data
				// remains; FetchPage then also updates pendingPage and requestState.
				if ((tiePage == null || tiePage.I() == 0)
								&& !StringUtil.wG(_pagerequest.Location)) {
					tiePage = FetchPage(_pagerequest);
				}

				return tiePage;

			} finally {
				tmpConnection.ReleaseSession();
			}

		}

		/// <summary>
		/// vcQH.O receives the rows, the table's column schema, the table name, the last row's
		/// filter@client text and CacheDatabase's connection manager, so CacheDatabase must be set,
		/// which Open does only when a cache connection string resolves.
		/// </summary>
		private ItemList<IPropertyMap> ApplyClientFilter(ItemList<IPropertyMap> cd, TempDatabase vcQH, string p_mv)
		{
			cd = vcQH.O(cd, GetSchemaForTable(p_mv), p_mv, cd.W(cd.I() - 1).PX("filter@client"), CacheDatabase.GetConnectionManager());
			vcQH.j(p_mv);
			return cd;
		}

		/// <summary>
		/// Runs an embedded alternate script, pointing its response options at the connection's
		/// location first.
		/// </summary>
		private void RunAlternateScript(string hdlFileName, string hdlName, string fb)
		{
			IDocumentModel crui1 = requestSession.GetSession();
			RequestContext igph = ((ProviderBridge)crui1).B();

			ScriptFileEntry gb8 = new ScriptFileEntry(null);
			igph.GetResponseOptions().j = true;
			igph.GetResponseOptions().F = GetLocation();
			gb8.v(fb, hdlName, hdlFileName, null, null);
			gb8.e(igph);
		}

		private void RunScript(string rsd)
		{
			IDocumentModel vcQH = requestSession.GetSession();
			((ProviderBridge)vcQH).c(rsd);
		}

		#endregion

		/// <summary>
		/// Resets the next page request.
		/// </summary>
		public void ClearPendingPage()
		{
			pendingPage = null;
		}

		/// <summary>
		/// true gives the cache-key form that becomes connectionHash.
		/// </summary>
		internal string GetConnectionString(bool p_mi)
		{
			return BuildConnectionString(p_mi, false);
		}

		/// <summary>
		/// Keys are sorted so equal property sets always yield the same string and the same cache
		/// key. Empty values and connectionobject are skipped; in key mode (p_mi) names starting
		/// with '_' such as _userconnection and non-key properties are skipped too, so per-instance
		/// ids do not split the cache.
		/// </summary>
		internal string BuildConnectionString(bool p_mi, bool hv)
		{
			TextBuilder p_ng = new TextBuilder();
			LineItemList henrys = new LineItemList();
			KeyIterator ps = properties.W();

			while (ps.Pr()) {
				string p_hv = (string) ps.Ph();
				henrys.Add(p_hv);
			}

			henrys.Sort();

			for (int l = 0; l < henrys.U(); l++) {
				string hz = (string) henrys.J(l);

				string p_mv = properties.c(hz);

				if (p_mv.Equals("") || hz.Equals(ConnectionObjectKey)) {
					continue;
				}

				if (p_mi && hz.StartsWith("_")) {
					continue;
				}

				if (p_mi && IsCacheKeyProperty(hz) == false) {
					continue;
				}

				// hv passes each value through StringUtil.kE, the form OpenConnection logs.
				if (hv) {
					p_mv = StringUtil.kE(hz, p_mv);
				}

				if (hz.ToLower().Equals("cacheconnection")) {
					p_mv = StringUtil.mh(p_mv);
				}

				// Values are wrapped in double quotes with inner quotes doubled: a"b is written as
				// "a""b".
				p_mv = "\"" + p_mv.Replace("\"", "\"\"") + "\"";

				if (p_ng.K() > 0) {
					p_ng.PL(";");
				}

				p_ng.PL(StringUtil.kt("{0}={1}", new string[] { hz , p_mv }));
			}

			return p_ng.ToString();
		}

		/// <summary>
		/// Schedules a next page only when the last row has a non-empty rows@next that differs from
		/// the pending location; a repeated token clears pendingPage, which ends paging instead of
		/// fetching the same page again. The token is also written into zparams, which the new
		/// request shares.
		/// </summary>
		public void SetNextPage(IPropertyMap zlastBlock, IKeyReference zparams, string zservice, QueryProvider zinfo)
		{
			string op = zlastBlock.PX("rows@next");
			if (op != null && !op.Equals("") && (pendingPage == null || !op.Equals(pendingPage.Location))) {
				zparams.l("rows@next", op);
				SourceMapping fb = new SourceMapping();
				fb.Location = op;
				fb.Mapping = zparams;
				fb.Owner = zinfo;
				fb.Alias = zservice;
				pendingPage = fb;
			} else {
				pendingPage = null;
			}
		}

		#region Table Schema

		public ItemList<IPropertyMap> GetSchemaByType(LookupKind yn, string p_hv)
		{
			return GetSchemaByTypeOptions(yn, p_hv, false, false);
		}

		/// <summary>
		/// Chains to LoadSchema with logging on and both sources (value 3); fm becomes rawRows and
		/// dk becomes includeHidden.
		/// </summary>
		public ItemList<IPropertyMap> GetSchemaByTypeOptions(LookupKind yn, string p_mi, bool fm, bool dk)
		{
			return GetSchemaWithOptions(yn, p_mi, fm, true, dk);
		}

		public ItemList<IPropertyMap> GetSchemaWithOptions(LookupKind yn, string p_mi, bool fm, bool dk, bool of)
		{
			return LoadSchema(yn, p_mi, fm, dk, of, 3);
		}

		/// <summary>
		/// Lists tables or views, optionally for one name, while holding the static SyncRoot. Bit 1
		/// of sources reads schema files and embedded schemas through GetTablesMatching; bit 2 runs
		/// sys_tables.rsd or sys_views.rsd. Every row found is cached, hidden ones included; hidden
		/// rows are returned only with includeHidden.
		/// </summary>
		public ItemList<IPropertyMap> LoadSchema(LookupKind yn, string p_hv, bool rawRows, bool logQuery, bool includeHidden, int sources)
		{
			object syncObject = default(object);
			bool syncLockTaken = false;
			try {
                Monitor.Enter(syncObject = SyncRoot, ref syncLockTaken);
                TextBuilder y = new TextBuilder();
                y.PL(MessageCatalog.FormatMessage("Executed table schema query: Table Pattern: [{0}], ", new object[] { p_hv }));
                long timeinms = Clock.c();
                // flag marks a name filter, which also limits the output to one row.
                bool flag = !StringUtil.wG(p_hv);

                ItemList<IPropertyMap> cd = new ItemList<IPropertyMap>();
                try {
                    IKeyReference oam9 = new IKeyReference();
                    ItemList<IPropertyMap> keep = new ItemList<IPropertyMap>();
                    List<string> neeta = new List<string>();

                    // A cache hit for the exact name skips both sources; a hidden hit without
                    // includeHidden leaves keep empty, so the sources run again.
                    IPropertyMap any = this.GetCachedTable(connectionHash, p_hv, yn, schemaCacheDuration);
                    if (any != null) {
                        bool value = BoolParser.I(any.PX("IsHidden"));
                        if (!(value && !includeHidden)) {
                            keep.Add(any);
                            neeta.Add(p_hv.ToUpper());
                        }
                    }

                    if (keep.I() <= 0) {

                        string SYS_RSD = "";
                        string sys_MODEL = "";
                        if (yn == LookupKind.View) {
                            SYS_RSD = "sys_views.rsd";
                            sys_MODEL = "sys_views";
                        } else {
                            SYS_RSD = "sys_tables.rsd";
                            sys_MODEL = "sys_tables";
                        }

                        bool hasSysValues = false;
                        if ((sources & /* schema files */ 1) > 0) {
                            ItemList<IPropertyMap> z77 = GetTablesMatching(yn, p_hv);

                            foreach (IPropertyMap p9 in z77) {
                                string table = p9.PX("TableName");
                                bool value = BoolParser.I(p9.PX("IsHidden"));

                                CacheTable(connectionHash, table, p9, yn, schemaCacheDuration);

                                if (!value || includeHidden) {
                                    if (table != null && table.Length > 0) {
                                        keep.Add(p9);
                                        neeta.Add(table.ToUpper());
                                    }
                                }
                            }

                            // With a name filter, a match among the files suppresses the sys
                            // script.
                            if (flag)
                                hasSysValues = neeta.Count > 0;
                        }

                        if ((sources & /* sys script */ 2) > 0) {
                            if (!hasSysValues && (StringUtil.Q(StringUtil.x(GetDataLocation(), SYS_RSD))
                                || GetSchemaProvider().J(SYS_RSD))) {
                                string path = StringUtil.x(GetDataLocation(), SYS_RSD);

                                if (flag) {
                                    oam9.l("TableName", p_hv);
                                }

                                ItemList<IPropertyMap> cd2 = null;
                                DatabaseClient ms7 = null;

                                try {
                                    // Cached result
                                    if (UsesCacheMetadata()) {
                                        // CreateCacheClient returns null on failure;
                                        // ReadCachedRows then returns null and the live query
                                        // runs.
                                        ms7 = CreateCacheClient(GetCacheProvider(), GetCacheConnectionString());
                                        try {
                                            cd2 = ReadCachedRows(ms7, sys_MODEL, p_hv);
                                        } catch (Exception) {
                                            cd2 = null;
                                        }
                                    }

                                    // Live result
                                    if (cd2 == null || cd2.I() < 1) {
                                        ISessionContext hdl = null;
                                        if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
                                            hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
                                        }
                                        if (hdl == null) {
                                            // The live query uses GET with the optional TableName
                                            // filter, or an override registered for the script
                                            // path.
                                            cd2 = ExecuteSchemaQuery(path, oam9, 0, ExecuteFlags.GetMetadata);
                                        }
                                        else {
                                            cd2 = ExecuteSchemaQueryObject(hdl, oam9, 0, ExecuteFlags.GetMetadata);
                                        }

                                        // Cache
                                        if (UsesCacheMetadata()) {
                                            try {
                                                // Live rows are written to the metadata cache only
                                                // after a miss; a failure to cache is ignored.
                                                WriteCachedRows(ms7, sys_MODEL, cd2);
                                            } catch (Exception) {
                                                ;
                                            }
                                        }
                                    }
                                } finally {
                                    CloseClient(ms7);
                                }

                                foreach (IPropertyMap p10 in cd2) {
                                    string table = p10.PX("TableName");

                                    // Script rows whose upper-cased name is already collected are
                                    // skipped, so file-based definitions take precedence over
                                    // script rows.
                                    if (table != null
                                        && table.Length > 0
                                        && !neeta.Contains(table.ToUpper())) {
                                        string table_orig = p10.PX("TableName");
                                        bool value = BoolParser.I(p10.PX("IsHidden"));

                                        CacheTable(connectionHash, table, p10, yn, schemaCacheDuration);

                                        if (!value || includeHidden) {
                                            neeta.Add(table_orig);
                                            keep.Add(p10);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // SortTables defaults to true; rows are emitted in neeta order, so sorting
                    // neeta orders the output.
                    if (OperationRegistry.ConnectionSettings.R("SortTables", true)) {
                        if (neeta.Count > 1) {
                            neeta.Sort();
                        }
                    }

                    string tableNameKey = "TableName";
                    // For each name in order, the first kept row whose TableName StringUtil.kh
                    // matches is emitted, raw or built by SchemaInfo.CreateTableRow.
                    foreach (string t8 in neeta) {
                        foreach (IPropertyMap p11 in keep) {
                            string c = p11.PX(tableNameKey);

                            if (StringUtil.kh(c, t8)) {
                                if (flag && !StringUtil.kh(c, p_hv))
                                    continue;

                                if (rawRows) {
                                    cd.Add(p11);
                                } else {

                                    string scm = GetSchemaName();
                                    if (UsesUpperCaseIdentifiers()) {
                                        if (c != null) {
                                            c = c.ToUpper();
                                        }
                                        if (scm != null) {
                                            scm = scm.ToUpper();
                                        }
                                    }
                                    IPropertyMap tx = SchemaInfo.CreateTableRow(GetCatalogName(), scm, c, yn, p11.PX("Properties"));
                                    cd.Add(tx);
                                }

                                break;
                            }
                        }

                        // With a name filter, output stops after the first emitted row.
                        if (flag && cd.I() > 0)
                            break;
                    }
                } catch (Exception e2) {
                    y.PL(MessageCatalog.FormatMessage("Error: {0}", new object[] { StringUtil.my(e2) }));
                    // The error is logged at level 0 only when logQuery, and then rethrown.
                    if (logQuery) {
                        SetParameter(y.ToString(), 0);
                    }
                    throw e2;
                }
                long timediff = Clock.c();
                y.PL(MessageCatalog.FormatMessage("Success: {0} results ({1} ms)", new object[] { cd.I(), (timediff - timeinms) }));
                if (logQuery) {
                    SetParameter(y.ToString(), 1);
                }
                return cd;
            } finally {
				if (syncLockTaken) {
					Monitor.Exit(syncObject);
				}
			}
		}

		public ItemList<IPropertyMap> GetSchemaOfType(LookupKind yn)
		{
			return GetTablesMatching(yn, null);
		}

		/// <summary>
		/// Gets the list of available tables, views or procedures. Always populates TABLE_NAME field.
		/// </summary>
		/// <param name="yn">Returned type: Both, Table or View.</param>
		/// <param name="p_0">Optional table name filter.</param>
		/// <returns>List of available tables.</returns>
		public ItemList<IPropertyMap> GetTablesMatching(LookupKind yn, string p_0)
		{
			bool phn = yn != LookupKind.Both;

			ItemList<string> nh6 = new ItemList<string>();
			ItemList<IPropertyMap> vf8 = new ItemList<IPropertyMap>();
			ItemList<IPropertyMap> vf9 = new ItemList<IPropertyMap>();

			// Without a location no files are scanned and only embedded schemas can appear.
			if (GetLocation() != null && GetLocation() != "")
				vf9 = GetSchemaFiles();

			// Filter by method and enforce only one of each name
			bool mh1 = false;
			bool flag = !StringUtil.wG(p_0);
			int l = 0;
			for (int c = vf9.I(); l < c; l++) {
				IPropertyMap abg = vf9.W(l);
				string hdlname = GetBaseName(abg.PX("mirorel:filename"));

				if (flag && !hdlname.ToLower().Equals(p_0.ToLower())) {
					continue;
				}

				if (hdlname != null && UsesUpperCaseIdentifiers()) {
					hdlname = hdlname.ToUpper();
				}
				bool sef = IsRsdSchema(abg.PX("mirorel:filename"));

				if (phn && sef) {
					LookupKind met = ParseMethods(abg.PX("mirorel:methods"));
					IPropertyMap zyn = RowFactory.N();
					if (yn == met) {
						nh6.Add(hdlname.ToUpper());

						zyn.Po("TableName", hdlname);
						zyn.Po("Properties", abg.PX("mirorel:properties"));

						vf8.Add(zyn);
					}
				} else if (!phn && !sef) {

					IPropertyMap zyn = RowFactory.N();
					nh6.Add(hdlname.ToUpper());

					zyn.Po("TableName", hdlname);
					zyn.Po("Properties", abg.PX("mirorel:properties"));

					vf8.Add(zyn);

				}

				// With a name filter, the first file whose base name matches ends the loop whether
				// or not it was added, and mh1 then skips embedded schemas entirely.
				if (flag) {
					mh1 = true;
					break;
				}

			}
			// Add embedded schemas when filtering by table name
			if (!mh1 && !GetBoolProperty("ExcludeEmbeddedSchemas", false)) {
				// ExcludeEmbeddedSchemas turns this step off.
				ItemList<IPropertyMap> vf1 = GetEmbeddedSchemas(p_0);
				for (l = 0; l < vf1.I(); l++) {

					string embname = vf1.W(l).PX("embeddedname");
					string hdlname = GetBaseName(embname);

					if (hdlname != null && UsesUpperCaseIdentifiers()) {
						hdlname = hdlname.ToUpper();
					}
					if (nh6.Contains(GetBaseName(embname.ToUpper()))) {
						continue;
					}
					// Embedded names starting with SYS_ are system scripts and are never listed.
					if (embname.ToUpper().StartsWith("SYS_")) {
						continue;
					}

					// Embedded names carry an upper-case .RSD or .MIROREL suffix as
					// GetEmbeddedSchemas builds them, so this case-sensitive EndsWith matches that
					// form.
					if (phn && embname.EndsWith(".RSD"))	{
						IPropertyMap zyn = RowFactory.N();
						LookupKind met = ParseMethods(vf1.W(l).PX("info:methods"));

						if (yn == met) {
							nh6.Add(GetBaseName(embname).ToUpper());

							zyn.Po("TableName", hdlname);
							zyn.Po("Properties", vf1.W(l).PX("info:properties"));

							vf8.Add(zyn);
						}
					} else if (!phn && !embname.EndsWith(".RSD"))	{
						IPropertyMap zyn = RowFactory.N();
						nh6.Add(GetBaseName(embname).ToUpper());

						zyn.Po("TableName", hdlname);
						zyn.Po("Properties", vf1.W(l).PX("info:properties"));

						vf8.Add(zyn);
					}

				}
			}
			return vf8;
		}

		/// <summary>
		/// Returns a resulset containing the info items of the embedded script files.
		///	Specifying a table name, will filter the collection by that name.
		/// </summary>
		/// <param name="p_0">Optional table name filter.</param>
		/// <returns>A rowset of info items, each with its embedded name.</returns>
		private ItemList<IPropertyMap> GetEmbeddedSchemas(string p_0)
		{
			ItemList<IPropertyMap> result = new ItemList<IPropertyMap>();
			IKeyReference qs = new IKeyReference();

			LookupIndex pc = GetSchemaProvider();
			string[] values = pc.l();

			qs.l("@info", "1");

			bool flag = !StringUtil.wG(p_0);
			for (int l = 0; l < values.Length; l++) {
				string xa3 = values[l];
				string value = GetBaseName(xa3);

				if (flag && !value.ToLower().Equals(p_0.ToLower())) {
					continue;
				}

				IPropertyMap zyn = null;
				ItemList<IPropertyMap> op = ExecuteSchemaQuery(xa3, qs, 1, ExecuteFlags.ResultsStructure);
				if (op.I() > 0) {
					zyn = op.W(0);
				} else {
					// An embedded script that yields no info row raises ConnectionException.
					throw MessageFormatter.i("ConnectionException", "Unable to get the info item.", new object[0]);
				}

				string p_hv = zyn.PX("info:name");
				p_hv = p_hv.Replace(" ", "");

				if (xa3.EndsWith(".RSD")) {
					p_hv = p_hv + ".RSD";
				} else {
					p_hv = p_hv + ".MIROREL";
				}

				zyn.Po("embeddedname", p_hv);
				result.Add(zyn);

				// If we've been given a specific table name, stop here.
				if (flag) {
					break;
				}
			}
			return result;
		}

		private string GetBaseName(string pd)
		{
			return System.IO.Path.GetFileNameWithoutExtension(pd);
		}

		/// <summary>
		/// Maps an info methods list to a LookupKind: empty, or just GET, means View; a comma list
		/// holding GET plus anything else means Table, so 'GET, POST' is Table; a list without GET,
		/// or a single method other than GET, raises ConnectionException.
		/// </summary>
		private LookupKind ParseMethods(string pw)
		{
			LineItemList henrys = new LineItemList();

			if (pw == null || pw == "") {
				return LookupKind.View;
			}

			if (pw.Contains(",")) {
				string[] xe2 = StringUtil.O(pw, true, ", ");

				for (int l = 0; l < xe2.Length; l++) {
					string c = xe2[l];
					henrys.Add(c.ToUpper());
				}

				if (henrys.Contains("GET")) {
					if (henrys.U() > 1) {
						return LookupKind.Table;
					}
					return LookupKind.View;
				}

				throw MessageFormatter.i("ConnectionException", "Invalid method {0} found in the script.", new object[] { pw });
			}

			else if (TextHelper.W(pw, "GET")) {
				return LookupKind.View;
			}

			throw MessageFormatter.i("ConnectionException", "Invalid method {0} found in the script.", new object[] { pw });


		}


		/// <summary>
		/// Gets all *.rsd and *.mirorel files on disk located in the folder defined by the connection string.
		/// Each item has the mirorel:filename column set to the name of the file and the mirorel:methods and mirorel:properties set from its info item.
		/// </summary>
		/// <returns>A rowset describing the script files.</returns>
		private ItemList<IPropertyMap> GetSchemaFiles()
		{
			string SCN = GetProfileSchema();
			string findlocation = "";
			if (!StringUtil.wG(SCN)) {
				findlocation = StringUtil.wb(GetDataLocation());
			} else {
				findlocation = StringUtil.wb(GetLocation());
			}

			ItemList<IPropertyMap> files = new ItemList<IPropertyMap>();

			if (findlocation != null && !findlocation.Equals("")) {
				System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(findlocation);
				System.IO.FileInfo[] df = info.GetFiles("*.*");

				for (int l = 0; l < df.Length; l++) {
					System.IO.FileInfo file = df[l];
					string key = file.Name.ToLower();

					if ((key.EndsWith(".mirorel") || key.EndsWith(".rsd")) && !key.StartsWith("sys_"))	{
						IPropertyMap p12 = RowFactory.N();
						p12.Po("mirorel:fullpath", file.FullName);
						p12.Po("mirorel:filename", file.Name);
						files.Add(p12);
					}
				}

				foreach (IPropertyMap p13 in files) {
					string path = p13.PX("mirorel:fullpath");
					ScriptFileEntry gb8 = new ScriptFileEntry(path);
					gb8.e();
					IEntryHandle info1 = gb8.p.I();

					if (info1 != null) {
						p13.Po("mirorel:methods", info1.i);
						p13.Po("mirorel:properties", info1.k);
					}
				}
			}

			return files;
		}

		#endregion

		#region Column Schema

		public ItemList<IPropertyMap> GetSchemaForTable(string p_mi)
		{
			return GetColumnSchema(p_mi, MetadataSchemaProvider.SearchMode.TableColumns);
		}

		/// <summary>
		/// For procedures returns every INPUT row of the schema fetched with '*=*', so star-named
		/// inputs are kept; for tables returns one string column per name in the global
		/// PseudoColumns setting, each with ordinal 0.
		/// </summary>
		public ItemList<IPropertyMap> GetPseudoColumnsFor(string hv)
		{
			SchemaAccess nh3 = SchemaInfo.ResolveTableKind(GetDataLocation(), GetSchemaProvider(), hv);
			ItemList<IPropertyMap> pnull = new ItemList<IPropertyMap>();

			if (nh3 == SchemaAccess.Proc) {
				ItemList<IPropertyMap> cd = GetTableSchema(hv, "*=*");

				foreach (IPropertyMap p14 in cd) {
					string si = p14.PX("info:type");
					if ("INPUT".Equals(si.ToUpper())) {
						pnull.Add(p14);
					}
				}
			} else if (nh3 == SchemaAccess.Table) {
				if (hv != null && UsesUpperCaseIdentifiers()) {
					hv = hv.ToUpper();
				}

				string chars = OperationRegistry.ConnectionSettings.g("PseudoColumns");

				string[] chars1 = StringUtil.S(chars, true, ',');

				foreach (string hz in chars1) {
					string p_hv = hz;

					if (p_hv != null && UsesUpperCaseIdentifiers()) {
						p_hv = p_hv.ToUpper();
					}

					pnull.Add(SchemaInfo.CreateColumnRow(GetCatalogName(), GetSchemaName(), hv, p_hv, 0, "string", false, false));
				}
			}

			return pnull;
		}

		/// <summary>
		/// 0 and 1 select table or result columns; any other value falls back to table columns.
		/// </summary>
		public ItemList<IPropertyMap> GetSchemaByKind(string p_mi, int enpa)
		{
			MetadataSchemaProvider.SearchMode yn = MetadataSchemaProvider.SearchMode.TableColumns;
			if (enpa == 0 /* COLUMNS_ONLY */) {
				yn = MetadataSchemaProvider.SearchMode.TableColumns;
			} else if (enpa == 1 /* RESULTS_COLUMNS_ONLY */) {
				yn = MetadataSchemaProvider.SearchMode.ResultColumns;
			}
			return GetColumnSchema(p_mi, yn);
		}

		public ItemList<IPropertyMap> GetColumnSchema(string p_mi, MetadataSchemaProvider.SearchMode yn)
		{
			return LoadColumnSchema(p_mi, yn, false, true);
		}

		/// <summary>
		/// Holds the per-table lock from GetSchemaLock, so concurrent lookups of one table wait for
		/// the first to fill the cache. Raw rows are cached and conversion runs on every call, so
		/// callers with different hr share one cache entry. An empty result raises
		/// ConnectionException, logged at level 0 when ht.
		/// </summary>
		public ItemList<IPropertyMap> LoadColumnSchema(string hv, MetadataSchemaProvider.SearchMode enpa, bool hr, bool ht)
		{
			object q4 = GetSchemaLock(hv);
			object syncObject = default(object);
			bool syncLockTaken = false;
			try {
                Monitor.Enter(syncObject = q4, ref syncLockTaken);
                TextBuilder ja = new TextBuilder();
                ja.PL(MessageCatalog.FormatMessage("Executed column schema query: [{0}].", new object[] { hv }));
                long hu = Clock.c();

                ItemList<IPropertyMap> result = null;
                ItemList<IPropertyMap> nh = new ItemList<IPropertyMap>();
                ItemList<IPropertyMap> fv = new ItemList<IPropertyMap>();
                try {

                    // The table kind decides the source: sys_tablecolumns for tables, the script's
                    // own info rows for procedures.
                    SchemaAccess nh3 = SchemaInfo.ResolveTableKind(GetDataLocation(), GetSchemaProvider(), hv);
                    PruneCaches(7200);
                    fv = GetCachedColumns(connectionHash, hv, schemaCacheDuration);

                    if (fv != null) {
                        nh = fv;
                    } else {
                        if (nh3 == SchemaAccess.Table) {
                            fv = GetTableColumnSchema(hv);
                        } else if (nh3 == SchemaAccess.Proc) {
                            fv = GetTableSchema(hv);
                        }

                        CacheColumns(connectionHash, hv, fv, schemaCacheDuration);
                    }

                    // Filter results as requested
                    if (enpa == MetadataSchemaProvider.SearchMode.ResultColumns) {
                        result = fv;
                    } else {
                        if (nh3 == SchemaAccess.Table) {
                            nh = ConvertColumns(hv, fv, hr);
                        } else if (nh3 == SchemaAccess.Proc) {
                            nh = fv;
                        }
                        result = nh;
                    }

                    //returns col metadata to the insert, delete, update, sp & sp_result models
                    if (requestState != null) {
                        requestState.cache.e(hv.ToLower(), fv);
                    }

                    if (result.I() <= 0) {
                        throw MessageFormatter.i("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { hv });
                    }
                } catch (Exception e1) {
                    ja.PL(MessageCatalog.FormatMessage("Error: {0}", new object[] { StringUtil.my(e1) }));
                    if (ht) {
                        SetParameter(ja.ToString(), 0);
                    }
                    throw e1;
                }
                long mg = Clock.c();
                ja.PL(MessageCatalog.FormatMessage("Success: {0} results ({1} ms)", new object[] { result.I(), (mg - hu) }));
                if (ht) {
                    SetParameter(ja.ToString(), 1);
                }
                return result;
            } finally {
				if (syncLockTaken) {
					Monitor.Exit(syncObject);
				}
			}
		}

		/// <summary>
		/// Keeps key columns and columns with References. A reference must contain a dot; parts 0
		/// and 1 from StringUtil.kA become ReferencedTableName and ReferencedColumnName, so
		/// Customers.Id names table Customers and column Id.
		/// </summary>
		public ItemList<IPropertyMap> GetColumnReferences(string p_mi, MetadataSchemaProvider.SearchMode enpa)
		{
			ItemList<IPropertyMap> cd = GetColumnSchema(p_mi, enpa);
			ItemList<IPropertyMap> pnull = new ItemList<IPropertyMap>();

			for (int l = 0; l < cd.I(); l++) {
				IPropertyMap p = cd.W(l);
				bool pd = StringUtil.kO(p.PX("IsKey"), false);
				string pu = p.PX("References");

				if (!StringUtil.wG(pu) && pu.IndexOf('.') == -1) {
					throw MessageFormatter.i("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { pu });
				}

				if (pd || !StringUtil.wG(pu))
                {
                    IPropertyMap t = RowFactory.N();
                    t.Po("BaseCatalogName", p.PX("BaseCatalogName"));
                    t.Po("BaseSchemaName", p.PX("BaseSchemaName"));
                    t.Po("TableName", p.PX("TableName"));
                    t.Po("ColumnName", p.PX("ColumnName"));
                    t.Po("IsKey", p.PX("IsKey"));

                    if (!StringUtil.wG(pu)) {
                        t.Po("IsForeignKey", "True");
                        t.Po("References", pu);
                        t.Po("ReferencedTableName", StringUtil.kA(pu, '.')[0]);
                        t.Po("ReferencedColumnName", StringUtil.kA(pu, '.')[1]);
                    }

                    pnull.Add(t);
                }
			}

			return pnull;
		}

		/// <summary>
		/// Turns sys_tablecolumns rows into column rows. Scale is read from DECIMAL_DIGITS, then
		/// NumericScale, then scale; nullability from IsNullable, then IS_NULLABLE. Hidden columns
		/// are dropped unless hr, without taking an ordinal.
		/// </summary>
		public ItemList<IPropertyMap> ConvertColumns(string hv, ItemList<IPropertyMap> cd, bool hr)
		{
			ItemList<IPropertyMap> pnull = new ItemList<IPropertyMap>();
			int ordinal = 0;

			bool sm = OperationRegistry.ConnectionSettings.k("SupportsMultipleSchemas");
			bool pfClient = ShouldNormalizeSchema();

			for (int l = 0; l < cd.I(); l++) {
				IPropertyMap p = cd.W(l);
				string msType = p.PX("SystemDataType");
				msType = this.MapIgnoredType(msType);
				string psz = p.PX("DECIMAL_DIGITS");
				if (psz == null) {
					psz = p.PX("NumericScale");
				}
				if (psz == null) {
					psz = p.PX("scale");
				}
				string ny = p.PX("ColumnSize");
				ny = AdjustColumnSize(ny, msType);
				psz = AdjustScale(ny, psz, msType);

				string hdp = p.PX("IsNullable");
				if (hdp == null) {
					hdp = p.PX("IS_NULLABLE");
				}

				string outerTbl = null;
				// With SupportsMultipleSchemas each row keeps its own TableName, falling back to
				// hv, and the base-name fields are copied through below; otherwise hv names every
				// row.
				if (sm) {
					outerTbl = p.PX("TableName");
					if (StringUtil.wG(outerTbl)) {
						// for any inner statements
						outerTbl = hv;
					}
				} else {
					outerTbl = hv;
				}

				string plt = p.PX("IsOwnedByDB");
				bool hdn = StringUtil.kO(p.PX("IsHidden"), false);

				if (!hdn && pfClient) {
					string normalized = p.PX("Normalized");
					if (!StringUtil.wG(normalized) && !StringUtil.kO(normalized, true)) {
						hdn = true;
					}
				}

				if (!hr && hdn) {
					continue;
				}

				string cname = p.PX("ColumnName");
				if (UsesUpperCaseIdentifiers()) {
					cname = cname == null ? null : cname.ToUpper();
					outerTbl = outerTbl == null ? null : outerTbl.ToUpper();
				}

				IPropertyMap t = SchemaInfo.BuildColumnRow(GetCatalogName(), GetSchemaName(), outerTbl, cname, ny, ordinal++, msType, StringUtil.kO(p.PX("IsKey"), false), StringUtil.kO(p.PX("IsReadOnly"), false), hdp, p.PX("Description"), p.PX("Properties"), psz, StringUtil.kO(p.PX("IsDBGenerated"), false), plt, hdn);

				if (sm) {
					CopyValue(p, t, "TableName");
					CopyValue(p, t, "BaseColumnName");
					CopyValue(p, t, "BaseCatalogName");
					CopyValue(p, t, "BaseSchemaName");
					CopyValue(p, t, "BaseTableName");
				}

				t.Po("References", p.PX("References"));

				pnull.Add(t);
			}

			return pnull;
		}

		/// <summary>
		/// Only non-null values are copied, so what BuildColumnRow already set is never overwritten
		/// with null.
		/// </summary>
		private static void CopyValue(IPropertyMap zolditem, IPropertyMap metas, string temp)
		{
			string value = zolditem.PX(temp);
			if (value != null) {
				metas.Po(temp, value);
			}
		}

		/// <summary>
		/// Gets the columns of the specified table from the sys_tablecolumns script.
		/// </summary>
		/// <param name="hv">Table name.</param>
		/// <returns>A resultset containing metadata about that table.</returns>
		public ItemList<IPropertyMap> GetTableColumnSchema(string hv)
		{
			ItemList<IPropertyMap> cd = new ItemList<IPropertyMap>();
			string file = "sys_tablecolumns.rsd";
			string path = StringUtil.x(GetDataLocation(), file);

			IKeyReference oam9 = new IKeyReference();
			oam9.l("TableName", hv);

			DatabaseClient ms7 = null;
			try {
				if (UsesCacheMetadata()) {
					ms7 = CreateCacheClient(GetCacheProvider(), GetCacheConnectionString());
					try {
						cd = ReadCachedRows(ms7, "sys_tablecolumns", hv);
					} catch (Exception) {
						;
					}
					if (cd == null) {
						cd = new ItemList<IPropertyMap>();
					}
				}
				if (cd.I() == 0 && !IsOffline()) {
					ISessionContext hdl = null;
					if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
						hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
					}
					if (hdl == null) {
						cd = ExecuteSchemaQuery(path, oam9, 0, ExecuteFlags.GetMetadata);
					}
					else {
						cd = ExecuteSchemaQueryObject(hdl, oam9, 0, ExecuteFlags.GetMetadata);
					}

					// Each live row is stamped with tablename before caching, because
					// ReadCachedRows filters on that column and ReplaceCachedRows deletes by it.
					if (UsesCacheMetadata()) {
						foreach (IPropertyMap p7 in cd) {
							p7.Po("tablename", hv);
						}

						try {
							ReplaceCachedRows(ms7, "sys_tablecolumns", cd, hv);
						} catch (Exception) {
							;
						}
					}
				}
			} finally {
				CloseClient(ms7);
			}

			return cd;
		}

		#endregion

		/// <summary>
		/// Runs sys_disconnect with the Login flag, which skips the OAuth refresh; failures are
		/// logged at level 0 and swallowed so Close can continue, and success, including when there
		/// is no script, logs the elapsed time at level 4.
		/// </summary>
		private void RunDisconnectScript()
		{
			TextBuilder p_0 = new TextBuilder();
			p_0.PL("Executed sys_disconnect: ");
			long timeinms = Clock.c();

			string file = "sys_disconnect.rsd";
			LookupIndex pc = GetSchemaProvider();
			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| pc.J(file)) {

				string path = StringUtil.x(GetDataLocation(), file);
				IKeyReference oam9 = new IKeyReference();
				ISessionContext hdl = null;
				if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
					hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
				}
				try	{
					if (hdl == null) {
						ExecuteSchemaQuery(path, oam9, 0, ExecuteFlags.Login);
					} else {
						ExecuteSchemaQueryObject(hdl, oam9, 0, ExecuteFlags.Login);
					}
				} catch (Exception e1) {
				p_0.PL(" Error: " + StringUtil.my(e1));
				SetParameter(p_0.ToString(), 0);
				return;
				}
			}

			long mg = Clock.c();
			p_0.PL("Success: (" + (mg - timeinms) + " ms)");
			SetParameter(p_0.ToString(), 4);
		}

		private void CloseClient(DatabaseClient ms)
		{
			if (ms != null) {
				ms.Close();
			}
		}

		/// <summary>
		/// Deletes one table's cached rows, then writes the new ones. The name is cased by
		/// storesuppercase/lowercase and quoted as a SQL literal with ' doubled, so O'Brien becomes
		/// tablename = 'O''Brien'. Returns false on any failure.
		/// </summary>
		protected internal bool ReplaceCachedRows(DatabaseClient ms, string msStr, ItemList<IPropertyMap> cd, string p_hv)
		{
			bool flag = false;

			if (ms == null || cd == null || cd.I() == 0 || msStr == null || msStr.Equals("")) {
				return flag;
			}
			if (GetBoolProperty("storesuppercaseidentifiers", false)) {
				p_hv = p_hv.ToUpper();
			}
			if (GetBoolProperty("storeslowercaseidentifiers", false)) {
				p_hv = p_hv.ToLower();
			}
			try	{
				if (DatabaseHelper.TableExists(ms, msStr)) {
					if (!(p_hv == null || p_hv.Length <= 0)) {
						p_hv = "tablename = '" + p_hv.Replace("'", "''") + "'";
					}

					string om5 = "DELETE FROM {0} WHERE ({1})";
					string[] chars = new string[2];
					chars[0] = ms.QuoteIdentifier(msStr);
					chars[1] = p_hv;
					String eo = StringUtil.kt(om5, chars);
					DatabaseHelper.ExecuteStatement(ms, eo);
				}
				flag = WriteCachedRows(ms, msStr, cd);
			}
			catch (Exception) {
				flag = false;
			}
			return flag;
		}

		private bool WriteCachedRows(DatabaseClient ms, string msStr, ItemList<IPropertyMap> cd)
		{
			bool result = false;
			if (GetBoolProperty("storesuppercaseidentifiers", false)) {
				msStr = msStr.ToUpper();
			} else {
				if (GetBoolProperty("storeslowercaseidentifiers", false)) {
					msStr = msStr.ToLower();
				}
			}

			string text6 = ms.GetParameterPrefix();
			int num = 1;

			if (ms != null && cd != null && cd.I() != 0 && msStr != null && !msStr.Equals("")) {
				try {
					string text7 = "";
					string text8 = "";
					string text9 = "";
					LineItemList @henrys = new LineItemList();

					String[] a = cd.W(0).PA();
					for (int l = 0; l < a.Length; l++) {
						string text10 = a[l];
						if (!text8.Equals("")) {
							text7 += ",";
							text8 += ",";
							text9 += ",";
						}
						@henrys.Add(text10);
						text7 = text7 + ms.QuoteIdentifier(text10) + " " + ms.GetSizedTypeDeclaration("string", 2000);
						text8 += ms.QuoteIdentifier(text10);
						text9 = text9 + text6 + "p" + num++;
					}

					string text11 = "INSERT INTO " + ms.QuoteIdentifier(msStr) + " (" + text8 + ") VALUES (" + text9 + ")";
					string text12 = "CREATE TABLE " + ms.QuoteIdentifier(msStr) + " (" + text7 + ")";
					if (!DatabaseHelper.TableExists(ms, msStr)) {
						DatabaseHelper.ExecuteStatement(ms, text12);
					}

                    foreach (IPropertyMap t9 in cd) {
                        LineItemList vct = new LineItemList();
                        for (int m = 0; m < henrys.U(); m++) {
                            string value = (string) henrys.t(m);
                            string riu3 = t9.PX(value);
                            vct.Add(riu3);
                        }
                        DatabaseHelper.ExecuteWithValues(ms, text11, vct);
                    }
					result = true;
				} catch (Exception ex4) {
					if (logName != null) {
						Logger nf = Logger.I(logName);
						nf.D(1, MessageCatalog.FormatMessage(" [Connection: {0}]\t{1}: {2}", new object[0]), new string[] { GetUserConnectionId(), MessageCatalog.FormatMessage("Failed to cache metadata", new object[0]), ex4.Message });
					}

					if (ms != null) {
						DatabaseHelper.DropTable(ms, msStr);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns null for a missing client or table name, an empty list when the cache table does
		/// not exist, and otherwise every row, or those whose tablename equals p_hv, with database
		/// nulls turned into empty strings.
		/// </summary>
		private ItemList<IPropertyMap> ReadCachedRows(DatabaseClient ms, string msStr, string p_hv)
		{
			ItemList<IPropertyMap> cd = new ItemList<IPropertyMap>();

			if (msStr == null || msStr.Length == 0 || ms == null) {
				return null;
			}
			if (p_hv == null) {
				p_hv = "";
			}

			if (GetBoolProperty("storesuppercaseidentifiers", false)) {
				msStr = msStr.ToUpper();
				p_hv = p_hv.ToUpper();
			} else if (GetBoolProperty("storeslowercaseidentifiers", false)) {
				msStr = msStr.ToLower();
				p_hv = p_hv.ToLower();
			}

			try {
				string msQry = null;

				if (DatabaseHelper.TableExists(ms, msStr)) {
					if (p_hv != null && p_hv.Length > 0) {
						string h = ms.QuoteIdentifier("tablename") + "= '" + p_hv.Replace("'", "''") + "'";
						p_hv = h;
					}

					msQry = DatabaseHelper.BuildSelectQuery(ms, msStr, p_hv);
					ms.PrepareCommand(msQry, false);
					ms.ExecuteReaderCommand();

					while (ms.ReadRow()) {
						DataRow2 qm8 = new DataRow2();
						DataServiceAdapter adapter = new DataServiceAdapter(qm8);
						adapter.t(true);
						IPropertyMap zyn = adapter;

						int yh = ms.GetFieldCount();
						for (int l = 0; l < yh; l++) {
							object obj = ms.GetColumnValue(l);
							if (obj == null || obj == System.DBNull.Value) {
								obj = "";
							}
							zyn.Po(ms.GetColumnName(l), obj.ToString());
						}
						cd.Add(zyn);
					}

				}
			} catch (Exception e2) {
				if (logName != null) {
					Logger nf = Logger.I(logName);
					nf.D(1, MessageCatalog.FormatMessage(" [Connection: {0}]\t{1}: {2}", new object[0]), new string[] { GetUserConnectionId(), MessageCatalog.FormatMessage("Failed to open metadata cache", new object[0]), e2.Message });
				}

				cd.Clear();

				try {
					DatabaseHelper.DropTable(ms, msStr);
				} catch (Exception) {
					;
				}
			}

			return cd;
		}

		/// <summary>
		/// Returns null on failure; every caller passes that null on to methods that accept it.
		/// </summary>
		private DatabaseClient CreateCacheClient(string p_mv, string msStr)

		{
			DatabaseClient ms = null;
			try {
				ms = DatabaseHelper.CreateClient(p_mv, msStr, CreateCacheOptions());
			} catch (Exception) {
				ms = null;
			}

			return ms;

		}

		/// <summary>
		/// Wraps Open with logging: on failure a level-0 entry with the product text, edition and
		/// the connection string rendered with hv set, then a rethrow; on success the same details
		/// at level 1.
		/// </summary>
		public void OpenConnection()
		{
			TextBuilder sw2 = new TextBuilder();
			try {
				Open();
			} catch (Exception e) {
				sw2.PL("Failed to open " + "QuickBooks" + " connection. Version: [" + "15.0.5998.0" + "].");
				if (!StringUtil.wG(edition)) {
					sw2.PL(" Edition: [" + edition + "].");
				}
				SetParameter(sw2.ToString(), 0);
				SetParameter("Connection String: " + BuildConnectionString(false, true), 0);
				throw e;
			}
			sw2.PL(MessageCatalog.FormatMessage("Opened {0} connection. Version: [{1}].", new object[] { "QuickBooks", "15.0.5998.0" }));
			if (!StringUtil.wG(edition)) {
				sw2.PL(MessageCatalog.FormatMessage(" Edition: [ {0} ].", new object[] { edition }));
			}
			SetParameter(sw2.ToString(), 1);
			SetParameter(MessageCatalog.FormatMessage("Connection String: {0}.", new object[] { BuildConnectionString(false, true) }), 1);
		}

		/// <summary>
		/// Opens a connection.
		/// </summary>
		public void Open()
		{

			#region Setup

			// A bad location fails here before any other setup.
			ValidateLocation();

			schemaProvider = new MetadataSchemaProvider(this);
			oAuthManager = new OAuthManager(this);

			// Settings sections and runtime settings must fill properties before the session
			// exists; LoadDynamicProperties comes after CreateSessionForLocation because it runs
			// sys_connect through ExecuteRequest, which would otherwise call Open again.
			ApplySettingsSections(); // Setup connection hash
			LoadRuntimeSettings(); // Setup runtime settings
			CreateSessionForLocation(); // Setup client
			LoadDynamicProperties();
			// Check up on cache
			string cacheprovider = GetCacheProvider();
			string cacheconnection = GetCacheConnectionString();
			// A provider other than the SQLite default needs an explicit cache connection.
			if (!TextHelper.W(cacheprovider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
				&& StringUtil.wG(cacheconnection)) {
				throw MessageFormatter.i("ConnectionException", "The Cache Connection property was not set.", new object[0]);
			}

			if (!StringUtil.wG(cacheconnection)) {
					CacheDatabase = CreateCacheDatabase();
			}

			// The hash is taken after all property loading so it reflects the final values.
			connectionHash = GetConnectionString(true);

			CommandCache = new SchemaCache(this);

			//query processing
			string qp = OperationRegistry.ConnectionSettings.g("QueryProcessor");
			// Only when the global QueryProcessor setting is non-empty is td created and opened
			// here.
			if (!qp.Equals("")) {
				td = CacheProvider.GetCurrent().D(properties);
				td.E(this);
				td.logger = this;
				td.OpenConnection();
			}

			// With UseConnectionPooling sys_connect runs during Open; OpenConnectionInQuiet
			// suppresses its failure.
			if (OperationRegistry.ConnectionSettings.k("UseConnectionPooling")) {
				try {
					RunConnectScript();
				} catch (Exception tiex) {
					if (!GetBoolProperty("OpenConnectionInQuiet", false)) {
						// Only throw if we're not trying to open silently
						throw tiex;
					}
				}
			}
			#endregion

			#region Connect settings

			// Catalog and schema are filled by sys scripts before SetupLogging, so messages from
			// those scripts are not written to the log file.
			EnsureCatalog();
			EnsureSchema();
			SetupLogging();

			// An unparsable querycache raises ConnectionException; zero or less leaves QueryCache
			// unset.
			string querycache = GetProperty("querycache");
			if (querycache != null && querycache.Length > 0) {
				queryCacheSize = 0;
                try {
					queryCacheSize = int.Parse(querycache);
                } catch (Exception) {
					throw MessageFormatter.i("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
                if (queryCacheSize > 0) {
					QueryCache = TableCache.GetInstance(connectionHash);
					if (QueryCache == null) {
						QueryCache = TableCache.GetOrCreate(connectionHash);
					}
                }
            }

			// An unparsable value raises ConnectionException; 0 makes the schema caches also use
			// sharedCache.
			string dur = GetProperty("schemacacheduration");
			if (dur != null && dur.Length > 0) {
				schemaCacheDuration = 0;
                try {
					schemaCacheDuration = int.Parse(dur);
                } catch (Exception) {
                    throw MessageFormatter.i("ConnectionException", "The SchemaCacheDuration property requires an integer value.", new object[0]);
                }
            }

			if (properties.ContainsKey("emptyvaluemode")) {
				emptyValueMode = ValueModes.ParseEmpty(properties.c("emptyvaluemode"));
			}

			if (properties.ContainsKey("nullvaluemode")) {
				nullValueMode = ValueModes.ParseNull(properties.c("nullvaluemode"));
			}

			// maxconnections is applied globally through ConnectionRegistry, not to this instance
			// alone.
			string maxconc = properties.c("maxconnections");
			if (maxconc != null && maxconc.Length > 0) {
				try {
					int maxconnections = int.Parse(maxconc);
					ConnectionRegistry.SetMaxConnections(maxconnections);
                } catch (Exception) {
                    throw MessageFormatter.i("ConnectionException", "The MaxConnections property requires an integer value.", new object[0]);
                }
            }
			// Registered after all properties load, so supportenhancedsql is read at its final
			// value.
			RegisterFunctions();

			bool useOAuthForSchemaQuery = OperationRegistry.ConnectionSettings.k("UseOAuthForSchemaQuery");
			// At open the token is ensured only when OAuth applies and UseOAuthForSchemaQuery is
			// set; other requests refresh through RefreshOAuthToken.
			if (oAuthManager.ShouldUseOAuth() && useOAuthForSchemaQuery) {
				oAuthManager.EnsureAccessToken();

				SetParameter("_persist_oauthaccesstoken: [*****], _persist_oauthaccesstokensecret: [*****], "
				+ "_persist_token_timestamp: [" + GetProperty("_persist_token_timestamp")
				+ "], _persist_oauthexpiresin: ["
				+ GetProperty("_persist_oauthexpiresin")
				+ "], _persist_oauthrefreshtoken: [*****]", 5);
			}

			#endregion
			ConnectionRegistry.GetInstance().Add(sessionId, this);

			// Marked open only after every step succeeded, so a failed Open leaves Close with no
			// disconnect to run.
			opened = true;
			if (GetProperty("_userconnection") == null) {
				this.StoreProperty("_userconnection", NextConnectionId());
			}
		}

		/// <summary>
		/// Only when GetCatalogName yields a value StringUtil.wG accepts: the first row's name from
		/// sys_catalogs, else a fixed default; script errors are swallowed. The value is stored
		/// under the lower-cased CatalogProperty name, or 'catalog'.
		/// </summary>
		private void EnsureCatalog()
		{
			string catname = null;
			if (StringUtil.wG(GetCatalogName())) {
				ItemList<IPropertyMap> catrows = null;
				try {
					catrows = RunSystemScript("sys_catalogs.rsd", null);
				} catch (Exception) {
				}
				if (catrows != null && catrows.I()>0) {
					catname = catrows.W(0).PX("name");
				} else {
					catname = "EvdeFen";
				}
			}

			if (catname != null) {
				string catprop = "catalog";
				string defcatprop = OperationRegistry.ConnectionSettings.g("CatalogProperty");
				if (!StringUtil.wG(defcatprop)) {
					catprop = defcatprop;
				}
				this.StoreProperty(catprop.ToLower(), catname);
			}
		}

		/// <summary>
		/// Same pattern as EnsureCatalog, using sys_schemas, the built-in default schema name and
		/// SchemaProperty.
		/// </summary>
		private void EnsureSchema()
		{
			string scname = null;
			if (StringUtil.wG(GetSchemaName())) {
				ItemList<IPropertyMap> scrows = null;
				try {
					scrows = RunSystemScript("sys_schemas.rsd", null);
				} catch (Exception) {
				}
				if (scrows != null && scrows.I() > 0) {
					scname = scrows.W(0).PX("name");
				} else {
					scname = "QuickBooks";
				}
			}

			if (scname != null) {
				string scprop = "schema";
				string defscprop = OperationRegistry.ConnectionSettings.g("SchemaProperty");
				if (!StringUtil.wG(defscprop)) {
					scprop = defscprop;
				}
				this.StoreProperty(scprop.ToLower(), scname);
			}
		}

		/// <summary>
		/// Unset means Generic; a name TextHelper.W matches to none of the listed databases raises
		/// ConnectionException.
		/// </summary>
		private CacheBehavior GetCacheDbType()
		{
			string ac = properties.c("cachedbtype");
			CacheBehavior yn = CacheBehavior.Generic;
			if (ac != null && ac.Length > 0) {
				if (TextHelper.W(ac, "MySQL")) {
					yn = CacheBehavior.MySql;
				} else if (TextHelper.W(ac, "SQLServer")) {
					yn = CacheBehavior.SqlServer;
				} else if (TextHelper.W(ac, "Oracle")) {
					yn = CacheBehavior.Oracle;
				} else if (TextHelper.W(ac, "PostgreSQL")) {
					yn = CacheBehavior.PostgreSql;
				} else if (TextHelper.W(ac, "Generic")) {
					yn = CacheBehavior.Generic;
				} else {
					throw MessageFormatter.i("ConnectionException", "The value for Cache DB Type was not recognized: [{0}]. Possible values are 'MySQL', 'SQLServer', 'Oracle' and 'Generic'.", new object[] { ac });
				}
			}
			return yn;
		}

		/// <summary>
		/// Uses tempdblocation or :memory: with quoting turned off; success and failure are both
		/// logged at level 3, and failure is rethrown as ConnectionException.
		/// </summary>
		internal QueryCache CreateTempDatabase()
		{
			string p_iv = GetProperty("tempdblocation");

			QueryCache pnull;
			try {
				if (p_iv == null || p_iv.Length <= 0) {
					p_iv = ":memory:";
				}
				TempDatabase = new QueryCache("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + p_iv);
				ParserOptions iy = new ParserOptions();
				iy.SetQuoting(false);
				TempDatabase.ApplyOptions(iy);

				TempDatabase.OpenConnection();
			} catch (Exception gb7) {
				string value = "Temp database creation failed. Error: " + StringUtil.my(gb7);
				SetParameter(value, 3);
				throw MessageFormatter.i("ConnectionException", "Temp database creation failed. Error: {0}", new object[] { StringUtil.my(gb7) });
			}
			SetParameter("Temp database created successfully.", 3);
			pnull = TempDatabase;
			return pnull;
		}

		/// <summary>
		/// A new registry each Open; SCOPE_IDENTITY is always added, aggregates only with
		/// supportenhancedsql.
		/// </summary>
		private void RegisterFunctions()
		{
			functionRegistry = new FunctionRegistry(this);
			functionRegistry.AddCustomFunction("SCOPE_IDENTITY", new ScopeIdentityFunction(this));
			if (SupportsEnhancedSql()) {
				functionRegistry.RegisterAggregates();
			}

		}

		/// <summary>
		/// Releases the connection session.
		/// </summary>
		public void ReleaseSession()
		{
			try {
				schemaIndex = null;
				ResetState();
				opened = false;
			}
			finally {
				ConnectionRegistry.GetInstance().Remove(sessionId);
			}
		}

		/// <summary>
		/// The disconnect script and release run only when opened; errors are logged and rethrown,
		/// and only after success are the closing line logged, Logger.p called and logName cleared.
		/// </summary>
		public void Close()
		{
			try {
				if (opened) {
					RunDisconnectScript();
					ReleaseSession();
				}
			} catch (Exception ex) {
				SetParameter("Failed to close " + "QuickBooks" + " connection. " + StringUtil.my(ex), 0);
				throw ex;
			}
			SetParameter(MessageCatalog.FormatMessage("Closed {0} connection.", new object[] { "QuickBooks" }), 1);
			Logger.p(logName);
			logName = null;
		}

		/// <summary>
		/// Replaces properties after releasing resources, so a connection must be configured again
		/// before it is reopened.
		/// </summary>
		protected internal virtual void ResetState()
		{
			DisposeResources();

			if (td != null) {
				td.CloseConnection();
			}
			properties = new KeyedCollection<string, string>();
		}

		/// <summary>
		/// Releases the reader and each database that exists; a temp database close failure is
		/// logged at level 3 and rethrown, skipping the success line.
		/// </summary>
		protected internal void DisposeResources()
		{
			if (currentReader != null) {
				currentReader.Reset();
				currentReader = null;
			}
			if (SecondaryDatabase != null) {
				SecondaryDatabase.CloseConnection();
			}
			if (CacheDatabase != null) {
				CacheDatabase.ReleaseConnection();
			}
			if (CommandCache != null) {
				CommandCache.ClearCache();
			}
			if (TempDatabase != null) {
				try {
					TempDatabase.CloseConnection();
				} catch (Exception ex) {
					string value = "Temp database failed to close. Error: " + StringUtil.my(ex);
					SetParameter(value, 3);
					throw new Exception(MessageFormatter.n("Temp database creation failed. Error: {0}", new object[] { StringUtil.my(ex) }));
				}
				SetParameter("Temp database closed successfully.", 3);
			}
		}

		/// <summary>
		/// Sets the reader of the current operation.
		/// </summary>
		/// <param name="zlastBlock"></param>
		public void SetCommandContext(DataReaderBase zlastBlock)
		{
			currentReader = zlastBlock;
		}

		/// <summary>
		/// Gets the last query results.
		/// </summary>
		public ItemList<IPropertyMap> GetRecentResults(string p_mi)
		{
			if (!(StringUtil.wG(lastQueryName) || lastResults == null || lastResults.I() <= 0) && (
				p_mi == null ||
				p_mi.Equals("") ||
				TextHelper.W(p_mi, lastQueryName))) {
				if (GetVerbosity() >= 5 && !StringUtil.wG(GetLogFile())) {
					try {
						string m = "";
						IPropertyMap zyn = lastResults.W(lastResults.I() - 1);
						String[] henrys = zyn.PA();
						for (int l = 0; l < henrys.Length; l++) {
							if (m.Length > 0) {
								m += " ; ";
							}
							m = m + henrys[l] + " : " + zyn.Pg(henrys[l], 0);
						}
						SetParameter("[LastResults] " + m + "\r\n", 5);
					} catch (FileReadException) { }
				}
				return lastResults;
			}

			return new ItemList<IPropertyMap>();
		}

		/// <summary>
		/// Gets the last query results, as a property of the connection.
		/// </summary>
		/// <returns>
		/// A resultset containing those results.   Returns null if there is
		/// no result,
		/// </returns>
		public ItemList<IPropertyMap> GetLastResults() {
			return lastResults;
		}

		/// <summary>
		/// explicitly set the results of a rowset with multiple queries (stored procedures)
		/// </summary>
		public void SetLastResults(string p_mi, ItemList<IPropertyMap> cd)
		{
			lastQueryName = p_mi;
			lastResults = cd;
		}

		/// <summary>
		/// Loads the next page of the given reader.
		/// </summary>
		/// <param name="zlastBlock"></param>
		public ItemList<IPropertyMap> FetchNextPage(DataReaderBase zlastBlock)
		{
			ItemList<IPropertyMap> all = new ItemList<IPropertyMap>();

			SourceMapping _pagerequest = zlastBlock.readerContext;
			if (_pagerequest == null) {
				return all;
			}

			all = FetchPage(_pagerequest);
			zlastBlock.readerContext = pendingPage;
			return all;
		}

		/// <summary>
		/// Runs a service with the parameters and service name of the given page request
		/// </summary>
		/// <param name="pg"></param>
		/// <returns>
		/// </returns>
		public ItemList<IPropertyMap> FetchPage(SourceMapping pg)
		{
			ItemList<IPropertyMap> all = new ItemList<IPropertyMap>();

			if(pg == null) {
				return all;
			}

			pendingPage = pg; // Needed for timeout to be specified, then continued.
			requestState = pendingPage.Owner;

			TextBuilder sb = new TextBuilder();
			ItemList<IPropertyMap> zcompletePage = null;
			try {
				int iso = 0;
				if (pendingPage.Owner != null && pendingPage.Owner.GetCommand() != null && pendingPage.Owner.GetCommand().Q() != null) {
					iso = 4;
				}
				zcompletePage = ExecuteSchemaQuery(pendingPage.Alias, pendingPage.Mapping, iso, ExecuteFlags.GetResults);

				// Only set request for next page if there are records.
				if (zcompletePage.I() > 0) {
					IPropertyMap znext = zcompletePage.W(zcompletePage.I() - 1);
					SetNextPage(znext, pendingPage.Mapping, pendingPage.Alias, pendingPage.Owner);
				} else {
					ClearPendingPage();
				}

			} catch (Exception ez) {
				sb.PL("Error: " + StringUtil.my(ez));
				SetParameter(sb.ToString(), 0);
				throw ez;
			}
			// Called with mode 0, so the summary never says schema only.
			LogQueryResults(0, zcompletePage.I());
			return zcompletePage;
		}

		/// <summary>
		/// True when the name maps to a script file in the data location or the schema provider's J
		/// accepts it.
		/// </summary>
		internal bool IsCachedTable(string p_0)
		{
			string fb = FindFilePath(GetDataLocation(), false);
			string rsd = StringUtil.D(requestSession.GetSession(), p_0);
			string path = StringUtil.x(fb, rsd);

			return StringUtil.Q(path) || GetSchemaProvider().J(rsd);
		}

		internal DataReaderBase CreateCommand(SqlStatement zparseStatistics, ItemList<NamedValue> napier)
		{
			return schemaProvider.ExecuteMetadataQuery(zparseStatistics, napier);
		}

		/// <summary>
		/// Keeps cache.db in the product data folder: the folder is created if needed, a file last
		/// accessed more than 30 minutes ago is closed and deleted so it is rebuilt, and each call
		/// touches the access time. A file accessed 45 minutes ago is deleted; one at 10 minutes is
		/// kept.
		/// </summary>
		internal void EnsureMetadataCache()
		{
			string tmpDir = DataHelper.GetProductDataFolder();
			DirectoryInfo di = new DirectoryInfo(tmpDir);

			if (!di.Exists) {
				try	{
					di.Create();
				} catch (Exception ex) {
					throw MessageFormatter.i("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
				}
			}

			var cachePath = System.IO.Path.Combine(tmpDir, "cache.db");
			FileInfo fi = new FileInfo(cachePath);
				if (fi.Exists && (DateTime.Now.Subtract(fi.LastAccessTime)
								.TotalMinutes > 30.0)) {

				if (MetadataDatabase != null) {
					MetadataDatabase.CloseConnection();
					MetadataDatabase = null;
				}
				try {
					fi.Delete();
				} catch (Exception ex) {
					throw MessageFormatter.i("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
				}

			}

			if (MetadataDatabase == null) {
				MetadataDatabase = new QueryCache(DbProviderBase.SqliteConnection.GetConnectionString(), "data source=file:" + cachePath);
			}

			fi = new FileInfo(cachePath);
			if (fi.Exists) {
				fi.LastAccessTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Fills MetadataDatabase once: returns at once when it is null or already has user tables;
		/// otherwise saves column schema for every table, then every view, then procedure
		/// parameters for every entry of GetAllTableSchemas.
		/// </summary>
		internal void SyncMetadataCache()
		{
			if (MetadataDatabase == null || MetadataDatabase.HasUserTables()) {
				return;
			}

			MetadataDatabase.EnsureMetadataTables();

			ItemList<string> tables = new ItemList<string>();
			foreach (IPropertyMap row in GetTables(null)) {
				tables.Add(SchemaInfo.GetTableName(row));
			}
			foreach (string table in tables) {
				MetadataDatabase.SaveTableMetadata(table, false, GetSchemaTables(table));
			}

			ItemList<string> views = new ItemList<string>();
			foreach (IPropertyMap row in GetViews(null)) {
				views.Add(SchemaInfo.GetTableName(row));
			}
			foreach (string view in views) {
				MetadataDatabase.SaveTableMetadata(view, true, GetSchemaTables(view));
			}

			foreach (IPropertyMap row in GetAllTableSchemas()) {
				string name = row.PX("TableName");
				MetadataDatabase.SaveProcedures(name, GetProcedureParameters(name));
			}
		}

		/// <summary>
		/// If this is to true, all results into service will come out as flattened, records only instead of the stored procedure result sets having "tables"
		/// </summary>
		/// <param name="zFPTF_THROWAWAYVALUE"></param>
		public void SetFlatProcedureResults(bool zFPTF_THROWAWAYVALUE)
		{
			flatProcedureResults = zFPTF_THROWAWAYVALUE;
		}

		/// <summary>
		/// If true, all results into service will come out as flattened, records only instead of the stored procedur results sets having "tables"
		/// </summary>
		/// <returns>
		/// if procedure results should be flattened for output
		/// </returns>
		public bool IsFlatProcedureResults()
		{
			return flatProcedureResults;
		}

		#region Function Schema

		/// <summary>
		/// Starts from every entry GetSchemaOfType(Both) lists and, when sys_sps exists, combines
		/// in its rows, cached or live as in LoadSchema. Each row's name comes from TableName or
		/// else ProcedureName and is kept when funcName is empty or TextHelper.W matches it.
		/// </summary>
		public ItemList<IPropertyMap> GetProcedures(string funcName)
		{
			ItemList<IPropertyMap> vf8 = new ItemList<IPropertyMap>();
			ItemList<IPropertyMap> cd = GetSchemaOfType(LookupKind.Both);

			IKeyReference ma = new IKeyReference();
			string file = "sys_sps.rsd";
			string bqueryName = "sys_sps";

			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file)) {
				string path = StringUtil.x(GetDataLocation(), file);

				ItemList<IPropertyMap> cd2 = null;
				DatabaseClient ms7 = null;

				try {
					if (UsesCacheMetadata()) {
						ms7 = CreateCacheClient(GetCacheProvider(), GetCacheConnectionString());
						try {
							cd2 = ReadCachedRows(ms7, bqueryName, funcName);
						} catch (Exception) {
							cd2 = null;
						}
					}
					if (cd2 == null || cd2.I() < 1) {
						ISessionContext hdl = null;
						if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
							hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
						}
						if (hdl == null) {
							cd2 = ExecuteSchemaQuery(path, ma, 0, ExecuteFlags.GetMetadata);
						}
						else {
							cd2 = ExecuteSchemaQueryObject(hdl, ma, 0, ExecuteFlags.GetMetadata);
						}

						// Cache
						if (UsesCacheMetadata()) {
							try {
								WriteCachedRows(ms7, bqueryName, cd2);
							} catch (Exception) {
								;
							}
						}
					}

					if (cd2 != null) {
						cd.c(cd2);
					}
				} finally {
					CloseClient(ms7);
				}
			}

			for (int l = 0; l < cd.I(); l++) {
				IPropertyMap t = cd.W(l);

				string hdlName = t.PX("TableName");
				if (hdlName == null) {
					hdlName = t.PX("ProcedureName");
				}

				if (UsesUpperCaseIdentifiers()) {
					if (hdlName != null) {
						hdlName = hdlName.ToUpper();
					}
				}

				if (funcName == null || funcName.Equals("") || TextHelper.W(funcName, hdlName)) {
					IPropertyMap rfchdl = SchemaInfo.CreateProcedureRow(GetCatalogName(), GetSchemaName(), hdlName);
					vf8.Add(rfchdl);
				}
			}

			return vf8;
		}

		public ItemList<IPropertyMap> GetProcedureParameters(string p_0)
		{
			ItemList<IPropertyMap> @params = new ItemList<IPropertyMap>();
			ItemList<IPropertyMap> pnull = null;

			pnull = GetProcedureParameterList(p_0);

			int ordinal = 0;
			for (int l = 0; l < pnull.I(); l++) {
				IPropertyMap t = pnull.W(l);
				string procCmdType = t.PX("info:type");
				if (procCmdType == null) {
					continue;
				}
				if (!TextHelper.W(procCmdType, "INPUT")) {
					continue;
				}
				string ParameterName = t.PX("info:name");
				if (ParameterName != null && ParameterName.Contains("*")) {
					continue;
				}
				if (ParameterName == null) {
					ParameterName = t.PX("ParameterName");
				}
				string zType = t.PX("xs:type");
				if (ParameterName != null) {
					if (UsesUpperCaseIdentifiers()) {
						ParameterName = ParameterName.ToUpper();
						p_0 = p_0 == null ? null : p_0.ToUpper();
					}
					IPropertyMap p6 = RowFactory.N();
					p6.Po("Id", "[" + p_0 + "][@" + ParameterName + "]");
					p6.Po("ProcedureName", p_0);
					p6.Po("ParameterName", "@" + ParameterName);
					p6.Po("DataType", (zType == null || zType.Equals("")) ? "string" : zType);
					p6.Po("SystemDataType", (zType == null || zType.Equals("")) ? "string" : zType);
					p6.Po("Description", t.PX("info:description"));
					p6.Po("Direction", "IN");
					p6.Po("Ordinal", "" + (ordinal++));
					p6.Po("Scale", "" + SchemaInfo.GetDefaultScale(p6));
					@params.Add(p6);
				}
			}
			return @params;
		}

		/// <summary>
		/// Gets the parameters of the specified procedure.
		/// </summary>
		/// <param name="p_0">Procedure name.</param>
		/// <returns>A resultset containing metadata about that procedure.</returns>
		public ItemList<IPropertyMap> GetProcedureParameterList(string p_0)
		{
			ItemList<IPropertyMap> cd = null;

			string file = "sys_sps.rsd";
			string queryName = "sys_spparams";

			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file)) {
				DatabaseClient ms7 = null;

				try {
					if (UsesCacheMetadata()) {
						ms7 = CreateCacheClient(GetCacheProvider(), GetCacheConnectionString());
						try {
							cd = ReadCachedRows(ms7, queryName, p_0);
						} catch (Exception) {
							cd = null;
						}
					}
					IKeyReference ma = new IKeyReference();
					IPropertyMap objInput = requestSession.GetDataService();
					objInput.Po("description", "Stored procedure listing from sys script.");

					if (cd == null || cd.I() == 0) {
						string path = StringUtil.x(GetDataLocation(), file);
						ma.l("sp", p_0);

						ISessionContext hdl = null;
						if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
							hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
						}
						if (hdl == null) {
							cd = ExecuteSchemaQuery(path, ma, 0, ExecuteFlags.GetResults);
						}
						else {
							cd = ExecuteSchemaQueryObject(hdl, ma, 0, ExecuteFlags.GetResults);
						}

						// Live rows are mapped into info:name, info:type, xs:type and tablename,
						// so GetProcedureParameters and the cache read them like script info rows.
						foreach (IPropertyMap p7 in cd) {
							p7.Po("info:name", p7.PX("ParameterName"));
							p7.Po("info:type", p7.PX("Direction"));
							p7.Po("xs:type", p7.PX("SystemDataType"));
							p7.Po("tablename", p_0);
						}

						if (UsesCacheMetadata()) {
							try {
								WriteCachedRows(ms7, queryName, cd);
							} catch (Exception) {
								;
							}
						}
					}
					cd.U(0, objInput); // inputs are index:0
				} finally {
					CloseClient(ms7);
				}
			} else {
				ItemList<IPropertyMap> cx = GetSchemaOfType(LookupKind.Both);
				ItemList<string> nh = new ItemList<string>();

				for (int l = 0; l < cx.I(); l++) {
					IPropertyMap t = cx.W(l);

					string value = t.PX("ParameterName");
					if (value == null) {
						value = t.PX("TableName");
					}

					nh.Add(value.ToUpper());
				}

				if (nh.Contains(p_0.ToUpper())) {
					cd = QuerySchema(p_0, false);
				} else {
					cd = QuerySchemaByName(p_0);
				}

			}
			return cd;
		}
		#endregion

		/// <summary>
		/// True when QueryPassthrough reads true, or when ConnectionSettings.R('ParseSql', true) is
		/// false.
		/// </summary>
		public bool IsQueryPassthrough()
		{
			bool flag = ParseBool(GetProperty("QueryPassthrough"));

			return flag || !OperationRegistry.ConnectionSettings.R("ParseSql", true);

		}

		public bool ShouldNormalizeQuery()
		{
			string value = GetProperty("NormalizeQuery");

			if (value == null || value.Length <= 0) {
				return false;
			}
			return ParseBool(value);
		}

		/// <summary>
		/// Invariant unless culture names another; CultureInfo.GetCultureInfo throws
		/// CultureNotFoundException for an unknown name, and nothing here catches it.
		/// </summary>
		public System.Globalization.CultureInfo GetCulture()
		{
			var propval = GetProperty("culture");
			var culture = System.Globalization.CultureInfo.InvariantCulture;
			if (!string.IsNullOrEmpty(propval) && !propval.ToLowerInvariant().Equals("invariant")) {
				culture = System.Globalization.CultureInfo.GetCultureInfo(propval);
			}

			return culture;
		}

		public bool IsAutoCache()
		{
			bool result = ParseBool(GetProperty("AutoCache"));
			return result;
		}

		public bool SupportsEnhancedSql()
		{
			try {
				return GetBoolProperty("supportenhancedsql", false);
			} catch (Exception) {
				;
			}
			return false;
		}

		public string GetPreloadDataLocation()
		{
			var propval = GetProperty("preloaddatalocation");

			return propval;
		}

		public bool IsOpen()
		{
			return opened;
		}

		/// <summary>
		/// Writes a message to the connection log and passes it to the error reporter.
		/// </summary>
		/// <param name="msg">Message text.</param>
		/// <param name="messageClass">Message level.</param>
		public void SetParameter(string msg, int messageClass)
		{
			try {
				if (logName != null) {
                    Logger logger = Logger.I(logName);
                    string text2 = MessageCatalog.FormatMessage("[Connection: {0}]\t{1}", new object[0]);
                    string[] array1 = new string[2];
                    array1[0] = this.GetUserConnectionId();
                    array1[1] = msg;
                    logger.D(messageClass, text2, array1);

				}
				if (errorReporter != null) {
					if (messageClass != -1 && messageClass > GetVerbosity()) {
						return;
					}
					errorReporter.ReportError(msg, messageClass);
				}

			} catch (Exception) { }
		}

		private void SetupLogging()
		{
			try {
                string text1 = GetLogFolder();
				int yn = GetVerbosity();
				if (StringUtil.wG(text1) && diagnosticsSink != null)	{
					text1 = "sinkevent://" + sessionId;
				}
				if (text1 != null && text1.Length > 0)	{
					if (diagnosticsSink != null) {
						this.StoreProperty("logfile", text1);

						int num = StringUtil.t(GetProperty("Verbosity"), 3);
						if (num < 3) {
							num = 3;
						}
						this.StoreProperty("verbosity", StringUtil.wX(num));
					}
					Logger nf = Logger.p(text1, yn, GetMaxLogFileSize());
					if (diagnosticsSink != null) {
						nf.J(diagnosticsSink);
					}
					logName = nf.v();
				}
			} catch (Exception) {
				;
			}
		}

		/// <summary>
		/// A relative log file is joined onto GetWorkingDirectory with StringUtil.x; a rooted path
		/// is used as given.
		/// </summary>
		private string GetLogFolder()
		{
			String logfolder = GetLogFile();
			if (logfolder != null && logfolder.Length > 0)	{
				String location = GetWorkingDirectory();
				if (!System.IO.Path.IsPathRooted(logfolder)) {
					logfolder = StringUtil.x(location, logfolder);
				}
			}
			return logfolder;
		}

		#region Establishing client connection

		internal QueryCache CreateCacheDatabase()
		{
			QueryCache ms = new QueryCache(GetCacheProvider(), GetCacheConnectionString(), GetCacheDbType(), CreateCacheOptions());
			ms.logger = this;
			return ms;
		}

		/// <summary>
		/// Runs sys_connect with NoResults, so every connection property is passed as a parameter;
		/// without the script it does nothing.
		/// </summary>
		internal void RunConnectScript()
		{
			string file = "sys_connect.rsd";
			if (StringUtil.Q(StringUtil.x(GetDataLocation(), file))
				|| GetSchemaProvider().J(file)) {
				string path = StringUtil.x(GetDataLocation(), file);
				ISessionContext hdl = null;
				if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
					hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
				}
				if (hdl == null) {
					ExecuteSchemaQuery(path, null, 0, ExecuteFlags.NoResults);
				}
				else {
					ExecuteSchemaQueryObject(hdl, null, 0, ExecuteFlags.NoResults);
				}
			}
		}

		private static ITypeResolver GetTypeResolver()
		{
			return TypeResolver.GetInstance();
		}
		#endregion

		#region Transactions

		/// <summary>
		/// Each accepted code maps to the isolation-level name set in its case, with -1 sharing
		/// REPEATABLE READ with 65536; any other code raises 'Feature is not supported'.
		/// </summary>
		public void SetIsolationLevel(int p_0)
		{
			IKeyReference ma = new IKeyReference();
			ma.l("Verb", "SETISOLATIONLEVEL");
			switch (p_0) {
				case 256:
					ma.l("IsolationLevel", "READ UNCOMMITTED");
					break;
				case 4096:
					ma.l("IsolationLevel", "READ COMMITTED");
					break;
				case -1:
				case 65536:
					ma.l("IsolationLevel", "REPEATABLE READ");
					break;
				case 1048576:
					ma.l("IsolationLevel", "SERIALIZABLE");
					break;
				default:
					throw new Exception(MessageFormatter.n("Feature is not supported.", new object[] { "" }));
			}
			RunTransactionScript(ma);
		}

		/// <summary>
		/// Sends a Verb to sys_transaction.rsd; when that script is absent nothing runs and no
		/// error is raised, and CommitTransaction and RollbackTransaction behave the same way.
		/// </summary>
		public void BeginTransaction()
		{
			IKeyReference ma = new IKeyReference();
			ma.l("Verb", "BEGIN");
			RunTransactionScript(ma);
		}

		public void CommitTransaction()
		{
			IKeyReference ma = new IKeyReference();
			ma.l("Verb", "COMMIT");
			RunTransactionScript(ma);
		}

		public void RollbackTransaction()
		{
			IKeyReference ma = new IKeyReference();
			ma.l("Verb", "ROLLBACK");
			RunTransactionScript(ma);
		}

		private ItemList<IPropertyMap> RunTransactionScript(IKeyReference p_0)
		{
			string file = "sys_transaction.rsd";
			return RunSystemScript(file, p_0);
		}

		/// <summary>
		/// Returns null when the script is missing; an override registered for the path runs
		/// instead of the file, with GetMetadata and GET.
		/// </summary>
		private ItemList<IPropertyMap> RunSystemScript(string zfile, IKeyReference ma)
		{

			if (StringUtil.Q(StringUtil.x(GetDataLocation(), zfile))
				|| GetSchemaProvider().J(zfile)) {
				string path = StringUtil.x(GetDataLocation(), zfile);
				ISessionContext hdl = null;
				if(OperationRegistry.OverrideOperationTypes != null && OperationRegistry.OverrideOperationTypes.ContainsKey(path)) {
					hdl = (ISessionContext)MonitorUtil.F(OperationRegistry.OverrideOperationTypes.c(path));
				}

				if (hdl == null) {
					return ExecuteSchemaQuery(path, ma, 0, ExecuteFlags.GetMetadata);
				}
				else {
					return ExecuteSchemaQueryObject(hdl, ma, 0, ExecuteFlags.GetMetadata);
				}
			}

			return null;
		}
		#endregion

		/// <summary>
		/// Adds the page size to the returned row count and logs page and query completion.
		/// </summary>
		/// <param name="cur_offset">execution mode; 2 means schema only.</param>
		/// <param name="cursize">number of rows in the page.</param>
		public void LogQueryResults(int cur_offset, int cursize)
		{
			TextBuilder sb = new TextBuilder();
			SqlStatement znow = requestState.GetCommand();
			rowsReturned += cursize;

			if (pendingPage != null || cursize < rowsReturned) {

				sb.PL(MessageCatalog.FormatMessage("Page successful: {0} results ({1} ms) ", new object[] { cursize, Clock.c() - pageStartTicks }));
				if (pendingPage != null) {
					sb.PL(MessageCatalog.FormatMessage("NextPage: [ {0} ]. ", new object[] { pendingPage.Location }));
				}
				SetParameter(sb.ToString(), 2);
				sb.I(0);
			}

			if (pendingPage == null) {
				bool isSchemaOnly = cur_offset == 2;
				sb.PL(MessageCatalog.FormatMessage("Executed query: [ {0} ].", new object[] { znow.n() }));
				if (isSchemaOnly) {
					sb.PL(MessageCatalog.FormatMessage(" Mode: [Schema Only].", new object[0]));
				}

				sb.PL(MessageCatalog.FormatMessage(" Success: ", new object[0]));
				bool hasSelect = znow.e() != null;
				if (hasSelect) {
					sb.PL(MessageCatalog.FormatMessage("{0} results ", new object[] { rowsReturned }));
				}

				sb.PL(MessageCatalog.FormatMessage("( {0} ) ms", new object[] { Clock.c() - executionStartTicks }));

				SetParameter(sb.ToString(), 1);
			}
		}

	}
}
