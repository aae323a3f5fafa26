/*
 * Transaction object that tracks whether it is still pending and forwards Commit and Rollback to
 * the owning connection, which decides whether the session does any work.
 */
using System;
using System.Data;
using System.Data.Common;

using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  public class QuickBooksTransaction : DbTransaction {
    private QuickBooksConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    public QuickBooksTransaction(QuickBooksConnection connection) : this(connection, IsolationLevel.ReadCommitted) {}
    public QuickBooksTransaction(QuickBooksConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    /// <summary>
    /// Commit or Rollback may run only once per transaction; open is cleared only after the
    /// connection call returns, so if CommitTransaction throws the transaction stays pending and
    /// Dispose will roll it back.
    /// </summary>
    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
      }
      if (connection != null) {
        connection.CommitTransaction();
      }
      open = false;
    }

    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending", new object[0]));
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }

    override protected DbConnection DbConnection {
      get { return connection; }
    }

    public QuickBooksConnection Connection {
      get { return connection; }
    }

    /// <summary>
    /// Disposing a pending transaction that has a connection rolls it back, so a using block
    /// without Commit undoes the work.
    /// </summary>
    override protected void Dispose(bool disposing) {
      if (disposing) {
        if (open && !(null == Connection)) {
          Rollback();
        }
      }
    }
  }
}
