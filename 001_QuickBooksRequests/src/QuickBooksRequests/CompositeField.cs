/*
 * Groups child fields into one XML element. HasValue looks across the children, BuildXml wraps the
 * children's XML in tags chosen by currentMode, and SetValue parses an XML fragment back into the
 * children whose element names match. Only the first ChildCount entries of Children are read.
 */
using System;

namespace QuickBooksRequests
{
	internal class CompositeField : FieldBase
	{
		public FieldBase[] Children;

		public int ChildCount = 0;

		internal CompositeField()
		{
		}

		internal CompositeField(object assocObj, string fName, string fAdd, int ft, int fat, int def)
			: base(assocObj, fName, fAdd, ft, fat, def)
		{
		}

		/// <summary>
		/// False when there are no children.
		/// </summary>
		internal override bool HasValue()
		{
			int num = 0;
			while (num < ChildCount)
			{
				if (Children[num].HasValue())
				{
					return true;
				}
				num++;
			}
			return false;
		}

		/// <summary>
		/// A build error of type SdkException yields an empty string instead of propagating.
		/// </summary>
		internal override string GetValueSafe()
		{
			try
			{
				return BuildXml();
			}
			catch (SdkException)
			{
				return "";
			}
		}

		/// <summary>
		/// Linear search by field name, where the first match wins. An unknown name gives an empty
		/// string here, whereas SetChildValue throws error 211.
		/// </summary>
		public string FindChildValue(string name)
		{
			int num = 0;
			while (true)
			{
				if (num < ChildCount)
				{
					if (name.Equals(Children[num].GetFieldName()))
					{
						break;
					}
					num++;
					continue;
				}
				return "";
			}
			return Children[num].GetValueSafe();
		}

		public void SetChildValue(string name, string val)
		{
			int num = 0;
			while (true)
			{
				if (num < ChildCount)
				{
					if (name.Equals(Children[num].GetFieldName()))
					{
						break;
					}
					num++;
					continue;
				}
				throw new QuickBooksException(211, "Unsupported field: ", name);
			}
			Children[num].SetValue(val);
		}

		/// <summary>
		/// Requirement 0 means the child must have a value, or error 201 is thrown. Children with
		/// requirement 0 or 1 are written when ShouldInclude allows, and any other requirement
		/// leaves the child out. Null slots are skipped.
		/// </summary>
		protected internal virtual string BuildChildrenXml()
		{
			string text = "";
			int num = 0;
			while (num < ChildCount)
			{
				if (Children[num] != null)
				{
					int childRequirement = Children[num].ResolveRequirement(currentMode);
					if (childRequirement == 0 && !Children[num].HasValue())
					{
						throw new QuickBooksException(201, "Required field " + Children[num].GetFieldName() + " not specified.");
					}
					if ((childRequirement == 1 || childRequirement == 0) && Children[num].ShouldInclude(currentMode))
					{
						text += Children[num].BuildXmlForMode(currentMode);
					}
				}
				num++;
			}
			return text;
		}

		/// <summary>
		/// Modes 0 and 1 use the overridable Add and Mod tags, and modes 7 and 8 use a plain
		/// element named by ResolveElementName, such as &lt;Address&gt;...&lt;/Address&gt;. Any
		/// other mode emits the children with no wrapper.
		/// </summary>
		internal override string BuildXml()
		{
			XmlBuilder builder = new XmlBuilder();
			switch (currentMode)
			{
			case 1:
				builder.sq(ModOpenTag());
				break;
			case 0:
				builder.sq(OpenTag());
				break;
			case 7:
			case 8:
				builder.sq("<" + ResolveElementName() + ">");
				break;
			}
			builder.sq(BuildChildrenXml());
			switch (currentMode)
			{
			case 1:
				builder.sq(ModCloseTag());
				break;
			case 0:
				builder.sq(CloseTag());
				break;
			case 7:
			case 8:
				builder.sq("</" + ResolveElementName() + ">");
				break;
			}
			string result = builder.y();
			return result;
		}

		public virtual string OpenTag()
		{
			string text = "<" + ResolveElementName() + ">";
			return text;
		}

		public virtual string CloseTag()
		{
			string text = "</" + ResolveElementName() + ">";
			return text;
		}

		/// <summary>
		/// Mod tags default to the Add tags; AddModField overrides both to append Add or Mod.
		/// </summary>
		public virtual string ModOpenTag()
		{
			string text = OpenTag();
			return text;
		}

		public virtual string ModCloseTag()
		{
			string text = CloseTag();
			return text;
		}

		/// <summary>
		/// The DummyTag wrapper lets a fragment of several sibling elements parse as one document.
		/// Each parsed node goes to the first child whose element name matches; when p() returns 0
		/// its value comes from K(), otherwise from ResolveSecondValue. Unmatched nodes are
		/// dropped.
		/// </summary>
		internal override void SetValue(string fromStr)
		{
			int num = 0;
			if (fromStr.Length == 0)
			{
				num = 0;
				while (num < ChildCount)
				{
					Children[num].SetValue("");
					num++;
				}
				return;
			}
			XmlTextCodec codec = new XmlTextCodec();
			codec.uA();
			try
			{
				codec.sV(true);
				codec.sd("<DummyTag>" + fromStr + "</DummyTag>");
			}
			catch (SdkException)
			{
				throw new QuickBooksException(901, "Unable to parse input string.");
			}
			if (!codec.sX("/DummyTag"))
			{
				return;
			}
			ConnectionList nodes = codec.um();
			for (num = 0; num < nodes.ig(); num++)
			{
				XmlNode node = (XmlNode)nodes.F(num);
				for (int i = 0; i < ChildCount; i++)
				{
					if (node.a().Equals(Children[i].ResolveElementName()))
					{
						if (node.p() == 0)
						{
							Children[i].SetValue(node.K());
						}
						else
						{
							Children[i].SetValue(codec.ResolveSecondValue(node));
						}
						break;
					}
				}
			}
		}
	}
}
