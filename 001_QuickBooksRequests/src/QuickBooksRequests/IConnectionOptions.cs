/*
 * Connection settings contract: server name, port, timeout, pool size, pooling and a
 * NativeCertificate state are get-and-set; encryption and read-only are only queried.
 */
namespace QuickBooksRequests{
	internal interface IConnectionOptions{
		
		void SetServerName(string value);
		
		string GetServerName();
		
		void SetPort(int value);
		
		int GetPort();
		
		void SetTimeout(int value);
		
		int GetTimeout();
		
		void SetPoolSize(int value);
		
		int GetPoolSize();
		
		void SetPooling(bool value);
		
		bool GetPooling();
		
		bool IsEncrypted();
		
		bool IsReadOnly();
		
		void SetState(NativeCertificate value);
		
		NativeCertificate GetState();
	}
	#pragma warning restore
}
