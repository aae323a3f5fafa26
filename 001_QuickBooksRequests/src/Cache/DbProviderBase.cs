using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace QuickBooksRequests
{
	/// <summary>
	/// SQL dialect and ADO.NET provider of a cache database (behind DatabaseClient): loads the provider's
	/// connection by its name, renders statements, writes column types and binds parameter values the way
	/// that database wants them. This class itself is the generic dialect (ANSI SQL types, as PostgreSQL
	/// takes them).
	/// </summary>
	internal class DbProviderBase
	{
		/// <summary>The default cache database: the managed SQLite driver.</summary>
		public static readonly DbProviderBase SqliteConnection = new SqliteProvider("Community.CsharpSqlite.SQLiteClient.SqliteConnection");

		public static readonly DbProviderBase SqlServer = new SqlServerProvider("System.Data.SqlClient");

		private string providerName;
		private ReplicationMode syntax;
		private bool rangeCheck;

		public DbProviderBase() : this(null, new ReplicationMode("\"", "\""))
		{
		}

		protected DbProviderBase(string providerName, ReplicationMode syntax)
		{
			this.providerName = providerName;
			this.syntax = syntax;
		}

		/// <summary>The dialect of a known ADO.NET provider (type or invariant name), or null.</summary>
		public static DbProviderBase GetProvider(string providerName)
		{
			string name = providerName == null ? "" : providerName.ToLowerInvariant();
			if (name.Contains("sqlite"))
			{
				return new SqliteProvider(providerName);
			}
			if (name.Contains("mysql"))
			{
				return new MySqlProvider(providerName);
			}
			if (name.Contains("sqlclient"))
			{
				return new SqlServerProvider(providerName);
			}
			if (name.Contains("npgsql"))
			{
				return new DbProviderBase(providerName, new ReplicationMode("\"", "\""));
			}
			if (name.Contains("oracle"))
			{
				return new OracleProvider(providerName);
			}
			return null;
		}

		/// <summary>The dialect of a kind of cache database; its provider name is set afterwards.</summary>
		public static DbProviderBase CreateProvider(CacheBehavior kind)
		{
			switch (kind)
			{
				case CacheBehavior.MySql:
					return new MySqlProvider(null);
				case CacheBehavior.SqlServer:
					return new SqlServerProvider(null);
				case CacheBehavior.Oracle:
					return new OracleProvider(null);
				case CacheBehavior.Community_CsharpSqlite_SQLiteClient_SqliteConnection:
					return new SqliteProvider(null);
				default:
					return new DbProviderBase();
			}
		}

		/// <summary>Sets the ADO.NET provider: a DbConnection type name or a DbProviderFactories invariant name.</summary>
		public void SetConnectionString(string providerName)
		{
			this.providerName = providerName;
		}

		/// <summary>The ADO.NET provider name.</summary>
		public string GetConnectionString()
		{
			return this.providerName;
		}

		/// <summary>A new (closed) connection of the provider with the given connection string.</summary>
		public virtual DbConnection OpenConnection(string connectionString)
		{
			DbConnection connection = null;
			Type type = FindType(this.providerName);
			try
			{
				if (type != null && typeof(DbConnection).IsAssignableFrom(type))
				{
					connection = (DbConnection)Activator.CreateInstance(type);
				}
				else
				{
					connection = DbProviderFactories.GetFactory(this.providerName).CreateConnection();
				}
			}
			catch (Exception ex)
			{
				throw MessageFormatter.CreateException("CacheException", "The cache provider [{0}] could not be loaded: {1}", this.providerName, StringUtil.my(ex));
			}
			connection.ConnectionString = connectionString;
			return connection;
		}

		/// <summary>Finds a type by its (possibly assembly-qualified) name, also in the assembly named after its namespace.</summary>
		private static Type FindType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}
			Type type = Type.GetType(typeName, false);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = type ?? assembly.GetType(typeName, false);
			}
			for (int dot = typeName.LastIndexOf('.'); type == null && dot > 0; dot = typeName.LastIndexOf('.', dot - 1))
			{
				try
				{
					type = Assembly.Load(typeName.Substring(0, dot)).GetType(typeName, false);
				}
				catch (Exception)
				{
				}
			}
			return type;
		}

		/// <summary>How identifiers are quoted and parameters written.</summary>
		public ReplicationMode GetSyntax()
		{
			return this.syntax;
		}

		/// <summary>Sets whether string values are checked against their column sizes before they are cached.</summary>
		public void SetRangeCheck(bool value)
		{
			this.rangeCheck = value;
		}

		/// <summary>Whether string values are checked against their column sizes before they are cached.</summary>
		public bool Yf()
		{
			return this.rangeCheck;
		}

		/// <summary>The statement in this dialect.</summary>
		public string RenderStatement(SqlStatement statement)
		{
			return this.p(statement, false);
		}

		/// <summary>The statement in this dialect; with strict, a statement that did not parse throws its parse error.</summary>
		public string p(SqlStatement statement, bool strict)
		{
			if (statement.A == null)
			{
				if (strict && statement.t() != null)
				{
					throw statement.t();
				}
				return statement.n();
			}
			return this.Render(statement.A);
		}

		protected virtual string Render(SelectQuery body)
		{
			return body.RenderSql(this.syntax);
		}

		/// <summary>The parameter type the provider binds for a value of the given type.</summary>
		public virtual DbType MapDbType(DbType type)
		{
			return type;
		}

		/// <summary>The parameter value as the provider binds it.</summary>
		public virtual object ConvertValue(object value, DbType type)
		{
			return value;
		}

		public virtual string ParameterPrefix()
		{
			return this.syntax.H();
		}

		/// <summary>The statement that renames a table.</summary>
		public virtual string RenameTable(string oldName, string newName)
		{
			return "ALTER TABLE " + this.syntax.E(oldName) + " RENAME TO " + this.syntax.E(newName);
		}

		/// <summary>Whether ALTER TABLE can change a cached table (add columns).</summary>
		public virtual bool SupportsAlterRename()
		{
			return true;
		}

		/// <summary>Whether the dialect has LIMIT/OFFSET (and can drop columns).</summary>
		public virtual bool SupportsLimitOffset()
		{
			return true;
		}

		public virtual string TinyIntType()
		{
			return "SMALLINT";
		}

		public virtual string BitType()
		{
			return "BOOLEAN";
		}

		public virtual string IntType()
		{
			return "INTEGER";
		}

		public virtual string BigIntType()
		{
			return "BIGINT";
		}

		public virtual string FloatType()
		{
			return "DOUBLE PRECISION";
		}

		public virtual string DateTimeType()
		{
			return "TIMESTAMP";
		}

		public virtual string TimeType()
		{
			return "TIME";
		}

		public virtual string DecimalType(int precision, int scale)
		{
			return "DECIMAL(" + precision + "," + scale + ")";
		}

		public virtual string VarcharType(int size)
		{
			return "VARCHAR(" + size + ")";
		}

		public virtual string TextType()
		{
			return "TEXT";
		}
	}
}
