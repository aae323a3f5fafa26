/*
 * Overrides the generic dialect's quotes and several column type names for MySQL. BIGINT, DECIMAL,
 * VARCHAR, TIME, parameter prefixes, LIMIT/OFFSET support and ALTER TABLE ... RENAME TO all stay
 * as DbProviderBase writes them.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// MySQL dialect: backtick quoting, TINYINT(1) booleans, LONGTEXT.
	/// </summary>
	internal class MySqlProvider : DbProviderBase
	{
		public MySqlProvider(string providerName) : base(providerName, new ReplicationMode("`", "`"))
		{
		}

		public override string TinyIntType()
		{
			return "TINYINT";
		}

		public override string BitType()
		{
			return "TINYINT(1)";
		}

		public override string IntType()
		{
			return "INT";
		}

		public override string FloatType()
		{
			return "DOUBLE";
		}

		public override string DateTimeType()
		{
			return "DATETIME";
		}

		public override string TextType()
		{
			return "LONGTEXT";
		}
	}
}
