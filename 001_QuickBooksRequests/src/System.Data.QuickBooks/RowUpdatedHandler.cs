namespace QuickBooksRequests{
	using System.Data.Common;
	
	internal delegate void RowUpdatedHandler(object sender, RowUpdatedEventArgs e);
}
