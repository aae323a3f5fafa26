using System;

namespace QuickBooksRequests
{
	/// <summary>
	/// ENDSWITH helper: b(value, {suffix, trueValue, falseValue}).
	/// </summary>
	internal class StringFunctionRunner
	{
		public string b(string value, string[] parameters)
		{
			return value != null && parameters[0] != null && value.EndsWith(parameters[0], StringComparison.Ordinal) ? parameters[1] : parameters[2];
		}
	}

	/// <summary>
	/// CONTAINS helper: b(value, {text, trueValue, falseValue}).
	/// </summary>
	internal class StringContainmentChecker
	{
		public string b(string value, string[] parameters)
		{
			return value != null && parameters[0] != null && value.IndexOf(parameters[0], StringComparison.Ordinal) >= 0 ? parameters[1] : parameters[2];
		}
	}

	/// <summary>
	/// CHARINDEX/INDEXOF helper: b(text, {find [, start]}) is the 0-based position of find in
	/// text from start, or -1.
	/// </summary>
	internal class StringPositionFinder
	{
		public string b(string text, string[] parameters)
		{
			int start = 0;
			if (parameters.Length > 1 && !string.IsNullOrEmpty(parameters[1]) && (!int.TryParse(parameters[1], out start) || start < 0))
			{
				throw MessageFormatter.i("INDEXOF", "The start location [{0}] is not a valid position.", new object[] { parameters[1] });
			}
			if (text == null || parameters[0] == null || start > text.Length)
			{
				return "-1";
			}
			return text.IndexOf(parameters[0], start, StringComparison.Ordinal).ToString();
		}
	}

	/// <summary>
	/// DAY helper: b(date, params) is the day of the month of the date.
	/// </summary>
	internal class StringFunctionHelper
	{
		public string b(string value, string[] parameters)
		{
			if (value == null)
			{
				return null;
			}
			try
			{
				return DateFormatHelper.R(value).I().ToString();
			}
			catch (Exception)
			{
				throw MessageFormatter.i("DAY", "Invalid date-time string.", new object[0]);
			}
		}
	}

	/// <summary>
	/// CURRENT_TIMESTAMP helper: b(value, params) is the current local time.
	/// </summary>
	internal class DateTimeClock
	{
		public string b(string value, string[] parameters)
		{
			return DateTime.Now.ToString();
		}
	}
}
