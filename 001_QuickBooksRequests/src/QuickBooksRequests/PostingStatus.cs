/*
 * PostingStatusFilter values with one instance per name, in list order. V and Default are both
 * Values[0], Either. PZ parses text, and Xg and GetAllNames return the same joined names.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// PostingStatusFilter values of the report requests.
	/// </summary>
	internal sealed class PostingStatus : ReportValue {
		private static readonly PostingStatus[] Values = System.Array.ConvertAll("Either NonPosting Posting".Split(' '), name => new PostingStatus(name));
		public static readonly PostingStatus V = Values[0], Default = Values[0];

		private PostingStatus(string name) : base("PostingStatusFilter", name) {
		}

		public static PostingStatus PZ(string text) {
			return Parse(Values, text);
		}

		public static string Xg() {
			return JoinNames(Values);
		}

		public static string GetAllNames() {
			return JoinNames(Values);
		}

		public string Xk() {
			return this.GetName();
		}
	}
}
