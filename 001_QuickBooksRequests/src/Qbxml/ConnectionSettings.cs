namespace QuickBooksRequests {
	// The owner of the Account component (AccountRecord): receives its events through QbConnection.Notifier.
	internal interface ConnectionSettings : IWarningSink { }
}
