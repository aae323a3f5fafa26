/*
 * Contract for setting one string parameter together with an integer delay.
 */
namespace QuickBooksRequests{
	internal interface IParameterSetter{
		
		void SetParameter(string value, int delay);
	}
	#pragma warning restore
}
