namespace QuickBooksRequests{
	using System.Data.Common;
	
	internal delegate void RowUpdatingHandler(object sender, RowUpdatingEventArgs e);
}
