//------------------------------------------------------------------------
// This is internal to the QuickBooks data provider.

using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.CData.QuickBooks;

namespace QuickBooksRequests
{
    /// <summary>
    /// Item line used inside an item group. It extends ServiceLine with a tri-state
    /// IsManuallyClosed field and a fixed twenty-entry child list built in OnInitialized.
    /// </summary>
    internal sealed class ItemLine2 : ServiceLine
    {
        /// <summary>
        /// Created in OnInitialized rather than in a constructor. Only GetCategoryLevel reads it
        /// and only BuildXmlFor writes it. It is not placed in the Children array below.
        /// </summary>
        private TriStateField isManuallyClosed;
        public ItemLine2() : base()
        {
            this.Initialize("Items Undefined", 1, 1, 2);
        }

        /// <summary>
        /// Runs the default constructor first so the child fields exist, then parses data into them
        /// with SetValue.
        /// </summary>
        public ItemLine2(string data) : this()
        {
            SetValue(data);
            // Keeps the raw input string in fallbackValue after parsing, so the original text
            // stays available alongside the parsed fields.
            this.fallbackValue = data;
        }

        public override string GetElementPrefix()
        {
            string s;
            s = base.GetElementPrefix();
            // Falls back to "ItemLineMod" only when the base returns null; an empty string from
            // the base is passed through unchanged.
            string b = s == null ? "ItemLineMod" : s;
            return b;
        }

        internal override string BuildXml()
        {
            // Forces currentMode to 1 before the base builds the XML, so every build through this
            // override uses mode 1 whatever mode was set earlier. The field stays at 1 afterwards.
            currentMode = 1;
            string s;
            s = base.BuildXml();
            return s;
        }

        protected internal override void OnInitialized()
        {
            base.OnInitialized();
            isManuallyClosed = new TriStateField(null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
            // ChildCount is reset and then post-incremented on each assignment. After the twenty
            // assignments it equals 20 and the array is exactly full, so one more child would need
            // a larger array or it throws IndexOutOfRangeException.
            base.ChildCount = 0;
            this.Children = new FieldBase[20];
            this.Children[base.ChildCount++] = nameField;
            this.Children[base.ChildCount++] = ItemRef;
            this.Children[base.ChildCount++] = this.refField;
            this.Children[base.ChildCount++] = Description;
            this.Children[base.ChildCount++] = memoField;
            this.Children[base.ChildCount++] = typeField;
            this.Children[base.ChildCount++] = this.OverrideUomSetRef;
            this.Children[base.ChildCount++] = Rate;
            this.Children[base.ChildCount++] = RatePercent;
            this.Children[base.ChildCount++] = PriceLevelRef;
            this.Children[base.ChildCount++] = Cost;
            this.Children[base.ChildCount++] = CustomerRef;
            this.Children[base.ChildCount++] = ClassRef;
            this.Children[base.ChildCount++] = Amount;
            this.Children[base.ChildCount++] = ServiceDate;
            this.Children[base.ChildCount++] = SalesTaxCodeRef;
            this.Children[base.ChildCount++] = BillableStatus;
            this.Children[base.ChildCount++] = OverrideItemAccountRef;
            this.Children[base.ChildCount++] = CustomField1;
            this.Children[base.ChildCount++] = CustomField2;
        }

        public int GetCategoryLevel()
        {
            int r;
            // The tri-state level is cast to int before it is returned.
            r = (int)this.isManuallyClosed.GetCategoryLevel();
            return r;
        }

        /// <summary>
        /// Builds nothing itself; it only passes value to SetState on isManuallyClosed.
        /// </summary>
        public void BuildXmlFor(int value)
        {
            this.isManuallyClosed.SetState(value);
        }
    }

    /// <summary>
    /// Line group whose entries are ItemLine2 objects. AddEntry creates them and gives each one the
    /// group's naming strings.
    /// </summary>
    internal sealed class ItemLineList2 : LineGroup
    {
        internal ItemLineList2(object parent, string k, string l, string m, string n, int o, int p, int q) : base(parent, k, l, m, n, o, p, q)
        {
        }

        /// <summary>
        /// The constructor of ItemLine2 parses data. Each following call takes the entry returned
        /// by Items.io() and applies one of the group's names to it: SourceName, TargetName,
        /// OwnerName and FilterName, in that order.
        /// </summary>
        public override void AddEntry(string data)
        {
            Items.Add(new ItemLine2(data));
            ((ItemLine2)Items.io()).SetPrefix(SourceName);
            ((AddModField)(ItemLine2)Items.io()).SetOverrideName(TargetName);
            ((ItemLine2)Items.io()).SetRefPrefix(OwnerName);
            ((ItemLine2)Items.io()).SetElementName(FilterName);
        }
    }

    /// <summary>
    /// Holds one item-group line of a transaction. ParseXml fills it from a *LineGroup element.
    /// IsQbpos writes the matching *LineGroupMod element, or ItemGroupLineMod. GroupType picks the
    /// transaction kind and drives every element name used for the group and its item lines.
    /// </summary>
    internal sealed class ItemGroupLineGroup : QbRequestBase
    {
        /// <summary>
        /// Values follow the switches below: 0 item, 1 credit memo, 2 estimate, 3 invoice, 4
        /// purchase order, 5 sales order, 6 sales receipt. Assigning the field directly skips the
        /// range check and the ItemLines renaming that SetGroupType performs.
        /// </summary>
        internal int GroupType = 0;
        internal string TxnLineId = "";
        internal string Description = "";
        /// <summary>
        /// In this class it is only reset to false in ClearFields and read by HasQboeCredentials.
        /// </summary>
        internal bool IsLineEnabled = false;
        internal ListReferenceField ItemGroupRef;
        internal FloatField Quantity;
        internal ItemLineList2 ItemLines;
        /// <summary>
        /// Filled by ParseXml from TotalAmount and returned by IsDebugTrace. IsQbpos never writes
        /// it.
        /// </summary>
        internal string TotalAmount = "";
        internal string UnitOfMeasure = "";
        public ItemGroupLineGroup(object parent, object r) : base(r)
        {
            ResetState();
        }

        /// <summary>
        /// Creates new field objects, so any references to the old Quantity, ItemGroupRef or
        /// ItemLines held elsewhere no longer belong to this object. ItemLines starts with the
        /// ItemLine and ItemLineRet names, which match what SetGroupType(0) would assign,
        /// consistent with GroupType being reset to 0.
        /// </summary>
        protected internal override void ClearFields()
        {
            Quantity = new FloatField(this, "", "Quantity", "Quantity", 1, 1, 2);
            this.ItemGroupRef = new ListReferenceField(this, "", "ItemGroupRef", "ItemGroupRef", 1, 1, 2);
            this.ItemLines = new ItemLineList2(this, "ItemLine", "ItemLineGroup", "ItemLineRet", "ItemLineGroupRet", 1, 1, 2);

            IsLineEnabled = false;
            GroupType = 0;
            Description = "";
            TxnLineId = "";
            TotalAmount = "";
            UnitOfMeasure = "";
        }

        /// <summary>
        /// This override and the four after it each return an empty string. IsQbpos writes its own
        /// open and close tags.
        /// </summary>
        internal override string QuerySuffix()
        {
            string s = "";
            return s;
        }

        internal override string QueryPrefix()
        {
            string s = "";
            return s;
        }

        internal override string GetPrefix()
        {
            string s = "";
            return s;
        }

        internal override string GetSuffix()
        {
            string s = "";
            return s;
        }

        internal override string ElementName()
        {
            string s = "";
            return s;
        }

        public void SetItemGroupRefId(string value)
        {
            this.ItemGroupRef.SetListId(value);
        }

        public void SetItemGroupRefName(string value)
        {
            this.ItemGroupRef.SetFullName(value);
        }

        /// <summary>
        /// Passes value straight to Quantity.SetMaxVersion.
        /// </summary>
        public void BuildGetRequest(string value)
        {
            Quantity.SetMaxVersion(value);
        }

        /// <summary>
        /// Stores TxnLineId. ParseXml routes TxnLineID text here, and IsQbpos writes it inside
        /// TxnLineID.
        /// </summary>
        public void SetXPath(string value)
        {
            TxnLineId = value;
        }

        /// <summary>
        /// Stores Description. ParseXml routes Desc text here.
        /// </summary>
        public void GetCustomField(string value)
        {
            Description = value;
        }

        public void SetGroupType(int value)
        {
            // Rejects anything outside 0..6 with QuickBooksException 104 before any state changes,
            // so GroupType and the ItemLines names stay as they were.
            if (value < 0 || value > 6)
            {
                throw new QuickBooksException(104, "Invalid value for GroupType.");
            }
            GroupType = value;
            // Renames ItemLines so its source and alternate names match the transaction kind. For
            // example, 3 gives InvoiceLine and InvoiceLineRet.
            switch (GroupType)
            {
                case 4:
                    ItemLines.SetAltVersion("PurchaseOrderLineRet");
                    ItemLines.SetSourceName("PurchaseOrderLine");
                    break;

                case 2:
                    ItemLines.SetAltVersion("EstimateLineRet");
                    ItemLines.SetSourceName("EstimateLine");
                    break;

                case 5:
                    ItemLines.SetAltVersion("SalesOrderLineRet");
                    ItemLines.SetSourceName("SalesOrderLine");
                    break;

                case 6:
                    ItemLines.SetAltVersion("SalesReceiptLineRet");
                    ItemLines.SetSourceName("SalesReceiptLine");
                    break;

                case 3:
                    ItemLines.SetAltVersion("InvoiceLineRet");
                    ItemLines.SetSourceName("InvoiceLine");
                    break;

                case 1:
                    ItemLines.SetAltVersion("CreditMemoLineRet");
                    ItemLines.SetSourceName("CreditMemoLine");
                    break;

                // Given the range check, only 0 reaches this branch.
                default:
                    ItemLines.SetAltVersion("ItemLineRet");
                    ItemLines.SetSourceName("ItemLine");
                    break;
            }
        }

        public void SetUnitOfMeasure(string value)
        {
            UnitOfMeasure = value;
        }

        /// <summary>
        /// Returns the ItemGroupRef list id. IsEnforceMaxLength returns its full name.
        /// </summary>
        public string GetConnectionString()
        {
            string s;
            s = this.ItemGroupRef.GetListId();
            return s;
        }

        public string IsEnforceMaxLength()
        {
            string s;
            s = this.ItemGroupRef.GetFullName();
            return s;
        }

        public string GetTxnLineId()
        {
            string s;
            s = TxnLineId;
            return s;
        }

        /// <summary>
        /// Returns GroupType. Both tag helpers and IsQbpos switch on this value.
        /// </summary>
        public int ModRequestCloseTag()
        {
            int i;
            i = GroupType;
            return i;
        }

        public bool HasQboeCredentials()
        {
            bool b;
            b = IsLineEnabled;
            return b;
        }

        public string IsDebugTrace()
        {
            string s;
            s = TotalAmount;
            return s;
        }

        public ConnectionList GetItemLines()
        {
            ConnectionList s;
            s = ItemLines.GetItems();
            return s;
        }

        /// <summary>
        /// Maps GroupType to the opening Mod tag. For example, 5 gives
        /// "&lt;SalesOrderLineGroupMod&gt;" and 0 gives "&lt;ItemGroupLineMod&gt;". Its cases must
        /// stay in step with GetModCloseTag, or the element will not pair.
        /// </summary>
        private string GetModOpenTag()
        {
            string s;
            switch (ModRequestCloseTag())
            {
                case 4:
                    s = "<PurchaseOrderLineGroupMod>";
                    break;

                case 2:
                    s = "<EstimateLineGroupMod>";
                    break;

                case 5:
                    s = "<SalesOrderLineGroupMod>";
                    break;

                case 6:
                    s = "<SalesReceiptLineGroupMod>";
                    break;

                case 3:
                    s = "<InvoiceLineGroupMod>";
                    break;

                case 1:
                    s = "<CreditMemoLineGroupMod>";
                    break;

                default:
                    s = "<ItemGroupLineMod>";
                    break;
            }
            return s;
        }

        private string GetModCloseTag()
        {
            string s;
            switch (ModRequestCloseTag())
            {
                case 4:
                    s = "</PurchaseOrderLineGroupMod>";
                    break;

                case 2:
                    s = "</EstimateLineGroupMod>";
                    break;

                case 5:
                    s = "</SalesOrderLineGroupMod>";
                    break;

                case 6:
                    s = "</SalesReceiptLineGroupMod>";
                    break;

                case 3:
                    s = "</InvoiceLineGroupMod>";
                    break;

                case 1:
                    s = "</CreditMemoLineGroupMod>";
                    break;

                default:
                    s = "</ItemGroupLineMod>";
                    break;
            }
            return s;
        }

        /// <summary>
        /// Builds the modify XML in a fixed order: open tag, TxnLineID (written even when empty),
        /// ItemGroupRef, optional Quantity, optional UnitOfMeasure, converted item lines, then
        /// close tag. Description and TotalAmount are not written.
        /// </summary>
        public string IsQbpos()
        {
            string v = "";
            v += GetModOpenTag();
            v += "<TxnLineID>" + TxnLineId + "</TxnLineID>";
            v += ItemGroupRef.BuildXml();
            // Quantity is written when it holds a value or is marked skipped. ParseXml clears the
            // skipped flag after reading.
            if ((Quantity.HasValue() == true) || (Quantity.isSkipped == true))
            {
                v += Quantity.BuildXml();
            }
            // An empty UnitOfMeasure is left out entirely.
            if (UnitOfMeasure.Length > 0)
            {
                v += "<UnitOfMeasure>" + UnitOfMeasure + "</UnitOfMeasure>";
            }
            if (ItemLines.HasValue() == true)
            {
                XmlTextCodec temp;
                PurchaseOrderLineList temp2;
                DepositLineList temp3;
                RecordListField temp4;
                LineItemCollection temp5;
                LineItemCollection temp6;
                LineItemCollection temp7;
                LinkedItemList temp8;
                temp = new XmlTextCodec();
                temp.sV(true);
                // Item lines are first built in mode 1 and wrapped in a Dummy root, so several
                // sibling line elements load as one document. They are then read back into a list
                // class chosen by GroupType.
                temp.sd("<Dummy>" + ItemLines.BuildXmlForMode(1) + "</Dummy>");
                // In each case the first name argument equals the SourceName that SetGroupType
                // gave ItemLines for the same GroupType, and the third is that name plus "Mod".
                // For example, 3 reads InvoiceLine and emits with InvoiceLineMod.
                switch (ModRequestCloseTag())
                {
                    case 4:
                        temp2 = new PurchaseOrderLineList(this, "PurchaseOrderLine", "", "PurchaseOrderLineMod", "", 1, 1, 2);
                        temp2.ReadItems(temp);
                        v += temp2.BuildXmlForMode(1);
                        break;

                    case 2:
                        temp3 = new DepositLineList(this, "EstimateLine", "", "EstimateLineMod", "", 1, 1, 2);
                        temp3.ReadItems(temp);
                        v += temp3.BuildXmlForMode(1);
                        break;

                    case 5:
                        temp4 = new RecordListField(this, "SalesOrderLine", "", "SalesOrderLineMod", "", 1, 1, 2);
                        temp4.ReadItems(temp);
                        v += temp4.BuildXmlForMode(1);
                        break;

                    case 6:
                        temp5 = new LineItemCollection(this, "SalesReceiptLine", "", "SalesReceiptLineMod", "", 1, 1, 2);
                        temp5.ReadItems(temp);
                        v += temp5.BuildXmlForMode(1);
                        break;

                    case 3:
                        temp6 = new LineItemCollection(this, "InvoiceLine", "", "InvoiceLineMod", "", 1, 1, 2);
                        temp6.ReadItems(temp);
                        v += temp6.BuildXmlForMode(1);
                        break;

                    case 1:
                        temp7 = new LineItemCollection(this, "CreditMemoLine", "", "CreditMemoLineMod", "", 1, 1, 2);
                        temp7.ReadItems(temp);
                        v += temp7.BuildXmlForMode(1);
                        break;

                    default:
                        temp8 = new LinkedItemList(this, "ItemLine", "", "ItemLineMod", "", 1, 1, 2);
                        temp8.ReadItems(temp);
                        v += temp8.BuildXmlForMode(1);
                        break;
                }
            }
            // The close tag comes from the same GroupType as the open tag, so the element pairs.
            v += GetModCloseTag();
            string s;
            s = v;
            return s;
        }

        /// <summary>
        /// Loads value and selects "/[1]", the top element, then walks its direct children by name.
        /// Unknown names are ignored, and a repeated name overwrites the earlier value. GroupType
        /// is derived afterwards from the top element's name. ItemLines reads last.
        /// </summary>
        public void ParseXml(string value)
        {
            XmlTextCodec doc = new XmlTextCodec();
            doc.sV(true);
            doc.sd(value);
            doc.sy("/[1]");
            XmlNode topLevel = doc.cgs;
            string topName = topLevel.a();
            ConnectionList children = topLevel.M();
            for (int child = 0; child < children.ig(); child++)
            {
                XmlNode childData = (XmlNode)children.F(child);
                string name = childData.a();
                if (name.Equals("TxnLineID"))
                {
                    SetXPath(childData.K());
                }
                else if (name.Equals("Quantity"))
                {
                    Quantity.SetValue(childData.K());
                }
                else if (name.Equals("UnitOfMeasure"))
                {
                    UnitOfMeasure = childData.K();
                }
                else if (name.Equals("TotalAmount"))
                {
                    TotalAmount = childData.K();
                }
                else if (name.Equals("Desc"))
                {
                    GetCustomField(childData.K());
                }
                else if (name.Equals("ItemGroupRef"))
                {
                    // The group reference is set from ResolveSecondValue of the node rather than
                    // from its text, unlike the other children.
                    ItemGroupRef.SetValue(doc.ResolveSecondValue(childData));
                }
            }
            // Clears the skipped flag, so after parsing IsQbpos writes Quantity only when it holds
            // a value.
            Quantity.SetSkipped(false);
            // A prefix match accepts any suffix. For example, "InvoiceLineGroupRet" gives 3. Names
            // that match none, such as "ItemGroupLineRet", give 0.
            if (topName.StartsWith("PurchaseOrderLineGroup"))
            {
                SetGroupType(4);
            }
            else if (topName.StartsWith("EstimateLineGroup"))
            {
                SetGroupType(2);
            }
            else if (topName.StartsWith("SalesOrderLineGroup"))
            {
                SetGroupType(5);
            }
            else if (topName.StartsWith("SalesReceiptLineGroup"))
            {
                SetGroupType(6);
            }
            else if (topName.StartsWith("InvoiceLineGroup"))
            {
                SetGroupType(3);
            }
            else if (topName.StartsWith("CreditMemoLineGroup"))
            {
                SetGroupType(1);
            }
            else
            {
                SetGroupType(0);
            }
            // Must follow SetGroupType, which renames ItemLines first so that reading uses the
            // names for this element kind.
            ItemLines.ReadItems(doc);
        }
    }

    /// <summary>
    /// A linked-transaction record with six child fields, built in a fixed order in OnInitialized.
    /// The getters below each return one field's text.
    /// </summary>
    internal sealed class LinkedTxn : AddModField, ICloneable
    {
        internal TextField TxnId;
        internal TextField TxnType;
        internal DateField TxnDate;
        internal TextField RefNumber;
        internal TextField LinkType;
        internal DollarAmount Amount;
        public LinkedTxn() : base()
        {
            this.Initialize("LinkedTxn", 1, 1, 2);
        }

        public LinkedTxn(string data) : this()
        {
            SetValue(data);
        }

        /// <summary>
        /// MemberwiseClone copies member references, so the clone and the original share the same
        /// Children array.
        /// </summary>
        public object Clone()
        {
            object o;
            o = this.MemberwiseClone();
            return o;
        }

        protected internal override void OnInitialized()
        {
            base.OnInitialized();
            TxnId = new TextField(null, "", "TxnId", "TxnID", 2, 2, 0);
            TxnType = new TextField(null, "", "TxnType", "TxnType", 2, 2, 0);
            TxnDate = new DateField(null, "", "TxnDate", "TxnDate", 2, 2, 0);
            RefNumber = new TextField(null, "", "RefNumber", "RefNumber", 2, 2, 0);
            LinkType = new TextField(null, "", "LinkType", "LinkType", 2, 2, 0);
            Amount = new DollarAmount(null, "", "Amount", "Amount", 2, 2, 0);
            // ChildCount restarts at 0 and the six post-incremented assignments fill the six slots
            // exactly.
            ChildCount = 0;
            this.Children = new FieldBase[6];
            this.Children[ChildCount++] = TxnId;
            this.Children[ChildCount++] = TxnType;
            this.Children[ChildCount++] = TxnDate;
            this.Children[ChildCount++] = RefNumber;
            this.Children[ChildCount++] = LinkType;
            this.Children[ChildCount++] = Amount;
        }

        /// <summary>
        /// GetRequirement returns TxnId. GetFlags returns TxnType, IsReady TxnDate, ParentOrDefault
        /// RefNumber, IsFlagged LinkType and GetAmount Amount.
        /// </summary>
        public string GetRequirement()
        {
            string s;
            s = TxnId.GetValue();
            return s;
        }

        public string GetFlags()
        {
            string s;
            s = TxnType.GetValue();
            return s;
        }

        public string IsReady()
        {
            string s;
            s = TxnDate.GetValue();
            return s;
        }

        public string ParentOrDefault()
        {
            string s;
            s = RefNumber.GetValue();
            return s;
        }

        public string IsFlagged()
        {
            string s;
            s = LinkType.GetValue();
            return s;
        }

        public string GetAmount()
        {
            string s;
            s = Amount.GetValue();
            return s;
        }
    }
}
