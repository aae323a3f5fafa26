/*
 * Represents one line holding an item reference and a quantity, written under either a group-line
 * or an inventory-assembly-line element name. OnInitialized creates the two child fields in a
 * fixed order, item first and then quantity. SetInventoryMode renames this line and the item
 * reference together. Tags come from ResolveElementName, and the modify tags reuse the plain ones.
 */
using System;
using System.Windows.Forms;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
	internal sealed class ItemGroupLine : AddModField, ICloneable
	{
		private ListReferenceField item;
		
		public ItemGroupLine() : base()
		{
			this.Initialize("ItemGroupLine", 1, 1, 2);
		}
		
		public ItemGroupLine(string data, bool toBuildItemInventoryAssemblies) : this()
		{
			// SetInventoryMode dereferences item, so it relies on OnInitialized having already
			// created it.
			SetInventoryMode(toBuildItemInventoryAssemblies);
			SetValue(data);
		}
		
		public object Clone()
		{
			ItemGroupLine o;
			o = (ItemGroupLine)this.MemberwiseClone();
			// the copy gets its own item and quantity, so that setting them leaves this line as it is
			o.item = (ListReferenceField)item.CopyField();
			o.memoField = (FloatField)memoField.CopyField();
			// Children is rebuilt because the memberwise copy still points at the original's
			// array, whose slots hold the original fields.
			o.Children = new FieldBase[] { o.item, o.memoField };
			return o;
		}
		
		protected internal override void OnInitialized()
		{
			item = new ListReferenceField(null, "", "Item", "ItemRef", 1, 0, 2);
			base.memoField = new FloatField(null, "", "Quantity", "Quantity", 1, 1, 2);
			// The count is reset so the two fields land in slots 0 and 1 each time this runs.
			ChildCount = 0;
			this.Children = new FieldBase[2];
			
			this.Children[ChildCount++] = item;
			this.Children[ChildCount++] = base.memoField;
			// New lines start with the group-line names until a caller switches the mode.
			SetInventoryMode(false);
		}
		
		public string Lock()
		{
			string s;
			s = base.memoField.GetValueSafe();
			return s;
		}
		
		public string GetItemName()
		{
			string s;
			s = item.GetFullName();
			return s;
		}
		
		public string GetRequirement()
		{
			string s;
			s = item.GetListId();
			return s;
		}
		
		public void SetMaxVersion(string value)
		{
			base.memoField.SetValue4(value);
		}
		
		public void SetItemName(string value)
		{
			item.SetFullName(value);
		}
		
		public void SetItemId(string value)
		{
			item.SetListId(value);
		}
		
		public void SetInventoryMode(bool toBuildInventoryAssemblies)
		{
			// true gives ItemInventoryAssemblyLine with ItemInventoryRef; false gives
			// ItemGroupLine with ItemRef.
			if (toBuildInventoryAssemblies)
			{
				SetOverrideName("ItemInventoryAssemblyLine");
				this.SetPrefix("ItemInventoryAssemblyLine");
				item.SetElementName("ItemInventoryRef");
			}
			else
			{
				SetOverrideName("ItemGroupLine");
				this.SetPrefix("ItemGroupLine");
				item.SetElementName("ItemRef");
			}
		}
		
		public override string OpenTag()
		{
			string s;
			s = "<" + this.ResolveElementName() + ">";
			return s;
		}
		
		public override string CloseTag()
		{
			string s;
			s = "</" + this.ResolveElementName() + ">";
			return s;
		}
		
		/// <summary>
		/// The modify tags are the same as the plain open and close tags.
		/// </summary>
		public override string ModOpenTag()
		{
			string s;
			s = OpenTag();
			return s;
		}
		
		public override string ModCloseTag()
		{
			string s;
			s = this.CloseTag();
			return s;
		}
	}

}
