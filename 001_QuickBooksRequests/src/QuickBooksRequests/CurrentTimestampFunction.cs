/*
 * Evaluates CURRENT_TIMESTAMP. Any argument is rejected; otherwise the call is forwarded to a
 * shared DateTimeClock with an empty string and an empty array.
 */
namespace QuickBooksRequests
{
	internal class CurrentTimestampFunction : ScalarFunction, ITextBuilder
	{
		/// <summary>
		/// GetText is virtual here, so a subclass can supply different metadata.
		/// </summary>
		public virtual string GetText()
		{
			var text = "<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.formatlib.example/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
			return text;
		}

		public override string Evaluate(string[] args)
		{
			if (args.Length > 0)
			{
				throw ErrorFactory.i(StringUtil3.mL(this), "No parameters are accepted.");
			}
			return CurrentTimestampFunction.clock.b("", new string[0]);
		}

		private static DateTimeClock clock = new DateTimeClock();
	}
}
