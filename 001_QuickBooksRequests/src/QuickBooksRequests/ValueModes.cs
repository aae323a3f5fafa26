/*
 * Parses and names the null-value and empty-value modes of a connection, kept as bit flags in one
 * int. The read choice sits in bits 16 to 23, the update choice in bits 8 to 15 and the insert
 * choice in bits 0 to 7. ParseNull and ParseEmpty read a list of mode names and reject unknown
 * names or a second choice for one operation. Any operation left unset gets the null or empty
 * default. The Get*Name methods turn each byte back into its name.
 */
using System;
using System.Data.Common;

namespace QuickBooksRequests
{
	internal class ValueModes {
		/// <summary>
		/// Two-way tables between mode names and flag values, filled by the static constructor.
		/// </summary>
		private static KeyedCollection<string, int> modesByName = new KeyedCollection<string, int>();
		private static KeyedCollection<int, string> namesByMode = new KeyedCollection<int, string>();
		public static ValueModes nullMode = new ValueModes(65793);
		public static ValueModes emptyMode = new ValueModes(131586);
		internal int flags = 0;
		
		static ValueModes() {
			ValueModes.modesByName.e("READASNULL", 65536);
			ValueModes.modesByName.e("READASEMPTY", 131072);
			ValueModes.modesByName.e("UPDATETONULL", 256);
			ValueModes.modesByName.e("UPDATETOEMPTY", 512);
			ValueModes.modesByName.e("IGNOREINUPDATE", 1024);
			ValueModes.modesByName.e("INSERTASNULL", 1);
			ValueModes.modesByName.e("INSERTASEMPTY", 2);
			ValueModes.modesByName.e("IGNOREININSERT", 4);
			ValueModes.namesByMode.e(65536, "READASNULL");
			ValueModes.namesByMode.e(131072, "READASEMPTY");
			ValueModes.namesByMode.e(256, "UPDATETONULL");
			ValueModes.namesByMode.e(512, "UPDATETOEMPTY");
			ValueModes.namesByMode.e(1024, "IGNOREINUPDATE");
			ValueModes.namesByMode.e(1, "INSERTASNULL");
			ValueModes.namesByMode.e(2, "INSERTASEMPTY");
			ValueModes.namesByMode.e(4, "IGNOREININSERT");
		}
		private ValueModes(int value) {
			this.flags = value;
		}
		public static ValueModes ParseEmpty(string text) {
			if(text == null || text.Length <= 0) {
				return ValueModes.emptyMode;
			}
			return ValueModes.Create(text, new int[] { ValueModes.modesByName.c("READASEMPTY"), ValueModes.modesByName.c("UPDATETOEMPTY"), ValueModes.modesByName.c("INSERTASEMPTY") });
		}
		public static ValueModes ParseNull(string text) {
			if(text == null || text.Length <= 0) {
				return ValueModes.nullMode;
			}
			return ValueModes.Create(text, new int[] { ValueModes.modesByName.c("READASNULL"), ValueModes.modesByName.c("UPDATETONULL"), ValueModes.modesByName.c("INSERTASNULL") });
		}
		/// <summary>
		/// Example with ParseNull("ReadAsEmpty"): flags become 131072, so the read byte is 2 and
		/// that one bit is kept. The update and insert bytes are 0, so 256 and 1 are added, giving
		/// READASEMPTY, UPDATETONULL and INSERTASNULL.
		/// </summary>
		private static ValueModes Create(string text, int[] defaults) {
			ValueModes result = new ValueModes(0);
			result.ParseModes(text);
			int read = result.GetReadFlags();
			if(read == 0) {
				result.flags |= defaults[0];
			}
			else if(ValueModes.CountBits(read) > 1) {
				throw MessageFormatter.i("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.");
			}
			int update = result.GetUpdateFlags();
			if(update == 0) {
				result.flags |= defaults[1];
			}
			else if(ValueModes.CountBits(update) > 1) {
				throw MessageFormatter.i("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
			}
			int insert = result.GetInsertFlags();
			if(insert == 0) {
				result.flags |= defaults[2];
			}
			else if(ValueModes.CountBits(insert) > 1) {
				throw MessageFormatter.i("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
			}
			return result;
		}
		/// <summary>
		/// Each pass clears the lowest set bit, so the loop counts set bits: 6 becomes 4, then 0,
		/// giving 2.
		/// </summary>
		private static int CountBits(int value) {
			int count = 0;
			while(value != 0) {
				count++;
				value &= (value - 1);
			}
			return count;
		}
		public void ParseModes(string text) {
			string[] modes = StringUtil.S(text, true, ',');
			foreach(string mode in modes) {
				this.AddMode(mode);
			}
		}
		private void AddMode(string mode) {
			// Names are upper-cased before lookup, so ReadAsNull and READASNULL both match; an
			// unknown name throws.
			string key = mode.ToUpper();
			if(!ValueModes.modesByName.ContainsKey(key)) {
				throw MessageFormatter.i("ConnectionException", "Unknown mode encountered: [{0}]", mode);
			}
			this.flags |= ValueModes.modesByName.c(key);
		}
		private int GetReadFlags() {
			int result = (this.flags >> 16) & 255;
			return result;
		}
		private int GetUpdateFlags() {
			int result = (this.flags >> 8) & 255;
			return result;
		}
		private int GetInsertFlags() {
			int result = this.flags & 255;
			return result;
		}
		public string GetReadName() {
			// The mask keeps the read byte in place instead of shifting it, so the result matches
			// the namesByMode keys directly: 131072 stays 131072 and maps to READASEMPTY.
			string result = ValueModes.namesByMode.c(this.flags & 16711680);
			return result;
		}
		public string GetUpdateName() {
			string result = ValueModes.namesByMode.c(this.flags & 65280);
			return result;
		}
		public string GetInsertName() {
			string result = ValueModes.namesByMode.c(this.flags & 255);
			return result;
		}
	}
}
