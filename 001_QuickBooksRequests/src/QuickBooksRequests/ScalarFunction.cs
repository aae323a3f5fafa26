/*
 * Gathers leading then trailing arguments, in order, into one array and passes it to the
 * subclass's Evaluate, returning its result.
 */
namespace QuickBooksRequests
{
	internal abstract class ScalarFunction
	{
		public abstract string Evaluate(string[] args);

		public string Invoke(string[] leading, string[] trailing)
		{
			ItemList<string> values = new ItemList<string>();
			// A null or empty leading array is skipped, but trailing must not be null.
			if (leading != null && leading.Length > 0)
			{
				string[] array = leading;
				for (int i = 0; i < array.Length; i++)
				{
					string value = array[i];
					values.Add(value);
				}
			}
			if (trailing.Length > 0)
			{
				string[] array2 = trailing;
				for (int j = 0; j < array2.Length; j++)
				{
					string value = array2[j];
					values.Add(value);
				}
			}
			string[] args = new string[0];
			args = values.ToArray(typeof(string));
			// For example, leading {"a"} and trailing {"b","c"} give Evaluate {"a","b","c"}.
			string result = this.Evaluate(args);
			return result;
		}

		protected ScalarFunction()
		{
		}
	}
}
