/*
 * Builds an XML element wrapped in Add or Mod tags, using refPrefix for the tag name when the
 * reference field holds a value and prefix otherwise. BuildXml returns a cached string when there
 * is one. Otherwise it either writes the name, reference, memo and type children by hand through
 * ParentHasEntry, or falls back to CompositeField's generic build, which calls these tag
 * overrides. SetValue parses an XML string into the children and marks each matched child as not
 * skipped.
 */
using System;

namespace QuickBooksRequests
{
	internal class AddModField : ValueField
	{
		protected internal ListReferenceField refField;

		protected internal TextField nameField;

		protected internal TextField typeField;

		protected internal FloatField memoField;

		internal string prefix;

		internal string refPrefix;

		internal string elementPrefix;

		internal string altName;

		/// <summary>
		/// The ValueField base constructor already calls OnInitialized, so it runs twice for fields
		/// made this way; overrides must tolerate that.
		/// </summary>
		internal AddModField(object assocObj, string fName, string fAdd, int ft, int fat, int def_)
			: base(assocObj, fName, fAdd, ft, fat, def_)
		{
			OnInitialized();
		}

		/// <summary>
		/// Initialize already ran in the ValueField() base constructor; running it again calls
		/// OnInitialized a second time.
		/// </summary>
		internal AddModField()
		{
			Initialize("", 1, 1, 2);
		}

		public string GetParent()
		{
			string result = prefix;
			return result;
		}

		public virtual string GetElementPrefix()
		{
			string result = elementPrefix;
			return result;
		}

		public string ParentHasQuery()
		{
			string result = refPrefix;
			return result;
		}

		internal override string ResolveElementName()
		{
			string result = GetElementPrefix();
			return result;
		}

		public void SetPrefix(string newVal)
		{
			prefix = newVal;
		}

		public void SetOverrideName(string newVal)
		{
			elementPrefix = newVal;
		}

		public void SetRefPrefix(string newVal)
		{
			refPrefix = newVal;
		}

		public void SetElementName(string newVal)
		{
			altName = newVal;
		}

		/// <summary>
		/// False when refField is null or empty; this one check decides both the tag names and the
		/// build path.
		/// </summary>
		protected internal bool ParentHasUpdate()
		{
			bool result;
			if (refField == null)
			{
				result = false;
			}
			else if (refField.HasValue())
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Example: prefix Customer with an empty reference gives &lt;CustomerAdd&gt;; once the
		/// reference has a value, refPrefix supplies the name instead.
		/// </summary>
		public override string OpenTag()
		{
			string text = "<" + ((!ParentHasUpdate()) ? GetParent() : ParentHasQuery()) + "Add>";
			return text;
		}

		public override string CloseTag()
		{
			string text = "</" + ((!ParentHasUpdate()) ? GetParent() : ParentHasQuery()) + "Add>";
			return text;
		}

		public override string ModOpenTag()
		{
			string text = "<" + ((!ParentHasUpdate()) ? GetParent() : ParentHasQuery()) + "Mod>";
			return text;
		}

		public override string ModCloseTag()
		{
			string text = "</" + ((!ParentHasUpdate()) ? GetParent() : ParentHasQuery()) + "Mod>";
			return text;
		}

		/// <summary>
		/// A non-empty cache is reused only when no child is skipped; otherwise the cache is
		/// emptied before building.
		/// </summary>
		internal override string BuildXml()
		{
			string result;
			if (cachedValue.Length > 0 && !IsSkipped())
			{
				result = cachedValue;
			}
			else
			{
				cachedValue = "";
				if (ParentHasUpdate())
				{
					result = ParentHasEntry();
				}
				else
				{
					result = base.BuildXml();
				}
			}
			return result;
		}

		/// <summary>
		/// Expects nameField, memoField and typeField to be assigned, since only refField is
		/// null-checked, and only through ParentHasUpdate. Children are written in the fixed order
		/// name, reference, memo, type; name and type also need ShouldInclude for the current mode.
		/// </summary>
		protected internal string ParentHasEntry()
		{
			string text = "";
			text += ((currentMode != 0) ? ModOpenTag() : OpenTag());
			if (nameField.HasValue() && nameField.ShouldInclude(currentMode))
			{
				text += nameField.BuildXml();
			}
			if (refField.HasValue())
			{
				text += refField.BuildXml();
			}
			if (memoField.HasValue())
			{
				text += memoField.BuildXml();
			}
			if (typeField.HasValue() && typeField.ShouldInclude(currentMode))
			{
				text += typeField.BuildXml();
			}
			text += ((currentMode == 0) ? CloseTag() : ModCloseTag());
			string result = text;
			return result;
		}

		/// <summary>
		/// Unlike CompositeField.SetValue, this parses the input as given, with no wrapper element,
		/// so it must already be one well-formed element. An empty string clears every child, a
		/// parse failure becomes error 901, and elements that match no child are ignored.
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
				codec.sd(fromStr);
			}
			catch (SdkException)
			{
				throw new QuickBooksException(901, "Unable to parse input string.");
			}
			if (!codec.sX("/[1]"))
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
						Children[i].SetSkipped(false);
						break;
					}
				}
			}
		}

		public string ParentOrDefault()
		{
			string result = nameField.GetValue();
			return result;
		}

		public void FindChildValue(string newVal)
		{
			nameField.AssignValue(newVal);
		}
	}
}
