/*
 * Holds one named value for a command, along with the metadata DbParameter requires. Until a type
 * is set, it reports a type inferred from the current value. The dbTypeSet flag ties DbType and
 * ResetDbType together: setting DbType fixes the type, and ResetDbType returns to inference. The
 * parameter collection compares names through GetUnprefixedName, so "@id" and "id" find the same
 * parameter. Clone makes a shallow MemberwiseClone, so a reference-type Value is shared with the
 * copy.
 */
using System.Data.Common;
using QuickBooksRequests;

namespace System.Data.CData.QuickBooks {
  /// <summary>
  /// A parameter of a QuickBooksCommand, bound by name (with or without the "@" prefix) into its SQL.
  /// </summary>
  public class QuickBooksParameter : DbParameter, ICloneable {
    private string parameterName = "";
    private object value;
    private DbType dbType = DbType.String;
    /// <summary>
    /// True once DbType is assigned. While false, the getter infers the type from Value, so the
    /// String default shows only for a null or DBNull value.
    /// </summary>
    private bool dbTypeSet = false;
    private ParameterDirection direction = ParameterDirection.Input;
    private bool isNullable;
    private int size;
    private string sourceColumn = "";
    private bool sourceColumnNullMapping;
    private DataRowVersion sourceVersion = DataRowVersion.Current;

    public QuickBooksParameter() {}

    public QuickBooksParameter(string parameterName, DbType dbType) {
      this.ParameterName = parameterName;
      this.DbType = dbType;
    }

    public QuickBooksParameter(string parameterName, object value) {
      this.ParameterName = parameterName;
      this.Value = value;
    }

    /// <summary>
    /// The type set on the parameter, else the type of its value.
    /// </summary>
    public override DbType DbType {
      get {
        // The type is recomputed on every read. With no type set and Value = 5, it comes from
        // DataHelper.ToDbType(typeof(int)); assigning a string later changes the reported type
        // too.
        if (!dbTypeSet && value != null && value != DBNull.Value) {
          return DataHelper.ToDbType(value.GetType());
        }
        return dbType;
      }
      set {
        dbType = value;
        dbTypeSet = true;
      }
    }

    public override void ResetDbType() {
      dbType = DbType.String;
      dbTypeSet = false;
    }

    public override ParameterDirection Direction {
      get { return direction; }
      set { direction = value; }
    }

    public override bool IsNullable {
      get { return isNullable; }
      set { isNullable = value; }
    }

    public override string ParameterName {
      get { return parameterName; }
      // Null is stored as empty, so GetUnprefixedName can call StartsWith without a null check.
      set { parameterName = value ?? ""; }
    }

    public override int Size {
      get { return size; }
      set { size = value; }
    }

    public override string SourceColumn {
      get { return sourceColumn; }
      set { sourceColumn = value ?? ""; }
    }

    public override bool SourceColumnNullMapping {
      get { return sourceColumnNullMapping; }
      set { sourceColumnNullMapping = value; }
    }

    public override DataRowVersion SourceVersion {
      get { return sourceVersion; }
      set { sourceVersion = value; }
    }

    public override object Value {
      get { return value; }
      set { this.value = value; }
    }

    /// <summary>
    /// The name as the SQL refers to it, without the "@" prefix.
    /// </summary>
    internal string GetUnprefixedName() {
      // Only one leading '@' is removed: "@@x" gives "@x", and "x" comes back unchanged.
      return parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName;
    }

    public object Clone() {
      return MemberwiseClone();
    }
  }
}
