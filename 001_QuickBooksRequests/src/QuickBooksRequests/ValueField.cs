/*
 * Adds to CompositeField a cached string, a fallback string and a temporary parent binding, so a
 * field's XML can be returned as stored or rebuilt on demand. GetValueOrBuild and
 * GetValueForObject prefer the cache, then the fallback, and otherwise build in mode 7.
 */
namespace QuickBooksRequests
{
	internal class ValueField : CompositeField
	{
		protected internal string cachedValue = "";

		protected internal string fallbackValue = "";

		internal ValueField(object assocObj, string fName, string fAdd, int ft, int fat, int def_)
			: base(assocObj, fName, fAdd, ft, fat, def_)
		{
			OnInitialized();
		}

		internal ValueField()
		{
			Initialize("", 1, 1, 2);
		}

		/// <summary>
		/// Resets requirement to 1 and clears names and version limits before setting the new name
		/// and levels.
		/// </summary>
		public void Initialize(string newName, int t, int a, int defValue)
		{
			requirement = 1;
			excludeMode = "";
			overrideName = "";
			minVersion = "";
			maxVersion = "";
			SetElementName(newName);
			fieldName = newName;
			setLevel = t;
			categoryLevel = a;
			flags = defValue;
			isSkipped = false;
			OnInitialized();
		}

		/// <summary>
		/// The parent is bound on this field and its children only for the build, and cleared to
		/// null in finally even if BuildXml throws.
		/// </summary>
		public virtual string BuildValueWithSource(object asossocOb)
		{
			SetParent(asossocOb);
			for (int i = 0; i < ChildCount; i++)
			{
				Children[i].SetParent(asossocOb);
			}
			string result = "";
			try
			{
				result = BuildXml();
			}
			finally
			{
				for (int i = 0; i < ChildCount; i++)
				{
					Children[i].SetParent(null);
				}
				SetParent(null);
			}
			return result;
		}

		protected internal virtual void OnInitialized()
		{
		}

		/// <summary>
		/// True if any child is skipped, which disables both cached strings.
		/// </summary>
		internal override bool IsSkipped()
		{
			int num = 0;
			while (num < ChildCount)
			{
				if (Children[num].IsSkipped())
				{
					return true;
				}
				num++;
			}
			return false;
		}

		public string GetValueOrBuild()
		{
			if (cachedValue.Length > 0 && !IsSkipped())
			{
				return cachedValue;
			}
			if (fallbackValue.Length > 0 && !IsSkipped())
			{
				return fallbackValue;
			}
			// currentMode stays 7 after this call.
			currentMode = 7;
			return BuildXml();
		}

		public string GetValueForObject(object assocObj)
		{
			if (cachedValue.Length > 0 && !IsSkipped())
			{
				return cachedValue;
			}
			if (fallbackValue.Length > 0 && !IsSkipped())
			{
				return fallbackValue;
			}
			currentMode = 7;
			return BuildValueWithSource(assocObj);
		}

		/// <summary>
		/// SetValue runs first, so a parse failure leaves the old cache in place; success stores
		/// the raw string and clears the fallback.
		/// </summary>
		public virtual void SetCachedValue(string newVal)
		{
			SetValue(newVal);
			cachedValue = newVal;
			fallbackValue = "";
		}
	}
}
