/*
 * JobReportType values with one instance per name, in list order. W is Values[0],
 * ItemEstimatesVsActuals. t parses text against Values and y joins their names, both through the
 * ReportValue base.
 */
namespace QuickBooksRequests {
	/// <summary>
	/// JobReportType values of JobReportQuery.
	/// </summary>
	internal sealed class JobReportTypes : ReportValue {
		private static readonly JobReportTypes[] Values = System.Array.ConvertAll("ItemEstimatesVsActuals ItemProfitability JobEstimatesVsActualsDetail JobEstimatesVsActualsSummary JobProfitabilityDetail JobProfitabilitySummary".Split(' '), name => new JobReportTypes(name));
		public static readonly JobReportTypes W = Values[0];

		private JobReportTypes(string name) : base("JobReportType", name) {
		}

		public static JobReportTypes t(string text) {
			return Parse(Values, text);
		}

		public static string y() {
			return JoinNames(Values);
		}

		public string D() {
			return this.GetName();
		}
	}
}
