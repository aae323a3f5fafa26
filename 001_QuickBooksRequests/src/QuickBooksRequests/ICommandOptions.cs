/*
 * Contract for command-level settings: command text and name-value pairs, text formatting and
 * replacement, database, user, host and label, timeout, retry count, batch size, isolation, flags
 * and mode, plus enabled, transaction and logging switches. SetDatabase and SetUser return a
 * string, unlike the other setters.
 */
namespace QuickBooksRequests{
	internal interface ICommandOptions{
		
		void Reset();
		
		void SetCommandPair(string name, string value);
		
		string FormatText(string value, int line);
		
		string ReplaceText(string contents, string value);
		
		void SetCommandText(string value);
		
		void ClearCommand();
		
		string SetDatabase(string value);
		
		string GetDatabase();
		
		int GetTimeoutValue();
		
		short GetFlags();
		
		short GetMode();
		
		string SetUser(string value);
		
		int GetRetryCount();
		
		void SetRetryCount(int value);
		
		bool IsEnabled();
		
		void SetEnabled(bool value);
		
		int GetBatchSize();
		
		void SetBatchSize(int value);
		
		int GetIsolation();
		
		void SetIsolation(int value);
		
		void SetHost(string value);
		
		string GetHost();
		
		void SetLabel(string value);
		
		string GetLabel();
		
		bool HasTransaction();
		
		void SetTransaction(bool value);
		
		bool IsLogged();
		
		void SetLogged(bool value);
	}
	#pragma warning restore
}
