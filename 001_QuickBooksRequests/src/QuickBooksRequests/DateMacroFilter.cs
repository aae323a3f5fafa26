/*
 * Emits a query element, named by the string given at construction, whose content is the name of
 * one shared DateMacroType instance, such as "ThisMonth" for DateMacroType.ThisMonth.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class DateMacroFilter : QbxmlElement
	{
		/// <summary>
		/// The constructor assigns this, but it may still be given null; if it is null when
		/// WriteContent runs, the GetName call throws a NullReferenceException, so a real macro
		/// must be set before writing.
		/// </summary>
		internal DateMacroType DateMacro = null;

		public DateMacroFilter(DateMacroType a, string b) : base(b)
		{
			DateMacro = a;
		}

		public void SetDateMacro(DateMacroType a)
		{
			DateMacro = a;
		}

		public DateMacroType GetDateMacro()
		{
			DateMacroType a = DateMacro;
			return a;
		}

		protected override void WriteContent(TextBuilder a)
		{
			a.PL(this.GetDateMacro().GetName());
		}
	}
}
