/*
 * Holds one request field's name, element name, levels, version bounds and state flags, and turns
 * the field into an XML fragment. Subclasses supply the value and BuildXml. Callers use
 * BuildXmlFor or BuildRequiredXml, which first ask ResolveRequirement whether the field is
 * suppressed, then ShouldInclude whether the version bounds and value allow it, and only then run
 * BuildXml with currentMode set to the type code. The parent request, when set, drives the version
 * checks and element naming, and several of those checks cast it to QbConnection.
 */
using System;

namespace QuickBooksRequests
{
	internal abstract class FieldBase : FieldKinds
	{
		/// <summary>
		/// While this is null, the Parent* checks return false (ParentOrDefault returns true), the
		/// version gates are skipped and the plain element name is used.
		/// </summary>
		private QbRequestBase parent = null;

		private string elementName;

		protected internal string excludeMode;

		protected internal string overrideName;

		protected internal string fieldName;

		protected internal int setLevel;

		protected internal int categoryLevel;

		protected internal int flags;

		protected internal int requirement;

		protected internal bool isSkipped;

		/// <summary>
		/// Stays -1 except while BuildXmlForMode runs, when it holds the type code being built for.
		/// </summary>
		protected internal int currentMode = -1;

		internal string maxVersion = "";

		internal string altVersion = "";

		internal string minVersion;

		private bool isLocked = false;

		private bool isFlagged = false;

		private bool isReady = false;

		internal abstract void SetValue(string value);

		internal abstract string GetValueSafe();

		internal abstract bool HasValue();

		internal abstract string BuildXml();

		public QbRequestBase GetParent()
		{
			QbRequestBase result = parent;
			return result;
		}

		protected internal void SetParent(object value)
		{
			// Anything that is not a QbRequestBase, null included, is ignored, and the earlier
			// parent stays.
			if (value is QbRequestBase)
			{
				parent = (QbRequestBase)value;
			}
		}

		public bool ParentHasQuery()
		{
			bool result;
			if (parent == null)
			{
				result = false;
			}
			else
			{
				result = parent.GetConnectionMode();
			}
			return result;
		}

		public bool ParentHasUpdate()
		{
			bool result;
			if (parent == null)
			{
				result = false;
			}
			else
			{
				result = parent.IsInternationalCountry();
			}
			return result;
		}

		public bool ParentHasEntry()
		{
			bool result;
			if (parent == null)
			{
				result = false;
			}
			else
			{
				result = parent.IsEnforceMaxLength();
			}
			return result;
		}

		public bool ParentOrDefault()
		{
			bool result;
			if (parent == null)
			{
				// Unlike ParentHasEntry, the answer with no parent is true.
				result = true;
			}
			else
			{
				result = ((QbConnection)parent).IsEnforceMaxLength();
			}
			return result;
		}

		internal void SetRequiredLevel(int att)
		{
			setLevel = att;
		}

		internal int GetRequiredLevel()
		{
			int result = setLevel;
			return result;
		}

		internal int GetCategoryLevel()
		{
			int result = categoryLevel;
			return result;
		}

		internal FieldBase()
		{
		}

		// A copy of this field that holds its own value (for a copy of the record or line that holds it).
		internal FieldBase CopyField()
		{
			// MemberwiseClone is shallow, so the copy points at the same parent and starts with
			// this field's lock, flag and ready states.
			return (FieldBase)this.MemberwiseClone();
		}

		internal FieldBase(object assocObj, string fName, string fAdd, int ft, int fat, int defA)
		{
			parent = null;
			if (assocObj is QbRequestBase)
			{
				parent = (QbRequestBase)assocObj;
			}
			// Because requirement starts at 1, ShouldInclude decides by value and type code until
			// SetRequirement changes it.
			requirement = 1;
			excludeMode = "";
			overrideName = "";
			minVersion = "";
			maxVersion = "";
			elementName = fAdd;
			fieldName = fName;
			setLevel = ft;
			categoryLevel = fat;
			flags = defA;
			isSkipped = false;
		}

		internal int GetFlags()
		{
			int result = flags;
			return result;
		}

		internal virtual bool IsSkipped()
		{
			bool result = isSkipped;
			return result;
		}

		internal void SetSkipped(bool value)
		{
			isSkipped = value;
		}

		public void SetExcludeMode(string v)
		{
			excludeMode = v;
		}

		public void SetOverrideName(string v)
		{
			overrideName = v;
		}

		public void Lock()
		{
			isLocked = true;
		}

		public bool IsLocked()
		{
			bool result = isLocked;
			return result;
		}

		public void Flag()
		{
			isFlagged = true;
		}

		public bool IsFlagged()
		{
			bool result = isFlagged;
			return result;
		}

		public void ClearFlag()
		{
			isFlagged = false;
		}

		public void MarkReady()
		{
			isReady = true;
		}

		public bool IsReady()
		{
			bool result = isReady;
			return result;
		}

		internal int GetRequirement()
		{
			int result = requirement;
			return result;
		}

		internal void SetRequirement(int newVal)
		{
			requirement = newVal;
		}

		internal virtual int ResolveRequirement(int typeCode)
		{
			int result;
			// Exclude modes are tested before the type code, so a matching one returns 2 whatever
			// typeCode is. EXCLUDEALL needs only ParentHasUpdate, while the others also need a
			// version test. Otherwise 7, 8 and 0 give setLevel, 5 and 6 give 0 for the field named
			// Id and 2 for any other, 2 gives 1, and the rest give categoryLevel.
			if (excludeMode.Equals("EXCLUDEALL") && ParentHasUpdate())
			{
				result = 2;
			}
			else if (excludeMode.Equals("EXCLUDE") && ParentHasUpdate() && ((QbConnection)parent).IsVersionAtLeast("6.0"))
			{
				result = 2;
			}
			else if (excludeMode.Equals("EXCLUDEOLD") && ParentHasUpdate() && ((QbConnection)parent).IsVersionAtLeast("6.0"))
			{
				result = 2;
			}
			else if (excludeMode.Equals("EXCLUDEUNIFIED") && ParentHasUpdate() && ((QbConnection)parent).IsCurrentVersionNewer("7.0"))
			{
				result = 2;
			}
			else if (typeCode == 7 || typeCode == 8)
			{
				result = setLevel;
			}
			else if (typeCode == 5 || typeCode == 6)
			{
				result = ((!fieldName.Equals("Id")) ? 2 : 0);
			}
			else if (typeCode == 2)
			{
				result = 1;
			}
			else if (typeCode == 0)
			{
				result = setLevel;
			}
			else
			{
				result = categoryLevel;
			}
			return result;
		}

		internal virtual bool ShouldInclude(int typeCode)
		{
			bool result;
			// Any exception from the version tests leaves the field out instead of propagating.
			try
			{
				if (parent != null)
				{
					if (!((QbConnection)parent).IsCurrentVersionNewer(minVersion))
					{
						return false;
					}
					if (!((QbConnection)parent).IsVersionAtLeast(maxVersion))
					{
						return false;
					}
					// altVersion is tested only for type code 1 and only when it is non-empty.
					if (typeCode == 1 && !altVersion.Equals("") && !((QbConnection)parent).IsCurrentVersionNewer(altVersion))
					{
						return false;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			// A requirement of 0 or 2 forces the answer. Otherwise the field goes in when it has a
			// value, and for type codes 1 and 7 also when it is marked skipped.
			if (requirement == 0)
			{
				result = false;
			}
			else if (requirement == 2)
			{
				result = true;
			}
			else if (typeCode == 8)
			{
				result = HasValue();
			}
			else if (typeCode == 7)
			{
				result = HasValue() || isSkipped;
			}
			else if (typeCode != 1)
			{
				result = HasValue();
			}
			else
			{
				result = HasValue() || isSkipped;
			}
			return result;
		}

		internal void SetMinVersion(string version)
		{
			minVersion = version;
		}

		internal void SetAltVersion(string version)
		{
			altVersion = version;
		}

		internal void SetMaxVersion(string version)
		{
			maxVersion = version;
		}

		internal string BuildXmlForMode(int outType)
		{
			// currentMode holds the type code only for the length of this call.
			currentMode = outType;
			string result = BuildXml();
			currentMode = -1;
			return result;
		}

		internal string BuildXmlFor(int etmp)
		{
			int num = ResolveRequirement(etmp);
			string result;
			// A resolved level of 2 drops the field even if ShouldInclude would keep it. For
			// example, a field named Foo with no exclude mode and type code 5 resolves to 2, so
			// the result is an empty string.
			if (num == 2)
			{
				result = "";
			}
			else if (ShouldInclude(etmp))
			{
				result = BuildXmlForMode(etmp);
			}
			else
			{
				result = "";
			}
			return result;
		}

		internal string BuildRequiredXml(int etmp, int rTomp)
		{
			// This throws only when the type code matches the required one and ShouldInclude says
			// no. A field that passes can still come out empty if ResolveRequirement gives 2.
			if (etmp == rTomp && !ShouldInclude(etmp))
			{
				throw new QuickBooksException(201, "Required field " + GetFieldName() + " not specified.");
			}
			string result = BuildXmlFor(etmp);
			return result;
		}

		internal virtual string ResolveElementName()
		{
			string result;
			// With no parent, or with a version newer than 7.0, the element name is kept.
			// Otherwise a non-empty override name wins when ParentHasQuery, and failing that, when
			// ParentHasUpdate, a non-empty exclude mode is used as the name.
			if (GetParent() == null)
			{
				result = elementName;
			}
			else if (((QbConnection)GetParent()).IsCurrentVersionNewer("7.0"))
			{
				result = elementName;
			}
			else if (ParentHasQuery() && !overrideName.Equals(""))
			{
				result = overrideName;
			}
			else if (ParentHasUpdate())
			{
				result = ((!excludeMode.Equals("")) ? excludeMode : elementName);
			}
			else
			{
				result = elementName;
			}
			return result;
		}

		internal void SetElementName(string name)
		{
			elementName = name;
		}

		internal virtual string GetFieldName()
		{
			string result = fieldName;
			return result;
		}
	}
}
