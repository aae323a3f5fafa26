/*
 * Extends the item line with pricing and service details: rate, rate percent, price level,
 * inventory site, a unit-of-measure set override, a taxable flag, a service date and two free-text
 * fields. OnInitialized runs the base setup, replaces the serial and lot fields, sets minimum
 * versions, and rebuilds Children with twenty-one entries. Those entries leave out the base Cost,
 * CustomerRef, BillableStatus and LinkToTxn fields. The setters keep rate, rate percent and price
 * level exclusive, and BuildChildrenXml trims the output to the line ID and item in one mode 1
 * case.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal class ServiceLine : ItemLine3
    {
        protected internal ListReferenceField PriceLevelRef;

        protected internal ListReferenceField InventorySiteRef;

        protected internal ListReferenceField OverrideUomSetRef;

        protected internal TriStateField IsTaxable;

        protected internal DollarAmount Rate;

        protected internal FloatField RatePercent;

        protected internal DateField ServiceDate;

        protected internal TextField CustomField1;

        protected internal TextField CustomField2;

        public ServiceLine()
        {
            Initialize("Items Undefined", 1, 1, 2);
        }

        public ServiceLine(string value)
        {
            Initialize("Items Undefined", 1, 1, 2);
            SetValue(value);
            // Same order as the base: set up, load value, then keep the original text in
            // fallbackValue.
            fallbackValue = value;
        }

        protected internal override void OnInitialized()
        {
            // base.OnInitialized must come first: it creates ItemRef, ClassRef, Amount,
            // SalesTaxCodeRef and the other inherited fields that this method configures and adds
            // to Children.
            base.OnInitialized();
            OverrideUomSetRef = new ListReferenceField(null, "", "OverrideUOMSet", "OverrideUOMSetRef", 1, 1, 2);
            PriceLevelRef = new ListReferenceField(null, "", "PriceLevel", "PriceLevelRef", 1, 1, 2);
            InventorySiteRef = new ListReferenceField(null, "", "InventorySite", "InventorySiteRef", 1, 1, 2);
            IsTaxable = new TriStateField((object)null, 0, "IsTaxable", "IsTaxable", 1, 1, 2);
            Rate = new DollarAmount((object)null, "", "Rate", "Rate", 1, 1, 2);
            RatePercent = new FloatField((object)null, "", "RatePercent", "RatePercent", 1, 1, 2);
            ServiceDate = new DateField((object)null, "", "ServiceDate", "ServiceDate", 1, 1, 2);
            CustomField1 = new TextField((object)null, "", "Other1", "Other1", 1, 1, 2);
            CustomField2 = new TextField((object)null, "", "Other2", "Other2", 1, 1, 2);
            // New SerialNumber and LotNumber objects replace the ones the base created, so the
            // 11.0 minimum is set again on them.
            SerialNumber = new TextField((object)null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
            LotNumber = new TextField((object)null, "", "LotNumber", "LotNumber", 1, 1, 2);
            OverrideUomSetRef.SetMinVersion("7.0");
            PriceLevelRef.SetMinVersion("4.0");
            InventorySiteRef.SetMinVersion("10.0");
            IsTaxable.SetMinVersion("4.0");
            CustomField1.SetMinVersion("6.0");
            CustomField2.SetMinVersion("6.0");
            // Lowers the sales tax code minimum from the base 6.0 to 1.0, and passes TaxCodeRef to
            // both SetExcludeMode and SetOverrideName.
            SalesTaxCodeRef.SetMinVersion("1.0");
            SerialNumber.SetMinVersion("11.0");
            LotNumber.SetMinVersion("11.0");
            SalesTaxCodeRef.SetExcludeMode("TaxCodeRef");
            SalesTaxCodeRef.SetOverrideName("TaxCodeRef");
            // ChildCount is reset because the base already filled its own sixteen-entry array; the
            // new array holds exactly the twenty-one children added below.
            ChildCount = 0;
            ((CompositeField)this).Children = new FieldBase[21];
            ((CompositeField)this).Children[ChildCount++] = nameField;
            ((CompositeField)this).Children[ChildCount++] = ItemRef;
            ((CompositeField)this).Children[ChildCount++] = refField;
            ((CompositeField)this).Children[ChildCount++] = Description;
            ((CompositeField)this).Children[ChildCount++] = memoField;
            ((CompositeField)this).Children[ChildCount++] = typeField;
            ((CompositeField)this).Children[ChildCount++] = OverrideUomSetRef;
            ((CompositeField)this).Children[ChildCount++] = Rate;
            ((CompositeField)this).Children[ChildCount++] = RatePercent;
            ((CompositeField)this).Children[ChildCount++] = PriceLevelRef;
            ((CompositeField)this).Children[ChildCount++] = ClassRef;
            ((CompositeField)this).Children[ChildCount++] = Amount;
            ((CompositeField)this).Children[ChildCount++] = InventorySiteRef;
            ((CompositeField)this).Children[ChildCount++] = SerialNumber;
            ((CompositeField)this).Children[ChildCount++] = LotNumber;
            ((CompositeField)this).Children[ChildCount++] = ServiceDate;
            ((CompositeField)this).Children[ChildCount++] = SalesTaxCodeRef;
            ((CompositeField)this).Children[ChildCount++] = IsTaxable;
            ((CompositeField)this).Children[ChildCount++] = OverrideItemAccountRef;
            ((CompositeField)this).Children[ChildCount++] = CustomField1;
            ((CompositeField)this).Children[ChildCount++] = CustomField2;
        }

        /// <summary>
        /// These methods hide ItemLine3's non-virtual methods of the same name, so the result
        /// depends on the reference's static type. For example, GetItemName returns the rate here
        /// but the item's full name through an ItemLine3 reference.
        /// </summary>
        public string GetItemName()
        {
            string result;
            result = Rate.GetValue();
            return result;
        }

        /// <summary>
        /// IsReady returns the rate percent, IsLocked the service date, GetRequirement and
        /// ParentHasEntry the two custom fields, GetFlags and GetClassListId the inventory site,
        /// and IsFlagged and ParentHasQuery the unit-of-measure set override.
        /// </summary>
        public string IsReady()
        {
            string result;
            result = RatePercent.IsLocked();
            return result;
        }

        public string IsLocked()
        {
            string result;
            result = ServiceDate.GetValue();
            return result;
        }

        public string GetRequirement()
        {
            string result;
            result = CustomField1.GetValue();
            return result;
        }

        public string ParentHasEntry()
        {
            string result;
            result = CustomField2.GetValue();
            return result;
        }

        public string GetFlags()
        {
            string result;
            result = InventorySiteRef.GetFullName();
            return result;
        }

        public string GetClassListId()
        {
            string result;
            result = InventorySiteRef.GetListId();
            return result;
        }

        public string IsFlagged()
        {
            string result;
            result = OverrideUomSetRef.GetFullName();
            return result;
        }

        public string ParentHasQuery()
        {
            string result;
            result = OverrideUomSetRef.GetListId();
            return result;
        }

        /// <summary>
        /// SetItemGroupName stores the service date, SetMinVersion the first custom field and
        /// SetOverrideName the second; each is rejected on group lines.
        /// </summary>
        public void SetItemGroupName(string value)
        {
            CheckNotGroupLine();
            ServiceDate.AssignValue(value);
        }

        public void SetMinVersion(string value)
        {
            CheckNotGroupLine();
            CustomField1.AssignValue(value);
        }

        public void SetOverrideName(string value)
        {
            CheckNotGroupLine();
            CustomField2.AssignValue(value);
        }

        /// <summary>
        /// SetInventorySiteListId sets the site by full name and SetUnitOfMeasure sets it by list
        /// ID.
        /// </summary>
        public void SetInventorySiteListId(string value)
        {
            CheckNotGroupLine();
            InventorySiteRef.SetFullName(value);
        }

        public void SetUnitOfMeasure(string value)
        {
            CheckNotGroupLine();
            InventorySiteRef.SetListId(value);
        }

        /// <summary>
        /// SetSalesTaxCodeListId sets the unit-of-measure set override by full name and
        /// SetOverrideUomSetName by list ID.
        /// </summary>
        public void SetSalesTaxCodeListId(string value)
        {
            CheckNotGroupLine();
            OverrideUomSetRef.SetFullName(value);
        }

        public void SetOverrideUomSetName(string value)
        {
            CheckNotGroupLine();
            OverrideUomSetRef.SetListId(value);
        }

        /// <summary>
        /// Setting a rate empties RatePercent and PriceLevelRef, so only the last of rate, rate
        /// percent and price level stays set; for example, SetRatePercent then SetRate leaves just
        /// the rate.
        /// </summary>
        public virtual void SetRate(string value)
        {
            CheckNotGroupLine();
            Rate.SetAmount(value);
            RatePercent.SetSkipped(false);
            RatePercent.SetValue4("");
            PriceLevelRef.SetSkipped(false);
            PriceLevelRef.SetValue("");
        }

        public virtual void SetRatePercent(string value)
        {
            CheckNotGroupLine();
            RatePercent.SetMaxVersion(value);
            Rate.SetSkipped(false);
            Rate.SetValue2("");
            PriceLevelRef.SetSkipped(false);
            PriceLevelRef.SetValue("");
        }

        /// <summary>
        /// SetPriceLevelListId sets the price level by full name and SetPriceLevelName by list ID;
        /// both empty Rate and RatePercent.
        /// </summary>
        public virtual void SetPriceLevelListId(string value)
        {
            CheckNotGroupLine();
            PriceLevelRef.SetFullName(value);
            Rate.SetSkipped(false);
            Rate.SetValue2("");
            RatePercent.SetSkipped(false);
            RatePercent.SetValue4("");
        }

        public virtual void SetPriceLevelName(string value)
        {
            CheckNotGroupLine();
            PriceLevelRef.SetListId(value);
            Rate.SetSkipped(false);
            Rate.SetValue2("");
            RatePercent.SetSkipped(false);
            RatePercent.SetValue4("");
        }

        protected internal override string BuildChildrenXml()
        {
            string result;
            // When TextCodec.sX returns true for the item's full name and subtotal in mode 1, only
            // the line ID and item reference are built; otherwise the base builds all children.
            // The name is read with base.GetItemName because this class's GetItemName returns the
            // rate.
            if (currentMode == 1 && TextCodec.sX(base.GetItemName(), "subtotal"))
            {
                result = nameField.BuildXmlForMode(currentMode) + ItemRef.BuildXmlForMode(currentMode);
                return result;
            }
            result = base.BuildChildrenXml();
            return result;
        }
    }
}
