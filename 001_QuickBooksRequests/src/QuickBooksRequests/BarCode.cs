/*
 * Models a BarCode composite field made of one text value and two boolean flags, which the
 * constructor creates as children, limits to version 12.0 and then locks. The tag methods return
 * the same BarCode element for both the plain and the mod form, and the setters and getters
 * forward to the matching child field.
 */
using System;

namespace QuickBooksRequests
{
	internal sealed class BarCode : CompositeField
    {
		internal TextField BarCodeValue;
		internal BoolField AssignEvenIfUsed;
		internal BoolField AllowOverride;
	
		public BarCode(Object owner, String namespaceVal, String ln, int lc, int iv, int sp) : base(owner, namespaceVal, ln, lc, iv, sp)
		{
			BarCodeValue = new TextField(this, "", "BarCodeValue", "BarCodeValue", 1, 1, 2);
			AssignEvenIfUsed = new BoolField(this, false, "AssignEvenIfUsed", "AssignEvenIfUsed", 1, 1, 2);
			AllowOverride = new BoolField(this, false, "AllowOverride", "AllowOverride", 1, 1, 2);
			
			// Children is sized for exactly these three fields, so adding another child needs a
			// larger array.
			Children = new FieldBase[3];
			Children[ChildCount++] = BarCodeValue;
			Children[ChildCount++] = AssignEvenIfUsed;
			Children[ChildCount++] = AllowOverride;
			
			this.SetMinVersion("12.0");

			// Calls the base Lock explicitly, because this class's own public Lock method only
			// returns the value of AllowOverride.
			base.Lock();
		}
		
		public override String OpenTag()
		{
			String goRet;
			goRet = "<BarCode>";
			return goRet;
		}

		public override String CloseTag()
		{
			String goRet;
			goRet = "</BarCode>";
			return goRet;
		}

		public override String ModOpenTag()
		{
			String goRet;
			goRet = "<BarCode>";
			return goRet;
		}
		
		public override String ModCloseTag()
		{
			String goRet;
			goRet = "</BarCode>";
			return goRet;
		}
		
		public void SetBarCodeValue(String BarCodeVal)
		{
			BarCodeValue.AssignValue(BarCodeVal);
		}

		public void SetAssignEvenIfUsed(Boolean AssignEvenIfUsedVal)
		{
			AssignEvenIfUsed.SetValue(AssignEvenIfUsedVal);
		}
	
		public void SetAllowOverride(Boolean AllowOverrideVal)
		{
			AllowOverride.SetValue(AllowOverrideVal);
		}
		
		public String GetBarCodeValue()
		{
			String goRet;
			goRet = BarCodeValue.GetValue();
			return goRet;
		}
	
		public Boolean GetAssignEvenIfUsed()
		{
			Boolean goRet;
			goRet = AssignEvenIfUsed.GetValue();
			return goRet;
		}
	
		public Boolean Lock()
		{
			Boolean goRet;
			goRet = AllowOverride.GetValue();
			return goRet;
		}
	}
}
