using System.Data;
using System.Data.Common;

namespace System.Data.CData.QuickBooks {
/// <summary> 
/// Provides data for the RowUpdating event. 
/// </summary>
internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {

  /// <summary> 
  /// Initializes a new instance of the TemplateRowUpdatingEventArgs class.
  /// </summary>
  /// <param name="row">The DataRow to send through the event.</param>
  /// <param name="command">The IDbCommand to execute during the event.</param>
  /// <param name="statementType">Whether the command is an UPDATE, DELETE or
  /// INSERT command.</param>
  /// <param name="tableMapping">The DataTableMapping that was used to perform the update.</param>
  public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    : base(row, command, statementType, tableMapping) {
  }
}
}
