/*
 * Handler signature for events raised after a row update, carrying RowUpdatedEventArgs.
 */
namespace System.Data.CData.QuickBooks{
	using System.Data.Common;
	
	public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);
}
