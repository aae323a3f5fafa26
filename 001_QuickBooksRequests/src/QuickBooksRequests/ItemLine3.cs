/*
 * Models one item line of a transaction request as a composite of child fields, each with its own
 * element name: the item, class, customer and sales tax references, description, quantity, cost,
 * amount and a link to another transaction. OnInitialized creates the children, gives some of them
 * minimum versions and options, and lists all sixteen in Children. The public getters and setters
 * forward to single children. Most setters first call CheckNotGroupLine, which rejects edits when
 * the base class's ParentHasUpdate is true. Setting the serial or lot number empties the other.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksRequests
{
    internal class ItemLine3 : AddModField, ICloneable
    {
        /// <summary>
        /// Assigned in OnInitialized (SerialNumber and LotNumber are reassigned by ServiceLine);
        /// every getter and setter below dereferences these fields.
        /// </summary>
        protected internal ListReferenceField ItemRef;

        protected internal ListReferenceField CustomerRef;

        protected internal ListReferenceField ClassRef;

        protected internal ListReferenceField SalesTaxCodeRef;

        protected internal ListReferenceField OverrideItemAccountRef;

        protected internal TextField Description;

        protected internal TextField SerialNumber;

        protected internal TextField LotNumber;

        protected internal DollarAmount Amount;

        protected internal DollarAmount Cost;

        protected internal EnumField BillableStatus;

        protected internal LinkToTxn LinkToTxn;

        public ItemLine3()
        {
            Initialize("StandardItem", 1, 1, 2);
        }

        /// <summary>
        /// Sets up the line, then loads value through SetValue and keeps the original text in
        /// fallbackValue.
        /// </summary>
        public ItemLine3(string value)
        {
            Initialize("StandardItem", 1, 1, 2);
            SetValue(value);
            fallbackValue = value;
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares every child field object with the original,
        /// so setting ItemRef or Amount on one changes the other.
        /// </summary>
        public object Clone()
        {
            object result;
            result = MemberwiseClone();
            return result;
        }

        protected internal override void OnInitialized()
        {
            // Four children go into inherited fields: LineId into nameField, ItemGroup into
            // refField, the Quantity FloatField into memoField and UnitOfMeasure into typeField.
            // The getters and setters below reach them under those names.
            nameField = new TextField((object)null, "", "LineId", "TxnLineID", 2, 0, 2);
            ItemRef = new ListReferenceField(null, "", "Item", "ItemRef", 1, 1, 2);
            refField = new ListReferenceField(null, "", "ItemGroup", "ItemGroupRef", 1, 1, 2);
            SerialNumber = new TextField((object)null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
            LotNumber = new TextField((object)null, "", "LotNumber", "LotNumber", 1, 1, 2);
            Description = new TextField((object)null, "", "Desc", "Desc", 1, 1, 2);
            memoField = new FloatField((object)null, "", "Quantity", "Quantity", 1, 1, 2);
            typeField = new TextField((object)null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
            Cost = new DollarAmount((object)null, "", "Cost", "Cost", 1, 1, 2);
            Amount = new DollarAmount((object)null, "", "Amount", "Amount", 1, 1, 2);
            CustomerRef = new ListReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
            ClassRef = new ListReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
            SalesTaxCodeRef = new ListReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
            BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
            OverrideItemAccountRef = new ListReferenceField(null, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
            LinkToTxn = new LinkToTxn(null, "LinkToTxn", "LinkToTxn", 1, 2, 2);
            typeField.SetMinVersion("7.0");
            SalesTaxCodeRef.SetMinVersion("6.0");
            BillableStatus.SetMinVersion("2.0");
            OverrideItemAccountRef.SetMinVersion("2.0");
            LinkToTxn.SetMinVersion("4.0");
            SerialNumber.SetMinVersion("11.0");
            LotNumber.SetMinVersion("11.0");
            // SetBillableStatus passes its int straight to SetIntValue, so callers use the numbers
            // registered here: 1 Billable, 2 NotBillable, 3 HasBeenBilled.
            BillableStatus.SetForceOutput(false);
            BillableStatus.SetOption("Billable", 1);
            BillableStatus.SetOption("NotBillable", 2);
            BillableStatus.SetOption("HasBeenBilled", 3);
            ChildCount = 0;
            // The array is sized for exactly the sixteen children added below; adding another
            // child means raising the size, or the last insert throws IndexOutOfRangeException.
            Children = new FieldBase[16];
            Children[ChildCount++] = nameField;
            Children[ChildCount++] = ItemRef;
            Children[ChildCount++] = refField;
            Children[ChildCount++] = SerialNumber;
            Children[ChildCount++] = LotNumber;
            Children[ChildCount++] = Description;
            Children[ChildCount++] = memoField;
            Children[ChildCount++] = typeField;
            Children[ChildCount++] = Cost;
            Children[ChildCount++] = Amount;
            Children[ChildCount++] = CustomerRef;
            Children[ChildCount++] = ClassRef;
            Children[ChildCount++] = SalesTaxCodeRef;
            Children[ChildCount++] = BillableStatus;
            Children[ChildCount++] = OverrideItemAccountRef;
            Children[ChildCount++] = LinkToTxn;
        }

        /// <summary>
        /// GetItemName and IsReady return the item reference's full name and list ID. The string
        /// getters that follow each return one child: IsLocked the description, GetRequirement the
        /// quantity, ParentHasEntry the unit of measure, GetFlags and GetClassListId the class, and
        /// IsFlagged the amount.
        /// </summary>
        public string GetItemName()
        {
            string result;
            result = ItemRef.GetFullName();
            return result;
        }

        public string IsReady()
        {
            string result;
            result = ItemRef.GetListId();
            return result;
        }

        public string IsLocked()
        {
            string result;
            result = Description.GetValue();
            return result;
        }

        public string GetRequirement()
        {
            string result;
            result = memoField.IsLocked();
            return result;
        }

        public string ParentHasEntry()
        {
            string result;
            result = typeField.GetValue();
            return result;
        }

        public string GetFlags()
        {
            string result;
            result = ClassRef.GetFullName();
            return result;
        }

        public string GetClassListId()
        {
            string result;
            result = ClassRef.GetListId();
            return result;
        }

        public string IsFlagged()
        {
            string result;
            result = Amount.GetValue();
            return result;
        }

        /// <summary>
        /// ParentHasQuery and GetValueOrBuild return the sales tax code's full name and list ID.
        /// </summary>
        public string ParentHasQuery()
        {
            string result;
            result = SalesTaxCodeRef.GetFullName();
            return result;
        }

        public string GetValueOrBuild()
        {
            string result;
            result = SalesTaxCodeRef.GetListId();
            return result;
        }

        /// <summary>
        /// This string-returning ParentHasUpdate hides the base class's boolean one, which is why
        /// CheckNotGroupLine calls base.ParentHasUpdate explicitly; it returns the override
        /// account's full name.
        /// </summary>
        public string ParentHasUpdate()
        {
            string result;
            result = OverrideItemAccountRef.GetFullName();
            return result;
        }

        /// <summary>
        /// Hides the inherited GetParent and returns the override item account's list ID, not a
        /// parent object.
        /// </summary>
        public string GetParent()
        {
            string result;
            result = OverrideItemAccountRef.GetListId();
            return result;
        }

        /// <summary>
        /// GetFieldName and GetItemGroupListId read refField, the ItemGroupRef child.
        /// </summary>
        public string GetFieldName()
        {
            string result;
            result = refField.GetFullName();
            return result;
        }

        public string GetItemGroupListId()
        {
            string result;
            result = refField.GetListId();
            return result;
        }

        public int GetBillableStatusValue()
        {
            int result;
            result = BillableStatus.uY();
            return result;
        }

        public string GetCost()
        {
            string result;
            result = Cost.GetValue();
            return result;
        }

        public string GetCustomerListId()
        {
            string result;
            result = CustomerRef.GetListId();
            return result;
        }

        public string GetCustomerName()
        {
            string result;
            result = CustomerRef.GetFullName();
            return result;
        }

        /// <summary>
        /// These read LinkToTxn through its IsFlagged and ParentHasUpdate methods.
        /// </summary>
        public string GetLinkToTxnId()
        {
            string result;
            result = LinkToTxn.IsFlagged();
            return result;
        }

        public string GetLinkToTxnType()
        {
            string result;
            result = LinkToTxn.ParentHasUpdate();
            return result;
        }

        public string GetSerialNumber()
        {
            string result;
            result = SerialNumber.GetValue();
            return result;
        }

        public string GetLotNumber()
        {
            string result;
            result = LotNumber.GetValue();
            return result;
        }

        /// <summary>
        /// CheckNotGroupLine runs first, so on a group line the exception is thrown before ItemRef
        /// changes.
        /// </summary>
        public void SetItemName(string value)
        {
            CheckNotGroupLine();
            ItemRef.SetFullName(value);
        }

        /// <summary>
        /// Sets the item reference by list ID.
        /// </summary>
        public void SetExcludeMode(string value)
        {
            CheckNotGroupLine();
            ItemRef.SetListId(value);
        }

        /// <summary>
        /// The description, quantity, unit of measure, item group and LinkToTxn setters skip
        /// CheckNotGroupLine, so they still work on group lines.
        /// </summary>
        public void SetDescription(string value)
        {
            Description.AssignValue(value);
        }

        public void SetQuantity(string value)
        {
            // The quantity text goes to memoField through SetMaxVersion.
            memoField.SetMaxVersion(value);
        }

        public void SetUnitOfMeasure(string value)
        {
            typeField.AssignValue(value);
        }

        public void SetClassName(string value)
        {
            CheckNotGroupLine();
            ClassRef.SetFullName(value);
        }

        public void SetClassListId(string value)
        {
            CheckNotGroupLine();
            ClassRef.SetListId(value);
        }

        /// <summary>
        /// Sets the line amount.
        /// </summary>
        public void SetAltVersion(string value)
        {
            CheckNotGroupLine();
            Amount.SetAmount(value);
        }

        public void SetSalesTaxCodeName(string value)
        {
            CheckNotGroupLine();
            SalesTaxCodeRef.SetFullName(value);
        }

        public void SetSalesTaxCodeListId(string value)
        {
            CheckNotGroupLine();
            SalesTaxCodeRef.SetListId(value);
        }

        public void SetOverrideItemAccountName(string value)
        {
            CheckNotGroupLine();
            OverrideItemAccountRef.SetFullName(value);
        }

        /// <summary>
        /// Sets the override item account by list ID, pairing with SetOverrideItemAccountName,
        /// which sets it by full name.
        /// </summary>
        public void SetOverrideName(string value)
        {
            CheckNotGroupLine();
            OverrideItemAccountRef.SetListId(value);
        }

        public void SetItemGroupName(string value)
        {
            refField.SetFullName(value);
        }

        public void SetItemGroupListId(string value)
        {
            refField.SetListId(value);
        }

        public void SetBillableStatus(int value)
        {
            CheckNotGroupLine();
            BillableStatus.SetIntValue(value);
        }

        public void SetCost(string value)
        {
            CheckNotGroupLine();
            Cost.SetAmount(value);
        }

        public void SetCustomerListId(string value)
        {
            CheckNotGroupLine();
            CustomerRef.SetListId(value);
        }

        public void SetCustomerName(string value)
        {
            CheckNotGroupLine();
            CustomerRef.SetFullName(value);
        }

        /// <summary>
        /// SetLinkToTxnId fills the linked transaction ID and SetLinkToTxnType the linked line ID.
        /// </summary>
        public void SetLinkToTxnId(string value)
        {
            LinkToTxn.SetTxnId(value);
        }

        public void SetLinkToTxnType(string value)
        {
            LinkToTxn.SetTxnLineId(value);
        }

        public void SetSerialNumber(string value)
        {
            CheckNotGroupLine();
            // Calls SetSkipped(false) and SetValue3 with an empty string on LotNumber before
            // storing the serial, so the later of the two setters wins. For example,
            // SetLotNumber("L1") then SetSerialNumber("S1") leaves the lot empty and the serial
            // S1; SetLotNumber mirrors this.
            LotNumber.SetSkipped(false);
            LotNumber.SetValue3("");
            SerialNumber.AssignValue(value);
        }

        public void SetLotNumber(string value)
        {
            CheckNotGroupLine();
            SerialNumber.SetSkipped(false);
            SerialNumber.SetValue3("");
            LotNumber.AssignValue(value);
        }

        protected internal void CheckNotGroupLine()
        {
            // The base qualifier is needed because this class's own ParentHasUpdate returns a
            // string; when the base result is true, QuickBooksException 818 is thrown.
            if (base.ParentHasUpdate())
            {
                throw new QuickBooksException(818, "You must use the LineItemGroups component to edit group lines.");
            }
        }
    }
}
