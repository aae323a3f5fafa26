/*
 * Holds one column mapping: a name, type name and precision set at construction, plus a mapped
 * name that can be assigned later.
 */
using System.Data.Common;
using System.Security.Cryptography;
namespace QuickBooksRequests
{
	internal class MappingInfo {
		string name = null;
		string typeName = null;
		string mappedName = null;
		/// <summary>
		/// Stays -1 when the parameterless constructor is used.
		/// </summary>
		int precision = -1;
		public MappingInfo() {}
		public MappingInfo(string name, string typeName, int precision) {
			this.name = name;
			this.typeName = typeName;
			this.precision = precision;
		}
		public string GetName() {
			string result = name;
			return result;
		}
		public string GetTypeName() {
			string result = typeName;
			return result;
		}
		public int GetPrecision() {
			int result = precision;
			return result;
		}
		public string GetMappedName() {
			string result = mappedName;
			return result;
		}
		public void SetMappedName(string value) {
			mappedName = value;
		}
	}
}
