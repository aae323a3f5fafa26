/*
 * Extends the list filter with an account scope. When the scope is set to anything other than its
 * default AccountScope.eH, it replaces the inherited list output entirely, so a scope and list
 * entries are never written together.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class ReportAccountFilter : ListFilter
	{
		private AccountScope scope = AccountScope.eH;

		public ReportAccountFilter() : base("ReportAccountFilter")
		{
		}

		public void SetScope(AccountScope b)
		{
			scope = b;
		}

		protected override void WriteContent(TextBuilder b)
		{
			bool d = (object)scope == (object)AccountScope.eH;
			if (!d)
			{
				scope.c(b);
			}
			else
			{
				base.WriteContent(b);
			}
		}

		public override bool ShouldWrite()
		{
			// The element is written whenever a non-default scope is set, even if no accounts were
			// added; otherwise it is written only if the inherited list tests pass.
			bool b = (object)scope != (object)AccountScope.eH || base.ShouldWrite();
			return b;
		}
	}
}
