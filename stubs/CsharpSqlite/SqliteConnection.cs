// Stands in for Community.CsharpSqlite.SQLiteClient.SqliteConnection, the managed SQLite driver (C#-SQLite)
// that the provider loads by this type name as its default cache database, and that no registry here serves.
// It hands the work on to Mono's own Mono.Data.Sqlite over the system libsqlite3. Connection strings
// are written in the driver's form, "data source=file:PATH" (PATH may be ":memory:").
using System.Data;
using System.Data.Common;
using MonoSqlite = Mono.Data.Sqlite;

namespace Community.CsharpSqlite.SQLiteClient
{
	public sealed class SqliteConnection : DbConnection
	{
		internal readonly MonoSqlite.SqliteConnection inner = new MonoSqlite.SqliteConnection();
		private string connectionString = "";

		public SqliteConnection()
		{
		}

		public SqliteConnection(string connectionString)
		{
			this.ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return this.connectionString; }
			set
			{
				this.connectionString = value ?? "";
				this.inner.ConnectionString = Translate(this.connectionString);
			}
		}

		/// <summary>The driver's "data source=file:PATH" (or "uri=file:PATH") as Mono.Data.Sqlite's "Data Source=PATH".</summary>
		private static string Translate(string connectionString)
		{
			DbConnectionStringBuilder source = new DbConnectionStringBuilder();
			source.ConnectionString = connectionString;
			object path;
			if (!source.TryGetValue("data source", out path) && !source.TryGetValue("uri", out path))
			{
				return connectionString;
			}
			string file = (string)path;
			if (file.StartsWith("file:"))
			{
				file = file.Substring(5);
			}
			DbConnectionStringBuilder target = new DbConnectionStringBuilder();
			target["Data Source"] = file;
			return target.ConnectionString;
		}

		public override string Database
		{
			get { return this.inner.Database; }
		}

		public override string DataSource
		{
			get { return this.inner.DataSource; }
		}

		public override string ServerVersion
		{
			get { return this.inner.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return this.inner.State; }
		}

		public override void ChangeDatabase(string databaseName)
		{
			this.inner.ChangeDatabase(databaseName);
		}

		public override void Open()
		{
			this.inner.Open();
		}

		public override void Close()
		{
			this.inner.Close();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return this.inner.BeginTransaction(isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return new SqliteCommand(this, this.inner.CreateCommand());
		}

		public override DataTable GetSchema(string collectionName)
		{
			return this.inner.GetSchema(collectionName);
		}

		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			return this.inner.GetSchema(collectionName, restrictionValues);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
