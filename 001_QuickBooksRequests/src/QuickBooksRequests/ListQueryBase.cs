/*
 * Supplies the request text shared by list records, built around the subclass's ElementName: a
 * query by ListID, a query by full name, and a ListDelRq delete. GetPrefix and GetSuffix bracket a
 * list id, while BeginNameQuery and EndNameQuery bracket a full name. For Account, the prefix is
 * <AccountQueryRq><ListID>.
 */
using System;

namespace QuickBooksRequests
{
	internal abstract class ListQueryBase : QbRequestBase
	{
		internal override string GetPrefix()
		{
			string text = "<" + ElementName() + "QueryRq><ListID>";
			return text;
		}

		/// <summary>
		/// OwnerID 0 is added only when the version check passes for 2.0 and there are no QBOE
		/// credentials. The closing tag is built in two pieces ending in &gt;.
		/// </summary>
		internal override string GetSuffix()
		{
			string text = "</ListID>";
			text += BuildIncludeRetElements();
			if (((QbConnection)this).IsCurrentVersionNewer("2.0") && !HasQboeCredentials())
			{
				text += "<OwnerID>0</OwnerID>";
			}
			text += "</" + ElementName() + "QueryRq";
			string text2 = text + ">";
			return text2;
		}

		internal virtual string BeginNameQuery()
		{
			string text = "<" + ElementName() + "QueryRq><FullName>";
			return text;
		}

		internal virtual string EndNameQuery()
		{
			string text = "</FullName>";
			text += BuildIncludeRetElements();
			if (((QbConnection)this).IsCurrentVersionNewer("2.0") && !HasQboeCredentials())
			{
				text += "<OwnerID>0</OwnerID>";
			}
			text += "</" + ElementName() + "QueryRq";
			string text2 = text + ">";
			return text2;
		}

		internal override string QueryPrefix()
		{
			string text = "<ListDelRq><ListDelType>" + ElementName() + "</ListDelType>";
			return text;
		}

		internal override string QuerySuffix()
		{
			string text = "</ListDelRq>";
			return text;
		}

		/// <summary>
		/// Hook for subclasses; here the escaped name passes through unchanged.
		/// </summary>
		internal virtual string NormalizeName(string name)
		{
			string text = name;
			return text;
		}

		public ListQueryBase(object assocObj)
			: base(assocObj)
		{
		}

		/// <summary>
		/// Allows updates for every list type; AccountRecord overrides it to require 6.0.
		/// </summary>
		protected internal override void RejectUpdate()
		{
		}

		/// <summary>
		/// Escaping follows Trim, so a blank or all-space name is rejected with error 110 before
		/// anything is sent. Otherwise the full message is sent with request kind 3.
		/// </summary>
		public virtual void IsCurrentVersionNewer(string fullName)
		{
			fullName = XmlTextCodec.EscapeXml(fullName.Trim());
			if (fullName.Equals(""))
			{
				throw new QuickBooksException(110, "A full name must be specified to GetByName.");
			}
			string text = NormalizeName(fullName);
			string text2 = BuildRequestMessage(3) + BeginNameQuery() + text + EndNameQuery() + GetMessageFooter();
			SendRequest2(text2, 3);
		}

		public string IsVersionAtLeast(string fullName)
		{
			fullName = XmlTextCodec.EscapeXml(fullName.Trim());
			if (fullName.Equals(""))
			{
				throw new QuickBooksException(110, "A full name must be specified to GetByName.");
			}
			string text = NormalizeName(fullName);
			string text2;
			// Without the prolog, only the bare query element is returned, for placing inside a
			// larger message.
			if (includeProlog)
			{
				text2 = BuildRequestMessage(3) + BeginNameQuery() + text + EndNameQuery() + GetMessageFooter();
			}
			else
			{
				text2 = BeginNameQuery() + text + EndNameQuery();
			}
			return text2;
		}

		/// <summary>
		/// A GetByName request yields an empty string when D() is true, and otherwise by-name query
		/// text for the name from W().
		/// </summary>
		protected internal override string GetContextValue(QueryRequest2 request)
		{
			string result;
			if (request.v("GetByName"))
			{
				if (request.D())
				{
					result = "";
				}
				else
				{
					result = IsVersionAtLeast(request.W());
				}
			}
			else
			{
				result = base.GetContextValue(request);
			}
			return result;
		}
	}
}
