/*
 * Contract for a callback that receives one IPropertyMap record per call.
 */
namespace QuickBooksRequests{
	internal interface IRecordConsumer{
		
		void Consume(IPropertyMap value);
	}
	#pragma warning restore
}
