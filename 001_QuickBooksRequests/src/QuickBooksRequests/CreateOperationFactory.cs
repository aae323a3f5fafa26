/*
 * Each Create call builds and returns a new DelegatingSchemaSource, typed as an ExpressionVisitor.
 */
namespace QuickBooksRequests {
	internal sealed class CreateOperationFactory : OperationBase {
		public override ExpressionVisitor Create() {
			ExpressionVisitor source = new DelegatingSchemaSource();
			return source;
		}
	}
}
