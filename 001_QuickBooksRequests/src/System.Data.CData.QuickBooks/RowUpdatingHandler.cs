/*
 * Handler signature for events raised before a row update, carrying RowUpdatingEventArgs.
 */
namespace System.Data.CData.QuickBooks{
	using System.Data.Common;
	
	public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
}
