using System;
using System.Globalization;

namespace QuickBooksRequests
{
	/// <summary>
	/// Numeric argument helpers of the SQL math functions. FunctionArgs is the same helper
	/// under its other name; the readable names call the short ones.
	/// </summary>
	internal class FunctionArgumentHelper
	{
		/// <summary>Parses a number (invariant, else current culture) into values[0]; false if it is not one.</summary>
		public static bool R(string text, double[] values)
		{
			return text != null && (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out values[0]) || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out values[0]));
		}

		/// <summary>Parses a number (invariant, else current culture) into values[0]; false if it is not one.</summary>
		public static bool I(string text, float[] values)
		{
			return text != null && (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out values[0]) || float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out values[0]));
		}

		/// <summary>Reports an argument that is not a number.</summary>
		public static void K(string function, string value)
		{
			throw MessageFormatter.i(function, "The value [{0}] is not a valid number.", new object[] { value });
		}

		/// <summary>Reports an argument that is not a float.</summary>
		public static void U(string function, string value)
		{
			throw MessageFormatter.i(function, "The value [{0}] is not a valid float.", new object[] { value });
		}

		/// <summary>Reports an argument out of the allowed range.</summary>
		public static void D(string function, string value)
		{
			throw MessageFormatter.i(function, "The value [{0}] is out of range.", new object[] { value });
		}

		/// <summary>The smallest integer not less than the value.</summary>
		public static long l(double value)
		{
			return (long)Math.Ceiling(value);
		}

		/// <summary>The integer value of a whole number.</summary>
		public static long x(double value)
		{
			return (long)value;
		}

		/// <summary>Radians to degrees.</summary>
		public static double S(double radians)
		{
			return radians * 180.0 / Math.PI;
		}

		public static bool TryParseDouble(string text, double[] values)
		{
			return R(text, values);
		}

		public static bool TryParseFloat(string text, float[] values)
		{
			return I(text, values);
		}

		public static void ReportInvalidNumber(string function, string value)
		{
			K(function, value);
		}

		public static void ReportInvalidFloat(string function, string value)
		{
			U(function, value);
		}
	}

	internal sealed class FunctionArgs : FunctionArgumentHelper
	{
	}
}
