/*
 * Exposes one shared factory whose Create methods each return a new object of the matching
 * QuickBooks class, built with its parameterless constructor.
 */
using System.Data.Common;

namespace System.Data.CData.QuickBooks {
  /// <summary>
  /// Creates the provider's ADO.NET objects (DbProviderFactories finds it by its static Instance field).
  /// </summary>
  public sealed class QuickBooksProviderFactory : DbProviderFactory {
    public static readonly QuickBooksProviderFactory Instance = new QuickBooksProviderFactory();

    /// <summary>
    /// Private, so Instance is the only factory that exists.
    /// </summary>
    private QuickBooksProviderFactory() {}

    public override DbConnection CreateConnection() {
      return new QuickBooksConnection();
    }

    public override DbCommand CreateCommand() {
      return new QuickBooksCommand();
    }

    public override DbParameter CreateParameter() {
      return new QuickBooksParameter();
    }

    public override DbDataAdapter CreateDataAdapter() {
      return new QuickBooksDataAdapter();
    }

    public override DbCommandBuilder CreateCommandBuilder() {
      return new QuickBooksCommandBuilder();
    }

    public override DbConnectionStringBuilder CreateConnectionStringBuilder() {
      return new QuickBooksConnectionStringBuilder();
    }
  }
}
