using System.Data;
using System.Data.Common;
using System.ComponentModel;

namespace System.Data.CData.QuickBooks {
[
  ToolboxItem("System.Data.CData.QuickBooks.QuickBooksDataAdapterToolboxItem, System.Data.CData.QuickBooks.Designer, Version=15.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"),
  Designer("System.Data.CData.QuickBooks.QuickBooksDataAdapterDesigner, System.Data.CData.QuickBooks.Designer, Version=15.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")
]
/// <summary>
/// Represents a set of commands and a database connection that are used to fill
/// the DataSet and update a QuickBooks database.
/// </summary>
public class QuickBooksDataAdapter : 
DbDataAdapter, 
IDbDataAdapter {

  /// <summary>
  /// These keys index the component's Events list. Each event's handlers live under its own key, so
  /// the two objects must stay distinct and shared by the add, remove and raise paths.
  /// </summary>
  private static readonly object EventRowUpdated = new object();
  private static readonly object EventRowUpdating = new object();

  private QuickBooksCommand selectCommand;

  private QuickBooksCommand insertCommand;

  private QuickBooksCommand updateCommand;

  private QuickBooksCommand deleteCommand;

  /// <summary>
  /// Gets or sets addition information about the component
  /// </summary>
  /// <value>A string containing addition information about the component.</value>
  [
    DefaultValue("CData ADO.NET Provider for QuickBooks 2015 - www.cdata.com"),
    Description("Information about the component. Click to visit the product web page."),
    ParenthesizePropertyName(true),
    Editor(typeof(AboutQuickBooksConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor)) 
  ]
  public string About {
    // Always returns this fixed text, whatever was assigned. It differs from the DefaultValue
    // text, so designers treat the property as non-default.
    get {return "CData ADO.NET Provider for QuickBooks 2015 [Build 5998]";}
    // Assigned values are discarded.
    set {}
  }

  /// <summary>
  /// Initializes a new instance of the QuickBooksDataAdapter class.
  /// </summary>
  public QuickBooksDataAdapter() : base() {}

  /// <summary>
  /// Initializes a new instance of the QuickBooksDataAdapter class with the
  /// specified <see cref="QuickBooksCommand"/> as the SelectCommand property.
  /// </summary>
  /// <remarks>
  /// <para>Initializes a new instance of the QuickBooksDataAdapter class with the
  /// specified selectCommand as the SelectCommand property.
  /// </para>
  /// </remarks>
  /// <param name="command">
  /// A <see cref="QuickBooksCommand"/> that is a SELECT statement or stored procedure
  /// and is set as the <see cref="SelectCommand"/> property of the QuickBooksDataAdapter.
  /// </param>
  /// <see cref="QuickBooksDataAdapter()"/>
  /// <see cref="QuickBooksDataAdapter(String, QuickBooksConnection)"/>
  /// <see cref="QuickBooksDataAdapter(String, String)"/>
  public QuickBooksDataAdapter(QuickBooksCommand command) : this() {
    // Stores the given reference without cloning it, so later changes to the command are seen by
    // the adapter.
    this.selectCommand = command;
  }

  /// <summary>
  /// Initializes a new instance of the QuickBooksDataAdapter class with a SelectCommand 
  /// and a QuickBooksConnection object.
  /// </summary>
  /// <param name="commandText">A String that is an SQL SELECT statement or stored procedure
  /// to be used by the <see cref="SelectCommand"/> property of the QuickBooksDataAdapter.
  /// </param>
  /// <param name="connection">A <see cref="QuickBooksConnection"/> that represents the 
  /// connection.
  /// </param>
  /// <remarks>
  /// <para>When SelectCommand is assigned to a previously created 
  /// <see cref="QuickBooksCommand"/>, the QuickBooksCommand is not cloned. The SelectCommand 
  /// maintains a reference to the previously created QuickBooksCommand object.
  /// </para>
  /// </remarks>
  public QuickBooksDataAdapter(string commandText, QuickBooksConnection connection) : this() {
    // The given connection is shared with the caller and not copied.
    this.SelectCommand = new QuickBooksCommand(commandText, connection);
  }

  /// <summary>
  /// Initializes a new instance of the QuickBooksDataAdapter class with a SelectCommand 
  /// and a ConnectionString.
  /// </summary>
  /// <param name="commandText">A String that is an SQL SELECT statement or stored 
  /// procedure to be used by the  <see cref="SelectCommand"/> property of the 
  /// QuickBooksDataAdapter.
  /// </param>
  /// <param name="connectionString">The connection string</param>
  /// <remarks>
  /// <para>When SelectCommand is assigned to a previously created 
  /// <see cref="QuickBooksCommand"/>, the QuickBooksCommand is not cloned. The SelectCommand 
  /// maintains a reference to the previously created QuickBooksCommand object.
  /// </para>
  /// <note>If the QuickBooksConnection is closed before <see cref="Fill"/> is called, it is
  /// opened to retrieve data, then closed. If the connection is open when you call
  /// <see cref="Fill"/>, it remains open.
  /// </note>
  /// </remarks>
  public QuickBooksDataAdapter(string commandText, string connectionString) : this() {
    // Every adapter built this way gets a separate connection instance from the string.
    this.SelectCommand = new QuickBooksCommand(commandText, new QuickBooksConnection(connectionString));
  }

  /// <summary>
  /// Gets or sets the available SelectCommand
  /// </summary>
  /// <value>A <see cref="QuickBooksCommand"/> that is used to select records 
  /// in the data source.
  /// </value>
  public QuickBooksCommand SelectCommand {
    get { return this.selectCommand; }
    // Stores the reference as given, and null is accepted.
    set { this.selectCommand = value; }
  }

  /// <summary>
  /// Each explicit interface setter casts its value. A command of any other IDbCommand type throws
  /// InvalidCastException, while null is stored as is.
  /// </summary>
  IDbCommand IDbDataAdapter.SelectCommand {
    get { return this.selectCommand; }
    set { this.selectCommand = (QuickBooksCommand)value; }
  }

  /// <summary>
  /// Gets or sets a transact-SQL statement used to update, insert, or delete 
  /// records in the data set.
  /// </summary>
  /// <value>A <see cref="QuickBooksCommand"/> used to insert new records into 
  /// the data source.
  /// </value>
  public QuickBooksCommand InsertCommand {
    get { return this.insertCommand; }
    set { this.insertCommand = value; }
  }

  IDbCommand IDbDataAdapter.InsertCommand {
    get { return this.insertCommand; }
    // Same cast rule as SelectCommand: only QuickBooksCommand or null is accepted.
    set { this.insertCommand = (QuickBooksCommand)value; }
  }

  /// <summary>
  /// Gets or sets a transact-SQL statement used to update records in the data 
  /// source.
  /// </summary>
  /// <value>A <see cref="QuickBooksCommand"/> used to update records in the data 
  /// source.
  /// </value>
  public QuickBooksCommand UpdateCommand {
    get { return this.updateCommand; }
    set { this.updateCommand = value; }
  }

  IDbCommand IDbDataAdapter.UpdateCommand {
    get { return this.updateCommand; }
    // Same cast rule as SelectCommand: only QuickBooksCommand or null is accepted.
    set { this.updateCommand = (QuickBooksCommand)value; }
  }

  /// <summary>
  /// Gets or sets a transact-SQL statement used to delete records from the data 
  /// set.
  /// </summary>
  /// <value>A <see cref="QuickBooksCommand"/> used to delete records in the 
  /// data source.
  /// </value>
  public QuickBooksCommand DeleteCommand {
    get { return this.deleteCommand; }
    set { this.deleteCommand = value; }
  }

  IDbCommand IDbDataAdapter.DeleteCommand {
    get { return this.deleteCommand; }
    // Same cast rule as SelectCommand: only QuickBooksCommand or null is accepted.
    set { this.deleteCommand = (QuickBooksCommand)value; }
  }

  /// <summary>Creates a RowUpdatedEvent to assist with Updates.</summary>
  /// <remarks>Create a new RowUpdatedEvent to assist with updates to the
  /// Data Source.</remarks>
  /// <param name="dataRow">The DataRow sent through an CData.QuickBooks.QuickBooksDataAdapter.Update</param>
  /// <param name="command">The SQL command executed during the Update command</param>
  /// <param name="statementType">Determines if the SQL command is an INSERT, UPDATE, DELETE, or SELECT command</param>
  /// <param name="tableMapping">The DataTableMapping that mapps data to tables in a DataSet</param>
  /// <returns>A new RowUpdatedEventArgs object of the row being updated.</returns>
  protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
    // Returns the provider's own subclass so handlers receive TemplateRowUpdatedEventArgs during
    // Update.
    RowUpdatedEventArgs args = new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    return args;
  }

  /// <summary>Creates a RowUpdatingEvent to assist with Updates.</summary>
  /// <remarks>Create a new RowUpdatingEvent to assist with updates to the
  /// Data Source.</remarks>
  /// <param name="dataRow">The DataRow sent through an CData.QuickBooks.QuickBooksDataAdapter.Update</param>
  /// <param name="command">The SQL command executed during the Update command</param>
  /// <param name="statementType">Determines if the SQL command is an INSERT, UPDATE, DELETE, or SELECT command</param>
  /// <param name="tableMapping">The DataTableMapping that mapps data to tables in a DataSet</param>
  /// <returns>A new RowUpdatingEventArgs object of the row being updated.</returns>
  protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) { 
    // Returns the provider's own subclass so handlers receive TemplateRowUpdatingEventArgs during
    // Update.
    RowUpdatingEventArgs args = new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    return args;
  }

  /// <summary>Raises a RowChanging event to notify the source when a row within a
  /// DataSet is about to be updated.</summary>
  /// <remarks>Raises an event to notify the CData.QuickBooks.QuickBooksDataAdapter
  /// that a row in DataSet is about to be updated.</remarks>
  /// <param name="value">A CData.QuickBooks.TemplateRowUpdatingEventArgs indicating
  /// which row in the DataSet is being updated in the Data Source.</param>
  protected override void OnRowUpdating(RowUpdatingEventArgs value) {
    // The entry is null when nobody subscribed, and then nothing is raised. Null arguments are
    // skipped as well.
    RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
    if ((null != handler) && (null != value)) {
      handler(this, value);
    }
  }

  /// <summary>Raises a RowChanged event to notify the source after a row within a
  /// DataSet has been updated.</summary>
  /// <remarks>Raises an event to notify the CData.QuickBooks.QuickBooksDataAdapter
  /// that a row in DataSet has been updated.</remarks>
  /// <param name="value">A CData.QuickBooks.TemplateRowUpdatingEventArgs indicating
  /// which row in the DataSet is being updated in the Data Source.</param>
  protected override void OnRowUpdated(RowUpdatedEventArgs value) { 
    // Reads the same key that the RowUpdated accessors use, so only handlers added through that
    // event are called.
    RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
    if ((null != handler) && (null != value)) {
      handler(this, value);
    }
  }

  /// <summary>Event raised when a row within a DataSet is updating</summary>
  /// <remarks>Specifies the delegate callback to be used 
  /// with the CData.QuickBooks.QuickBooksDataAdapter.OnRowUpdating</remarks>
  public event RowUpdatingEventHandler RowUpdating {
    // Handlers are combined under EventRowUpdating, and OnRowUpdating reads them from there.
    add { this.Events.AddHandler(EventRowUpdating, value); }
    remove { this.Events.RemoveHandler(EventRowUpdating, value); }
  }

  /// <summary>Event raised after a row within a DataSet has been updated</summary>
  /// <remarks>Specifies the delegate callback to be used 
  /// with the CData.QuickBooks.QuickBooksDataAdapter.OnRowUpdated</remarks>
  public event RowUpdatedEventHandler RowUpdated {
    // Handlers are combined under EventRowUpdated, and OnRowUpdated reads them from there.
    add { this.Events.AddHandler(EventRowUpdated, value); }
    remove { this.Events.RemoveHandler(EventRowUpdated, value); }
  }
}
}
