/*
 * Lists the four ways a ListFilter can identify list entries, by ID or by full name, each either
 * alone or with children, as shared instances carrying the exact element name. The constructor is
 * private and the class is sealed, so the static fields are the only instances, and that is what
 * lets ListFilter compare element types by reference.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal sealed class ListElementType
	{
		/// <summary>
		/// The stored name uses "ID" in upper case, so Parse("listid") or Parse("LISTID") returns
		/// ListId, and GetName then gives back "ListID".
		/// </summary>
		public static readonly ListElementType ListId = new ListElementType("ListID");

		public static readonly ListElementType FullName = new ListElementType("FullName");

		public static readonly ListElementType ListIdWithChildren = new ListElementType("ListIDWithChildren");

		public static readonly ListElementType FullNameWithChildren = new ListElementType("FullNameWithChildren");

		private string elementName = ("");

		/// <summary>
		/// Declared after the four instances so that they already exist when it runs; it reads
		/// "LISTID, FULLNAME, LISTIDWITHCHILDREN, FULLNAMEWITHCHILDREN".
		/// </summary>
		private static readonly string allNames = ListId.GetName().ToUpper() + (", ") + FullName.GetName().ToUpper() + (", ") + ListIdWithChildren.GetName().ToUpper() + (", ") + FullNameWithChildren.GetName().ToUpper();

		private ListElementType(string a)
		{
			elementName = a;
		}

		public string GetName()
		{
			string a = elementName;
			return a;
		}

		public static ListElementType Parse(string a)
		{
			if (a == null)
			{
				throw new QbxmlException("ListElementType parsing error. The value cannot be null.");
			}
			string c = a.ToLower();
			ListElementType[] values = new ListElementType[]
			{
				ListId, FullName, ListIdWithChildren, FullNameWithChildren
			};
			foreach (ListElementType d in values)
			{
				if (d.GetName().ToLower().Equals(c))
				{
					return d;
				}
			}
			throw new QbxmlException("ListElementType parsing error. The value [" + a + "] is not recognized as a valid value.");
		}

		public static string GetAllNames()
		{
			string a = allNames;
			return a;
		}

		/// <summary>
		/// Returns the exact name, so string concatenation shows "FullName" rather than the type
		/// name.
		/// </summary>
		public override string ToString()
		{
			string a = this.GetName();
			return a;
		}
	}
}
