/*
 * Static constructor sets inherited static fields f, w, m to 0, 1, 2.
 */
namespace QuickBooksRequests{
	internal sealed class ProviderSettings : ProviderBase{
		
		static ProviderSettings(){
			f = 0;
			w = 1;
			m = 2;
		}
	}
}
