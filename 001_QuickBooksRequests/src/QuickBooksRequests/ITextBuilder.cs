/*
 * Declares a contract that turns two string arrays into text and exposes a text getter.
 */
namespace QuickBooksRequests{
	using System.Data.Common;
	
	internal interface ITextBuilder{
		
		string Invoke(string[] input, string[] names);
		
		string GetText();
	}
	#pragma warning restore
}
