/*
 * Changes the generic dialect's column types and capability flags for Oracle but keeps its
 * double-quote identifiers, TIMESTAMP and RENAME TO statements. ParameterPrefix returns ':' itself
 * instead of asking the syntax object.
 */
namespace QuickBooksRequests
{
	/// <summary>
	/// Oracle dialect: NUMBER types, NVARCHAR2/NCLOB strings, ':' parameters, no LIMIT.
	/// </summary>
	internal class OracleProvider : DbProviderBase
	{
		public OracleProvider(string providerName) : base(providerName, new ReplicationMode("\"", "\""))
		{
		}

		public override string ParameterPrefix()
		{
			return ":";
		}

		/// <summary>
		/// False tells callers not to write LIMIT/OFFSET or drop columns in this dialect.
		/// </summary>
		public override bool SupportsLimitOffset()
		{
			return false;
		}

		public override string TinyIntType()
		{
			return "NUMBER(3)";
		}

		public override string BitType()
		{
			return "NUMBER(1)";
		}

		public override string IntType()
		{
			return "NUMBER(10)";
		}

		public override string BigIntType()
		{
			return "NUMBER(19)";
		}

		public override string FloatType()
		{
			return "BINARY_DOUBLE";
		}

		public override string TimeType()
		{
			return "INTERVAL DAY TO SECOND";
		}

		public override string DecimalType(int precision, int scale)
		{
			return "NUMBER(" + precision + "," + scale + ")";
		}

		public override string VarcharType(int size)
		{
			// A size of 2000 gives NVARCHAR2(2000), while 2001 and above fall back to NCLOB.
			return size > 2000 ? this.TextType() : "NVARCHAR2(" + size + ")";
		}

		public override string TextType()
		{
			return "NCLOB";
		}
	}
}
