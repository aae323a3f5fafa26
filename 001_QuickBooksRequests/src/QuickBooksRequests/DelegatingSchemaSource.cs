using System.Reflection.Emit;

namespace QuickBooksRequests{
	/// <summary>Supplies columns and table descriptions by delegating to a filter query translator.</summary>
	internal class DelegatingSchemaSource : ExpressionVisitor{

	/// <summary>
	/// Both members forward to a translator that each instance creates along with itself. No shown
	/// code replaces it.
	/// </summary>
	public override ItemList<string> GetColumns (){

		ItemList<string> columns = translator.GetColumns();

		return columns;

	}

	public override string Describe (string name, TableResolver resolver){

		string description = translator.Describe(name,resolver);

		return description;              

	}//End Describe method.

	//Data storage only following.
	FilterQueryTranslator translator = new FilterQueryTranslator();
   
}//End class DelegatingSchemaSource

}//End of namespace
