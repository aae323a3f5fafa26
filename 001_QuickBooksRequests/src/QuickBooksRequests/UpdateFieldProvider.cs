/*
 * Exposes the columns listed in statement.A through IStringResolver under the key name _update.
 * GetKeys returns each column's name, plus an extra "null:" key when the column's value is the
 * SqlToken.Null token. GetValue finds a column by lower-cased name and returns its literal text,
 * or for a placeholder the bound parameter's value as a string.
 */
using System;
namespace QuickBooksRequests
{
	internal class UpdateFieldProvider : IStringResolver {
		internal static byte[] cachedBytes;
		SqlStatement statement = null;
		ItemList<NamedValue> parameters = null;
		public UpdateFieldProvider(SqlStatement statement, ItemList<NamedValue> parameters) {
			this.statement = statement;
			this.parameters = parameters;
		}
		public string GetKeyName()
		{
			string result = "_update";
			return result;
		}
		public string[] GetKeys()
		{
			// When statement.l() and statement.D() are both null, no keys are returned, and
			// GetValue likewise returns null.
			if (statement.l() == null && statement.D() == null)
			{
				return new string[0];
			}
			ItemList<string> keys = new ItemList<string>();
			using (ItemEnumerator<ColumnRef> columns = statement.A.Columns.D())
			{
				while (columns.MoveNext())
				{
					ColumnRef column = columns.Current;
					keys.Add(column.x);
					if ((object)column.w == SqlToken.Null)
					{
						keys.Add("null:" + column.x);
					}
				}
			}
			return keys.e(typeof(string)) as string[];
		}
		public string SetValue(string key, string value) 
		{
			return null;
		}
		public string GetValue(string key)
		{
			if (statement.l() == null && statement.D() == null || key == null || key.Length == 0)
			{
				return null;
			}
			using (ItemEnumerator<ColumnRef> columns = statement.A.Columns.D())
			{
				while (columns.MoveNext())
				{
					ColumnRef column = columns.Current;
					if (column.x.ToLower().Equals(key.ToLower()))
					{
						if (column.w.IsPlaceholder())
						{
							// A placeholder with no bound parameter or a null value returns
							// nothing here; the loop goes on and a later column of the same name
							// may still match.
							NamedValue parameter = DataHelper.FindParameter(parameters, column.w.Text);
							if (parameter != null && parameter.Value != null)
							{
								return parameter.Value.ToString();
							}
						}
						else
						{
							// An explicit NULL token returns null rather than its text.
							if ((object)column.w == SqlToken.Null)
							{
								return null;
							}
							return column.w.Text;
						}
					}
				}
			}
			return null;
		}
	}
}
