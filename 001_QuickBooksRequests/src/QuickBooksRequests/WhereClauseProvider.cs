/*
 * Reads column comparisons out of a statement's WHERE condition through IStringResolver under the
 * key name _where. GetKeys and GetValue both walk the condition tree recursively, following both
 * sides of each BinaryExpression and reading the left operand of each ComparisonExpression.
 * GetKeys collects distinct lower-cased column names. GetValue collects the right-hand values for
 * one column, taking placeholders from the bound parameters.
 */
using System;
namespace QuickBooksRequests
{
	internal class WhereClauseProvider : IStringResolver {
		private SqlStatement statement = null;
		private ItemList<NamedValue> parameters = null;
		public WhereClauseProvider(SqlStatement statement, ItemList<NamedValue> parameters) {
			this.statement = statement;
			this.parameters = parameters;
		}
		public string GetKeyName()
		{
			string result = "_where";
			return result;
		}
		public string[] GetKeys()
		{
			if (statement.A == null || statement.A.WhereCondition == null)
			{
				return new string[0];
			}
			ItemList<string> names = new ItemList<string>();
			this.CollectColumnNames(statement.A.WhereCondition, names);
			return names.e(typeof(string)) as string[];
		}
		private void CollectColumnNames(Binding condition, ItemList<string> names)
		{
			// Nodes of any other kind are skipped, so only comparisons reached through
			// BinaryExpression nodes count.
			if ((object)condition is ComparisonExpression)
			{
				string name = ((ComparisonExpression) condition).LeftOperand.Text.ToLower();
				if (!names.Contains(name))
				{
					names.Add(name);
					return;
				}
			}
			else if ((object)condition is BinaryExpression)
			{
				BinaryExpression expression = (BinaryExpression) condition;
				Binding left = expression.V, right = expression.Y;
				this.CollectColumnNames(left, names);
				this.CollectColumnNames(right, names);
			}
		}
		public string SetValue(string key, string value) 
		{
			return null;
		}
		public string GetValue(string key)
		{
			if (statement.A == null || statement.A.WhereCondition == null)
			{
				return null;
			}
			ItemList<string> values = new ItemList<string>();
			string columnName = key;
			int position = 1;
			if ((position = key.IndexOf('#')) > -1)
			{
				columnName = TextHelper.K(key, 0, position);
				position = int.Parse(TextHelper.t(key, position + 1));
			}
			// position stays 1 unless the key has a '#'. In that case position is parsed from
			// TextHelper.t(key, position + 1) and columnName is taken from TextHelper.K; anything
			// below 1 is raised to 1.
			if (position <= 1) {
				position = 1;
			}

			CollectValues(statement.A.WhereCondition, parameters, columnName, values);
			// values.I() decides the result: 0 gives null, and 1 gives values.W(0) whatever the
			// position. Above 1, position picks values.W(position - 1), and a position greater
			// than values.I() throws a range error.
			if(values.I() == 0) {
				return null;
			} else if (values.I() > 1) {
				if (position > values.I()) {
					 throw MessageFormatter.i("_where", "Index out of range: The index must be between 1 and {0}.", values.I());
				}
				return values.W(position - 1);
			} else {
				return values.W(0);
			}
		}

		private void CollectValues(Binding condition, ItemList<NamedValue> parameterValues, string columnName, ItemList<string> values){
			if ((object)condition is ComparisonExpression){
				ComparisonExpression comparison = (ComparisonExpression) condition;
				string name = comparison.LeftOperand.Text.ToLower();
				if(TextHelper.W(columnName, name)){
					// A placeholder with no bound parameter adds nothing, a bound null adds an
					// empty string, and a literal adds its text as written.
					if(comparison.RightOperand.IsPlaceholder()) {
						NamedValue parameter = DataHelper.FindParameter(parameterValues, comparison.RightOperand.Text);
						if(parameter != null) {
							values.Add(parameter.Value == null ? "" : StringUtil.wJ(parameter.Value));
						}
					} else {
						values.Add(comparison.RightOperand.Text);
					}
				}
			}
			else if ((object)condition is BinaryExpression){
				this.CollectValues(((BinaryExpression) condition).V, parameterValues, columnName, values);
				this.CollectValues(((BinaryExpression) condition).Y, parameterValues, columnName, values);
			}
		}
	}
}
