/*
 * Collects which list entries a query filter should match and writes them as child elements:
 * several IDs, several full names, or a single ID or full name that includes children. AddItems
 * routes incoming text into one of these four stores according to the current element type, which
 * defaults to FullName, so SetElementType has to be called before AddItems to change where values
 * go. WriteContent emits only one kind even when several are filled, and ShouldWrite uses the same
 * four tests.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Collections.Specialized; using System.Data; using System.Data.Common; using System.Drawing; using System.IO; using System.Net; using System.Net.Sockets; using System.Reflection; using System.Runtime.InteropServices; using System.Security.Cryptography; using System.Security.Principal; using System.Text; using System.Text.RegularExpressions; using System.Threading; using System.Transactions; using System.Windows.Forms; using System.Xml; using System.Xml.Schema; using System.Xml.Serialization;
using System.Management;
using System.Security.Permissions;
using System.Reflection.Emit;
namespace QuickBooksRequests
{
	internal class ListFilter : QbxmlElement
	{
		private LineItemList listIds = new LineItemList();

		private LineItemList fullNames = new LineItemList();

		private string listIdWithChildren = null;

		private string fullNameWithChildren = null;

		private ListElementType elementType = ListElementType.FullName;

		protected internal ListFilter(string b) : base(b)
		{
		}

		public LineItemList GetListIds()
		{
			LineItemList b = listIds;
			return b;
		}

		public LineItemList GetFullNames()
		{
			LineItemList b = fullNames;
			return b;
		}

		public void SetFullNameWithChildren(string b)
		{
			this.fullNameWithChildren = b;
		}

		public void SetListIdWithChildren(string b)
		{
			this.listIdWithChildren = b;
		}

		public void SetElementType(ListElementType b)
		{
			elementType = b;
		}

		public ListElementType GetElementType()
		{
			ListElementType b = elementType;
			return b;
		}

		public void AddItems(string b)
		{
			if (StringUtil.wG(b))
			{
				return;
			}
			// Reference comparison works because ListElementType only ever has its four static
			// instances.
			if ((object)this.GetElementType() == (object)ListElementType.FullNameWithChildren)
			{
				// Each with-children form holds one value, so a later call replaces it rather than
				// adding to it, while the ID and full-name lists keep growing across calls.
				this.SetFullNameWithChildren(b);
			}
			else if ((object)this.GetElementType() == (object)ListElementType.ListIdWithChildren)
			{
				this.SetListIdWithChildren(b);
			}
			else if ((object)this.GetElementType() == (object)ListElementType.ListId || (object)this.GetElementType() == (object)ListElementType.FullName)
			{
				CsvTable d = new CsvTable(b, (","), ("\r\n"), false);
				LineItemList f = d.y();
				LineItemList g = (LineItemList)f.t(0);
				for (int i = 0; i < g.U(); i++)
				{
					if ((object)this.GetElementType() == (object)ListElementType.ListId)
					{
						this.GetListIds().Add(g.J(i));
					}
					else if ((object)this.GetElementType() == (object)ListElementType.FullName)
					{
						this.GetFullNames().Add(g.J(i));
					}
				}
			}
		}

		protected override void WriteContent(TextBuilder b)
		{
			// The stores are checked in a fixed order: ListIDs, then full names, then
			// ListIDWithChildren, then FullNameWithChildren. Only the first that passes is
			// written, so if both IDs and full names were added, only the ListID elements appear.
			if (listIds.U() > 0)
			{
				for (int i = 0; i < listIds.U(); i++)
				{
					new QbxmlElement("ListID", (string)listIds.J(i)).WriteTo(b);
				}
			}
			else if (fullNames.U() > 0)
			{
				for (int i = 0; i < fullNames.U(); i++)
				{
					new QbxmlElement("FullName", (string)fullNames.J(i)).WriteTo(b);
				}
			}
			else if (!StringUtil.wG(this.listIdWithChildren))
			{
				new QbxmlElement("ListIDWithChildren", this.listIdWithChildren).WriteTo(b);
			}
			else if (!StringUtil.wG(this.fullNameWithChildren))
			{
				new QbxmlElement("FullNameWithChildren", this.fullNameWithChildren).WriteTo(b);
			}
		}

		public override bool ShouldWrite()
		{
			bool b = listIds.U() > 0 || fullNames.U() > 0 || !StringUtil.wG(this.listIdWithChildren) || !StringUtil.wG(this.fullNameWithChildren);
			return b;
		}
	}
}
