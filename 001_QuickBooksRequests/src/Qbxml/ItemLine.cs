namespace QuickBooksRequests
{
	/// <summary>
	/// An item line of an estimate (EstimateLineAdd / EstimateLineMod / EstimateLineRet): a sales
	/// item line (ServiceLine) with the estimate's markup (MarkupRate or MarkupRatePercent).
	/// </summary>
	internal sealed class ItemLine : ServiceLine
	{
		private DollarAmount markupRate;
		private FloatField markupRatePercent;

		public ItemLine()
		{
			Initialize("EstimateLine", 1, 1, 2);
		}

		public ItemLine(string value)
		{
			Initialize("EstimateLine", 1, 1, 2);
			SetValue(value);
			this.fallbackValue = value;
		}

		protected internal override void OnInitialized()
		{
			base.OnInitialized();
			this.markupRate = new DollarAmount(null, "", "MarkupRate", "MarkupRate", 1, 1, 2);
			this.markupRatePercent = new FloatField(null, "", "MarkupRatePercent", "MarkupRatePercent", 1, 1, 2);
			ChildCount = 0;
			Children = new FieldBase[21];
			Children[ChildCount++] = this.nameField;
			Children[ChildCount++] = this.ItemRef;
			Children[ChildCount++] = this.refField;
			Children[ChildCount++] = this.Description;
			Children[ChildCount++] = this.memoField;
			Children[ChildCount++] = this.typeField;
			Children[ChildCount++] = this.OverrideUomSetRef;
			Children[ChildCount++] = this.Rate;
			Children[ChildCount++] = this.RatePercent;
			Children[ChildCount++] = this.PriceLevelRef;
			Children[ChildCount++] = this.ClassRef;
			Children[ChildCount++] = this.Amount;
			Children[ChildCount++] = this.InventorySiteRef;
			Children[ChildCount++] = this.SerialNumber;
			Children[ChildCount++] = this.LotNumber;
			Children[ChildCount++] = this.SalesTaxCodeRef;
			Children[ChildCount++] = this.markupRate;
			Children[ChildCount++] = this.markupRatePercent;
			Children[ChildCount++] = this.OverrideItemAccountRef;
			Children[ChildCount++] = this.CustomField1;
			Children[ChildCount++] = this.CustomField2;
		}

		// MarkupRate
		public string GetClassListId()
		{
			return this.markupRate.GetValue();
		}

		public void SetItemGroupName(string value)
		{
			CheckNotGroupLine();
			this.markupRate.SetAmount(value);
			this.markupRatePercent.SetSkipped(false);
			this.markupRatePercent.SetValue4("");
		}

		// MarkupRatePercent
		public string MarkReady()
		{
			return this.markupRatePercent.IsLocked();
		}

		public void SetMinVersion(string value)
		{
			CheckNotGroupLine();
			this.markupRatePercent.SetMaxVersion(value);
			this.markupRate.SetSkipped(false);
			this.markupRate.SetValue2("");
		}
	}
}
