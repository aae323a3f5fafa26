// Stands in for Community.CsharpSqlite.SQLiteClient.SqliteCommand, the command of the managed SQLite driver (see
// SqliteConnection.cs). It hands the work on to a Mono.Data.Sqlite command; as the driver's, it takes any transaction,
// also one already committed or rolled back (SQLite's transaction belongs to the connection, not to the command).
using System.Data;
using System.Data.Common;
using MonoSqlite = Mono.Data.Sqlite;

namespace Community.CsharpSqlite.SQLiteClient
{
	public sealed class SqliteCommand : DbCommand
	{
		private readonly MonoSqlite.SqliteCommand inner;
		private SqliteConnection connection;
		private DbTransaction transaction;

		internal SqliteCommand(SqliteConnection connection, MonoSqlite.SqliteCommand inner)
		{
			this.connection = connection;
			this.inner = inner;
		}

		public override string CommandText
		{
			get { return this.inner.CommandText; }
			set { this.inner.CommandText = value; }
		}

		public override int CommandTimeout
		{
			get { return this.inner.CommandTimeout; }
			set { this.inner.CommandTimeout = value; }
		}

		public override CommandType CommandType
		{
			get { return this.inner.CommandType; }
			set { this.inner.CommandType = value; }
		}

		public override UpdateRowSource UpdatedRowSource
		{
			get { return this.inner.UpdatedRowSource; }
			set { this.inner.UpdatedRowSource = value; }
		}

		public override bool DesignTimeVisible
		{
			get { return this.inner.DesignTimeVisible; }
			set { this.inner.DesignTimeVisible = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return this.connection; }
			set
			{
				this.connection = (SqliteConnection)value;
				this.inner.Connection = this.connection == null ? null : this.connection.inner;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return this.inner.Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return this.transaction; }
			// Only kept here for the getter; the inner Mono.Data.Sqlite command is never given it,
			// so statements run in whatever transaction the connection has open.
			set { this.transaction = value; }
		}

		public override void Cancel()
		{
			this.inner.Cancel();
		}

		public override void Prepare()
		{
			this.inner.Prepare();
		}

		protected override DbParameter CreateDbParameter()
		{
			return this.inner.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return this.inner.ExecuteReader(behavior);
		}

		public override int ExecuteNonQuery()
		{
			return this.inner.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			return this.inner.ExecuteScalar();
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
