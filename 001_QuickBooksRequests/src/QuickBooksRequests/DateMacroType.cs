/*
 * Defines the closed set of relative date ranges a DateMacroFilter can carry, with one shared
 * instance per macro holding its exact name. The private constructor on a sealed class means the
 * static fields are the only instances, so Parse hands back one of them and callers may compare
 * macros by reference. Parse matches text against the names case-insensitively. GetAllNames
 * returns a precomputed, upper-cased, comma-separated list of every name, suitable for listing the
 * accepted values.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class DateMacroType
	{
		/// <summary>
		/// Static field initializers run in textual order, so every instance from here down to
		/// NextYear exists before allNames below is built from them.
		/// </summary>
		public static readonly DateMacroType All = new DateMacroType("All");

		public static readonly DateMacroType Today = new DateMacroType("Today");

		public static readonly DateMacroType ThisWeek = new DateMacroType("ThisWeek");

		public static readonly DateMacroType ThisWeekToDate = new DateMacroType("ThisWeekToDate");

		public static readonly DateMacroType ThisMonth = new DateMacroType("ThisMonth");

		public static readonly DateMacroType ThisMonthToDate = new DateMacroType("ThisMonthToDate");

		public static readonly DateMacroType ThisQuarter = new DateMacroType("ThisQuarter");

		public static readonly DateMacroType ThisQuarterToDate = new DateMacroType("ThisQuarterToDate");

		public static readonly DateMacroType ThisYear = new DateMacroType("ThisYear");

		public static readonly DateMacroType ThisYearToDate = new DateMacroType("ThisYearToDate");

		public static readonly DateMacroType Yesterday = new DateMacroType("Yesterday");

		public static readonly DateMacroType LastWeek = new DateMacroType("LastWeek");

		public static readonly DateMacroType LastWeekToDate = new DateMacroType("LastWeekToDate");

		public static readonly DateMacroType LastMonth = new DateMacroType("LastMonth");

		public static readonly DateMacroType LastMonthToDate = new DateMacroType("LastMonthToDate");

		public static readonly DateMacroType LastQuarter = new DateMacroType("LastQuarter");

		public static readonly DateMacroType LastQuarterToDate = new DateMacroType("LastQuarterToDate");

		public static readonly DateMacroType LastYear = new DateMacroType("LastYear");

		public static readonly DateMacroType LastYearToDate = new DateMacroType("LastYearToDate");

		public static readonly DateMacroType NextWeek = new DateMacroType("NextWeek");

		public static readonly DateMacroType NextFourWeeks = new DateMacroType("NextFourWeeks");

		public static readonly DateMacroType NextMonth = new DateMacroType("NextMonth");

		public static readonly DateMacroType NextQuarter = new DateMacroType("NextQuarter");

		public static readonly DateMacroType NextYear = new DateMacroType("NextYear");

		/// <summary>
		/// Each instance's exact spelling, such as "ThisQuarterToDate"; it is both the value
		/// written out and the key Parse compares against.
		/// </summary>
		private string macroName = "";

		/// <summary>
		/// Must stay after the instance fields: if it were moved above them, its initializer would
		/// call GetName on null references and the type initializer would fail. The result starts
		/// "ALL, TODAY, THISWEEK, THISWEEKTODATE" and ends "NEXTQUARTER, NEXTYEAR", and a new macro
		/// is listed only if it is added here too.
		/// </summary>
		private static readonly string allNames = All.GetName().ToUpper() + (", ") + Today.GetName().ToUpper() + (", ") + ThisWeek.GetName().ToUpper() + (", ") + ThisWeekToDate.GetName().ToUpper() + (", ") + ThisMonth.GetName().ToUpper() + (", ") + ThisMonthToDate.GetName().ToUpper() + (", ") + ThisQuarter.GetName().ToUpper() + (", ") + ThisQuarterToDate.GetName().ToUpper() + (", ") + ThisYear.GetName().ToUpper() + (", ") + ThisYearToDate.GetName().ToUpper() + (", ") + Yesterday.GetName().ToUpper() + (", ") + LastWeek.GetName().ToUpper() + (", ") + LastWeekToDate.GetName().ToUpper() + (", ") + LastMonth.GetName().ToUpper() + (", ") + LastMonthToDate.GetName().ToUpper() + (", ") + LastQuarter.GetName().ToUpper() + (", ") + LastQuarterToDate.GetName().ToUpper() + (", ") + LastYear.GetName().ToUpper() + (", ") + LastYearToDate.GetName().ToUpper() + (", ") + NextWeek.GetName().ToUpper() + (", ") + NextFourWeeks.GetName().ToUpper() + (", ") + NextMonth.GetName().ToUpper() + (", ") + NextQuarter.GetName().ToUpper() + (", ") + NextYear.GetName().ToUpper();

		private DateMacroType(string d)
		{
			macroName = d;
		}

		public string GetName()
		{
			string d = macroName;
			return d;
		}

		public static DateMacroType Parse(string d)
		{
			// Null input is rejected with a QbxmlException rather than failing inside ToLower.
			if (d == null)
			{
				throw new QbxmlException("DateMacroType parsing error. The value cannot be null.");
			}
			// Lowering both sides makes the match case-insensitive, so "thismonth", "ThisMonth"
			// and "THISMONTH" all return ThisMonth.
			string g = d.ToLower();
			// This array must list the same instances as the fields; a macro left out here can
			// never be parsed, even though it still exists as a field.
			DateMacroType[] values = new DateMacroType[]
			{
				All, Today, ThisWeek, ThisWeekToDate, ThisMonth, ThisMonthToDate, ThisQuarter, ThisQuarterToDate,
				ThisYear, ThisYearToDate, Yesterday, LastWeek, LastWeekToDate, LastMonth, LastMonthToDate,
				LastQuarter, LastQuarterToDate, LastYear, LastYearToDate, NextWeek, NextFourWeeks, NextMonth,
				NextQuarter, NextYear
			};
			foreach (DateMacroType i in values)
			{
				if (i.GetName().ToLower().Equals(g))
				{
					return i;
				}
			}
			// The message quotes the caller's original, un-lowered input.
			throw new QbxmlException("DateMacroType parsing error. The value [" + d + "] is not recognized as a valid value.");
		}

		public static string GetAllNames()
		{
			string d = allNames;
			return d;
		}
	}
}
