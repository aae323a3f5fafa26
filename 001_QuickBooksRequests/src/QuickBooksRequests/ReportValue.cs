using System;

namespace QuickBooksRequests {
	/// <summary>
	/// A value of a qbXML report enumeration (the typesafe enum pattern of GeneralDetailReportType):
	/// one instance per value, written as the element the value belongs to.
	/// </summary>
	internal abstract class ReportValue : QbxmlElement {
		private readonly string name;
		private readonly string typeName;

		protected ReportValue(string typeName, string name) : base(typeName, name) {
			this.typeName = typeName;
			this.name = name;
		}

		public string GetName() {
			return this.name;
		}

		/// <summary>
		/// The value of values named text (ignoring case).
		/// </summary>
		protected static T Parse<T>(T[] values, string text) where T : ReportValue {
			if (text == null) {
				throw new QbxmlException("QBEN" + values[0].typeName + "Type parsing error. The value cannot be null.");
			}
			foreach (T value in values) {
				if (value.name.ToLower().Equals(text.ToLower())) {
					return value;
				}
			}
			throw new QbxmlException("QBEN" + values[0].typeName + "Type parsing error. The value [" + text + "] is not recognized as a valid value.");
		}

		/// <summary>
		/// The names of values in upper case, separated by ", ", for the input descriptions.
		/// </summary>
		protected static string JoinNames(ReportValue[] values) {
			return string.Join(", ", Array.ConvertAll(values, value => value.name.ToUpper()));
		}
	}
}
