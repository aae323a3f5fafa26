using System;
using System.Data;

namespace QuickBooksRequests
{
	/// <summary>
	/// SQLite dialect: the default cache database (the managed SQLite driver). SQLite has no time type:
	/// times are stored and bound as text.
	/// </summary>
	internal class SqliteProvider : DbProviderBase
	{
		public SqliteProvider(string providerName) : base(providerName, new ReplicationMode("[", "]"))
		{
		}

		public override DbType MapDbType(DbType type)
		{
			return type == DbType.Time ? DbType.String : type;
		}

		public override object ConvertValue(object value, DbType type)
		{
			return value is TimeSpan ? value.ToString() : value;
		}

		public override string TinyIntType()
		{
			return "TINYINT";
		}

		public override string BitType()
		{
			return "BIT";
		}

		public override string IntType()
		{
			return "INT";
		}

		public override string FloatType()
		{
			return "FLOAT";
		}

		public override string DateTimeType()
		{
			return "DATETIME";
		}

		public override string TimeType()
		{
			return "TEXT";
		}
	}
}
