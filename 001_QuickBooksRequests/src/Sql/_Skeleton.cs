namespace QuickBooksRequests
{
  internal class SqlStatement { internal enum StatementKind { Select } }
  internal class ColumnRef { }
  internal abstract class Binding { public virtual bool IsAlwaysTrue(){return false;} public virtual Binding Clone(){return null;} public virtual void AppendSql(TextBuilder a, ReplicationMode b){} public virtual void ApplyRowValue(IEntityLookup a){} public virtual object Evaluate(IEntityLookup a){return null;} }
  internal class BinaryExpression : Binding { }
  internal class Expression { }
  internal enum BinaryOperator { None }
  internal enum ArgumentKind { Identifier }
  internal enum ColumnKind { Column }
  internal enum LookupKind { Table }
  internal class ColumnDef { }
  internal class CreateTableSpec { }
  internal enum ExecuteFlags { None }
  internal enum SchemaAccess { Data }
  internal class QueryDescriptor : SelectQuery { }
  internal class ResultSchema : System.Data.DataTable { }
  internal enum PseudoColumnKind { All }
  internal class ProcedureParameterTable : System.Data.DataTable { }
  internal class ViewColumnMetaTable : System.Data.DataTable { }
  internal partial class MetadataSchemaProvider { internal enum SearchMode { Default } }
  internal class TU : SelectQuery { }
  internal class xU : SelectQuery { }
  internal interface oP : ITextBuilder { }
  internal interface oV : ITextBuilder { }
  internal class Df { }
  internal class SyncBlock { }
  internal class SyncBlockReader { }
  internal class DateTimeClock { }
  internal class ExpressionEvalException : System.Exception { }
  internal class ReplicationMode { }
  internal static class FunctionArgs { }
  internal static class FunctionArgumentHelper { }
  internal class StringFunctionRunner { }
  internal class StringFunctionHelper { }
  internal class StringContainmentChecker { }
  internal class StringPositionFinder { }
  internal class JsonPathHelper { }
  internal static class FallbackFormatter { }
}
