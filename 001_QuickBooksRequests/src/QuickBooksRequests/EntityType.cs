/*
 * EntityTypeFilter values with one instance per name, in list order. f and Default are both
 * Values[0], All, the scope that EntityFilter starts with. The private constructor keeps these the
 * only instances.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// EntityTypeFilter values of EntityFilter; All (no type filter) is the default.
	/// </summary>
	internal sealed class EntityType : ReportValue {
		private static readonly EntityType[] Values = System.Array.ConvertAll("All Customer Employee OtherName Vendor".Split(' '), name => new EntityType(name));
		public static readonly EntityType f = Values[0], Default = Values[0];

		private EntityType(string name) : base("EntityTypeFilter", name) {
		}

		public static EntityType J(string text) {
			return Parse(Values, text);
		}

		public static string x() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string N() {
			return this.GetName();
		}
	}
}
