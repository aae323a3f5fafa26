/*
 * Builds and sends the XML for a custom-field (DataExt) value request through the base class. The
 * setters fill in the name, value, object kind, type and object id. BuildRequestBody turns these
 * into elements. AddRequest and ModifyRequest wrap that body with BuildFullRequest, send it with
 * SendMessage and parse the reply with ExtractReturnedObject.
 */
using System;
namespace QuickBooksRequests
{
	internal sealed class DataExtRecord: QbRequestBase
	{
		internal string DataExtName;

		/// <summary>
		/// A value of 1 writes list-object elements and 2 writes transaction elements; any other
		/// value writes neither, so only the owner, name and value are sent.
		/// </summary>
		internal int ObjectKind = 0;

		internal string DataExtType = "";

		internal string Value;

		internal string ObjectId = "";
		internal DataExtRecord(object owner): base(owner)
		{
		}
		public void SetDataExtName(string value)
		{
			DataExtName = value;
		}
		public void SetValue(string value)
		{
			Value = value;
		}
		public void SetObjectKind(int value)
		{
			ObjectKind = value;
		}
		public void SetDataExtType(string value)
		{
			DataExtType = value;
		}
		public void GetRequest(string value)
		{
			ObjectId = value;
		}
		internal override string GetPrefix()
		{
			string text = "";
			return text;
		}
		internal override string GetSuffix()
		{
			string text = "";
			return text;
		}
		internal override string QueryPrefix()
		{
			string text = "<" + this.ElementName() + "DelRq><" + this.ElementName() + "Del>";
			return text;
		}
		internal override string QuerySuffix()
		{
			string text = "</" + this.ElementName() + "Del></" + this.ElementName() + "DelRq>";
			return text;
		}
		protected internal override void ClearFields()
		{
		}
		internal override string ElementName()
		{
			string text = "DataExt";
			return text;
		}
		protected internal override string BuildRequestBody(int mode)
		{
			string text = "";
			text += "<OwnerID>0</OwnerID>";
			// DataExtName must be set before a request is built; an empty name throws
			// QuickBooksException with code 999.
			bool flag = this.DataExtName.Equals("");
			if (flag)
			{
				throw new QuickBooksException(999, "Field name cannot be empty.");
			}
			text = text + "<DataExtName>" + XmlTextCodec.EscapeXml(this.DataExtName) + "</DataExtName>";
			bool flag2 = this.ObjectKind == 1;
			string result;
			if (flag2)
			{
				// Any type starting with "Item", for example "ItemInventory", is sent as plain
				// "Item".
				text = text + "<ListDataExtType>" + (this.DataExtType.StartsWith("Item") ? "Item" : XmlTextCodec.EscapeXml(this.DataExtType)) + "</ListDataExtType>";
				text = text + "<ListObjRef><ListID>" + XmlTextCodec.EscapeXml(this.ObjectId ?? "") + "</ListID></ListObjRef>";
			}
			else
			{
				bool flag3 = this.ObjectKind == 2;
				if (flag3)
				{
					text = text + "<TxnDataExtType>" + XmlTextCodec.EscapeXml(this.DataExtType ?? "") + "</TxnDataExtType>";
					text = text + "<TxnID>" + XmlTextCodec.EscapeXml(this.ObjectId ?? "") + "</TxnID>";
				}
			}
			// Mode 5 is the delete form that ModifyRequest builds, and it carries no value
			// element.
			bool flag4 = mode != 5;
			if (flag4)
			{
				text = text + "<DataExtValue>" + XmlTextCodec.EscapeXml(this.Value) + "</DataExtValue>";
			}
			result = text;
			return result;
		}
		public override void AddRequest()
		{
			string text = this.BuildFullRequest(0, this.AddRequestOpenTag(), this.GetRequestMessage());
			string s = this.SendMessage(text);
			string result = this.ExtractReturnedObject(s, 0);
		}
		public override void ModifyRequest()
		{
			string text = "";
			// An empty Value turns the modify into a delete: it uses mode 5, wrapped in the
			// DataExtDelRq/DataExtDel tags from QueryPrefix and QuerySuffix.
			bool flag = this.Value.Equals("");
			if (flag)
			{
				text = this.BuildFullRequest(5, this.QueryPrefix(), this.QuerySuffix());
			}
			else
			{
				text = this.BuildFullRequest(1, this.IsDebugTrace(), this.ModRequestCloseTag());
			}
			string s = this.SendMessage(text);
			string result = this.ExtractReturnedObject(s, 1);
		}
	}
}
