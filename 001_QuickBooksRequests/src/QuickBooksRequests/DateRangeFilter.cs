/*
 * Holds an optional start date and end date for a query and writes each date that is present as
 * its own child element, using the child names given at construction and the zero-padded
 * year-month-day format in DateFormat. Dates arrive as DateTime values, as text parsed with
 * DateTime.Parse, or as one "from:to" string through ParseRange. ShouldWrite keeps the whole
 * element out when neither date is set.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class DateRangeFilter : QbxmlElement
	{
		public static readonly string DateFormat = ("yyyy-MM-dd");

		public Nullable<DateTime> FromDate = null;

		public Nullable<DateTime> ToDate = null;

		private string fromElementName;

		private string toElementName;

		public DateRangeFilter(string a, string d, string f) : base(a)
		{
			fromElementName = d;
			toElementName = f;
		}

		public void SetFromDate(DateTime a)
		{
			FromDate = new Nullable<DateTime>(a);
		}

		public void SetFromDateText(string a)
		{
			// DateTime.Parse throws on text it cannot read, and any time of day it accepts is
			// dropped on output because DateFormat has no time part.
			DateTime d = DateTime.Parse(a);
			this.SetFromDate(d);
		}

		public Nullable<DateTime> GetFromDate()
		{
			Nullable<DateTime> a = FromDate;
			return a;
		}

		public string GetFromDateText()
		{
			string a = "";
			bool f = !FromDate.HasValue;
			string d;
			if (!f)
			{
				// Only the date part is formatted; an unset date yields an empty string rather
				// than null.
				a = FromDate.Value.ToString(DateFormat);
			}
			d = a;
			return d;
		}

		public void SetToDate(DateTime a)
		{
			ToDate = new Nullable<DateTime>(a);
		}

		public void SetToDateText(string a)
		{
			DateTime d = DateTime.Parse(a);
			this.SetToDate(d);
		}

		public Nullable<DateTime> GetToDate()
		{
			Nullable<DateTime> a = ToDate;
			return a;
		}

		public string GetToDateText()
		{
			string a = "";
			bool f = !ToDate.HasValue;
			string d;
			if (!f)
			{
				a = ToDate.Value.ToString(DateFormat);
			}
			d = a;
			return d;
		}

		protected override void WriteContent(TextBuilder a)
		{
			bool d = !FromDate.HasValue;
			if (!d)
			{
				new QbxmlElement(fromElementName, this.GetFromDateText()).WriteTo(a);
			}
			d = !ToDate.HasValue;
			if (!d)
			{
				new QbxmlElement(toElementName, this.GetToDateText()).WriteTo(a);
			}
		}

		public override bool ShouldWrite()
		{
			bool a = this.GetFromDate().HasValue || this.GetToDate().HasValue;
			return a;
		}

		public void ParseRange(string a)
		{
			bool f = !(a == null);
			if (!f)
			{
				throw new QbxmlException("DateRange parsing error. The value cannot be null.");
			}
			string[] d;
			// A colon inside either date produces extra pieces and fails the two-part check, so
			// ParseRange values cannot carry clock times.
			d = a.Split(new char[]
			{
				':'
			});
			f = d.Length == 2;
			if (!f)
			{
				throw new QbxmlException("DateRange parsing error. The value [" + a + "] is not a valid date range.");
			}
			// A side for which StringUtil.wG returns true is skipped, not cleared, so a date set
			// earlier on that side survives this call.
			f = StringUtil.wG(d[0]);
			if (!f)
			{
				this.SetFromDateText(d[0]);
			}
			f = StringUtil.wG(d[1]);
			if (!f)
			{
				this.SetToDateText(d[1]);
			}
		}

		public override string ToString()
		{
			// Produces the same from:to shape that ParseRange splits, with an empty side for an
			// unset date.
			string a = this.GetFromDateText() + (":") + this.GetToDateText();
			return a;
		}
	}
}
