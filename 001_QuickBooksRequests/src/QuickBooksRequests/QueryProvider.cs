/*
 * Resolves keys for one SQL statement through an ExpressionVisitor, behind IStringResolver.
 * GetValue returns cacheKey for _hashcode. Otherwise it builds the query to describe: a SELECT *
 * that keeps the WHERE condition and prefix when the statement has an O() part, or a statement
 * from Ym().QueryName when that exists. That query goes to the visitor's Describe together with
 * the index, parameters, key reference, connection and the cache collection, which persists across
 * calls. ResetKey draws a fresh key from KeyGenerator.
 */
using System;
namespace QuickBooksRequests
{
	internal class QueryProvider : IStringResolver {
		private int index;
		private SqlStatement statement = null;
		private ItemList<NamedValue> parameters = null;
		private MetadataCacheConnection connection = null;
		private ExpressionVisitor visitor = null;
		private IKeyReference keyReference = new IKeyReference();
		public KeyedCollection<string, ItemList<IPropertyMap>> cache = new KeyedCollection<string, ItemList<IPropertyMap>>();
		public string cacheKey = KeyGenerator.Generate();
		internal QueryProvider(int index, SqlStatement statement, ItemList<NamedValue> parameters, MetadataCacheConnection connection) {
			this.index = index;
			this.parameters = parameters;
			this.statement = statement;
			this.connection = connection;
			this.visitor = ProviderRegistry.b().Create();
		}
		public SqlStatement GetCommand()
		{
			SqlStatement result = this.statement;
			return result;
		}
		public String GetValue(String key)
		{
			SqlStatement query = this.statement;
			String description = "";
			if (key.Equals("_hashcode"))
			{
				return this.cacheKey;
			}
			else if (this.statement != null && this.statement.O() != null)
			{
				QueryDescriptor select = new QueryDescriptor();
				select.WhereCondition = ((SelectQuery) this.statement.O()).WhereCondition;
				select.Prefix = this.statement.O().Prefix;
				select.Columns.Add(new ColumnRef("*"));
				query = SqlStatement.N(select);
			}
			// When both parts exist, this query replaces the SELECT * one; if building it throws,
			// the earlier query is kept.
			if (this.statement != null && this.statement.Ym() != null)
			{
				try
				{
					query = SqlStatement.E(this.statement.Ym().QueryName);
				}
				catch(System.Exception) {
				}
			}
			// Without a visitor the result stays the empty string.
			if (this.visitor != null)
			{
				description = this.visitor.Describe(key, new TableResolver(this.index, query, this.cache, this.parameters, this.keyReference, this.connection));
			}
			return description;
		}
		public String SetValue(String key, String value) 
		{
			return null;
		}
		public String[] GetKeys()
		{	
			ItemList<string> names = this.visitor.GetColumns();
			String[] result = names.e(typeof(String)) as String[];
			return result;
		}
		public String GetKeyName()
		{
			String result = "_query";
			return result;
		}
		public void SetParameters(IKeyReference reference)
		{
			if( reference != null )
			{
				this.keyReference = reference;
			}
		}
		public void ResetKey()
		{
			this.cacheKey = KeyGenerator.Generate();
		}
		public void SetIndex(int value)
		{
			this.index = value;
		}
	}
}
